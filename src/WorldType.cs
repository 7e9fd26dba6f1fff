/// <summary>
/// Lists world kinds: All is zero, followed by Sewer, Cloud and Town.
/// </summary>
public enum WorldType
{
	All = 0,
	Sewer,
	Cloud,
	Town,
}
