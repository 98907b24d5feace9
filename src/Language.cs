/// <summary>
/// Names the supported languages; Unknown is first, so it is the default value.
/// </summary>
public enum Language
{
	Unknown,
	Russian,
	English
}
