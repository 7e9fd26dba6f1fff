/// <summary>
/// Lists tile sizes: Small is zero and Big is one.
/// </summary>
public enum TileSize
{
	Small = 0,
	Big,
}
