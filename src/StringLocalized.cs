using System;

[Serializable]
public class StringLocalized
{
    public string key;
    public string en;
    public string ru;

    /// <summary>
    /// Russian gives ru, other languages en; ru also stands in when en is missing.
    /// </summary>
    public string getString()
    {
        if (ACCOUNT.language == Language.Russian || en == null)
            return ru;
        return en;
    }
}
