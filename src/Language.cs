/// <summary>
/// Lists the supported languages, numbered from French at zero to Dutch at five.
/// </summary>
public enum Language
{
	French = 0,
	English,
	Spanish,
	Italian,
	German,
	Dutch,
}
