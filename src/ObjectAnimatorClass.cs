/*
 * Base for scripted animators. Each playback virtual does nothing or returns 0 until a subclass
 * overrides it, and the start message triggers activateOnTap.
 */
using UnityEngine;

public class ObjectAnimatorClass : TouchObject
{
	public string onFinishMessage;
	public string onLoopMessage;
	public string messageToStart;

	public bool isLoop;
	public float delayAnimation;
	public float onClickPause;
	public bool frontAndBack;
	
	public virtual void Play()
	{
	}
	
	public virtual void Stop()
	{
	}
	
	public virtual void Pause()
	{
	}
	
	public virtual void UnPause()
	{
	}
	
	public virtual float getLength()
	{
		return 0;
	}
	
	public virtual float getSpeed()
	{
		return 0;
	}
	
	public virtual void setSpeed(float speed)
	{
	}
	
	override protected void CatchMessage(string message)
	{
		// An empty message never matches, even when messageToStart is empty.
		if((message.Length > 0)&&(message == messageToStart))
		{
			activateOnTap();
		}
	}
}
