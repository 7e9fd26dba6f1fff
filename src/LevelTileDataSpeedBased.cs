/*
 * Picks tiles by player speed. FillTiles empties each speed band and files each tile into the band
 * whose index equals its Difficulty. GetTilePrefab uses the first band whose MaxSpeed is above the
 * current speed.
 */
using UnityEngine;

public class LevelTileDataSpeedBased : LevelTileData
{
	[System.Serializable]
	public class TilesBySpeed
	{
		public float MaxSpeed;
		public GameplayTilesBySize Tiles;
	}

	[SerializeField]
	private TilesBySpeed[] tilesBySpeed;

	public override void FillTiles(GameplayTilesBySize tiles_by_size)
	{
		for (int i = 0; i < tilesBySpeed.Length; i++)
		{
			// Fresh containers keep repeated FillTiles calls from accumulating tiles.
			tilesBySpeed[i].Tiles = new GameplayTilesBySize();
		}

		for (int i = 0; i < tiles_by_size.BigTiles.Count; ++i)
		{
			Tile tile = tiles_by_size.BigTiles[i];
			if (CheckTileDifficulty(tile))
			{
				tilesBySpeed[tile.Difficulty].Tiles.BigTiles.Add(tile);
			}
		}

		for (int i = 0; i < tiles_by_size.SmallTiles.Count; ++i)
		{
			Tile tile = tiles_by_size.SmallTiles[i];
			if (CheckTileDifficulty(tile))
			{
				tilesBySpeed[tile.Difficulty].Tiles.SmallTiles.Add(tile);
			}
		}
	}

	protected override Tile GetTilePrefab(bool big_tile, float player_distance, float player_speed)
	{
		Tile tile = null;
		GameplayTilesBySize tiles = null;
		// Bands are checked in array order, so with MaxSpeed 5, 10 and 20 a speed of 7 takes the
		// second band. A speed at or above the last MaxSpeed matches no band, which is logged, and
		// null is returned.
		foreach (TilesBySpeed data in tilesBySpeed)
		{
			if (player_speed < data.MaxSpeed)
			{
				tiles = data.Tiles;
				break;
			}
		}

		if (tiles == null)
		{
			Debug.LogErrorFormat("LevelTileDataSpeedBased - Could not find tiles matching the speed : {0}", player_speed);
		} else
		{
			tile = tiles.GetRandomTile(big_tile);
			if (tile == null)
			{
				Debug.LogErrorFormat("LevelTileDataSpeedBased - Could not find a tile for speed : {0} ( big_tile = {1} )", player_speed, big_tile);
			}
		}


		return tile;
	}

	private bool CheckTileDifficulty(Tile tile)
	{
		int tileDifficulty = tile.Difficulty;
		if (tileDifficulty < 0)
		{
			Debug.LogWarning(tile.name + " difficulty is < 0");
			return false;
		}
		// Difficulty is used as a band index here, so it must fall within the tilesBySpeed array.
		if (tileDifficulty >= tilesBySpeed.Length)
		{
			Debug.LogWarning(tile.name + " difficulty is > TilesBySpeed number of elements");
			return false;
		}

		return true;
	}
}
