/// <summary>
/// Lists level kinds: Generic is zero, followed by Town, Clouds and Sewer.
/// </summary>
public enum LevelType
{
	Generic = 0,
	Town,
	Clouds,
	Sewer,
}
