/// <summary>
/// Lists tile kinds, numbered from Standard at zero to Pursuit at three.
/// </summary>
public enum TileType
{
	Standard = 0,
	Tutorial,
	StartPursuit,
	Pursuit,
}
