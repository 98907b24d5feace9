/*
 * A notification record whose seconds property counts down from the current local time to its
 * date.
 */
using System;

public class NotificationData
{
    public int id;
    public int priority;
    public DateTime date;
    public string title;
    public string message;

    public int seconds
    {
        get
        {
            // This is negative once the date has passed, and the fraction is truncated toward
            // zero.
            return (int)(date - DateTime.Now).TotalSeconds;
        }
    }

    public string ToString()
    {
        return "{id=" + id.ToString() + ", priority=" + priority.ToString() + ", date=" + date.ToString() + ", title=" + title + ", message=" + message + "}";
    }
}
