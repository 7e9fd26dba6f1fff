/*
 * Base for assets that pick the next gameplay tile. The public GetTilePrefab requests a big tile
 * once enough small tiles have been picked, unless the caller forces small. It then delegates to
 * the subclass, which receives its tiles through FillTiles.
 */
using UnityEngine;

public abstract class LevelTileData : ScriptableObject
{
	[SerializeField]
	private int smallTileCountAfterBigTile = 5;
	[System.NonSerialized]
	private int smallTileCounter = 0;

	public Tile GetTilePrefab(FindTileOptions options)
	{
		// With the default of 5, five found small tiles bring the counter to 5, so the next call
		// asks for a big tile and resets it.
		bool big_tile = !options.MustForceSmallTile && smallTileCounter >= smallTileCountAfterBigTile;

		if (big_tile)
			smallTileCounter = 0;

		Tile prefab = GetTilePrefab(big_tile, options.PlayerDistance, options.PlayerSpeed);
		// Only a small tile actually found counts toward the run.
		if (prefab != null && !big_tile)
			++smallTileCounter;

		return prefab;
	}

	public abstract void FillTiles(GameplayTilesBySize tiles_by_size);

	protected abstract Tile GetTilePrefab(bool big_tile, float player_distance, float player_speed);

	public struct FindTileOptions
	{
		public bool MustForceSmallTile;
		public float PlayerDistance;
		public float PlayerSpeed;
	}
}
