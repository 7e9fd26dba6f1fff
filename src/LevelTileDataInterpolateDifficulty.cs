/*
 * Picks a tile by first drawing a difficulty level whose odds depend on player distance. FillTiles
 * checks difficultyByDistance, then rebuilds difficultyCount buckets and sorts each big and small
 * tile into the bucket given by its Difficulty. GetTilePrefab finds the checkpoints around the
 * distance and blends their chances. It then builds a running total, draws Random.value against
 * it, and takes a random tile of the requested size from the chosen bucket.
 */
using UnityEngine;
using System.Linq;

public class LevelTileDataInterpolateDifficulty : LevelTileData
{
	[System.Serializable]
	public class DifficultyByDistance
	{
		public float Distance;

		[Range(0.0f, 1.0f)]
		public float[] DifficultyChances;
	}

	[SerializeField]
	private int difficultyCount = 4;
	[SerializeField]
	private DifficultyByDistance[] difficultyByDistance;

	[System.Serializable]
	public class TilesByDifficulty
	{
		public GameplayTilesBySize Tiles = new GameplayTilesBySize();
	}

	[SerializeField]
	private TilesByDifficulty[] tilesByDifficulty;

	public override void FillTiles(GameplayTilesBySize tiles_by_size)
	{
		CheckDifficultyByDistance();

		// Replaces any serialized buckets, so repeated calls start empty instead of adding
		// duplicates.
		tilesByDifficulty = new TilesByDifficulty[difficultyCount];
		for (int i = 0; i < difficultyCount; i++)
		{
			tilesByDifficulty[i] = new TilesByDifficulty();
		}

		foreach (Tile bigTile in tiles_by_size.BigTiles)
		{
			if (CheckTileDifficulty(bigTile))
			{
				tilesByDifficulty[bigTile.Difficulty].Tiles.BigTiles.Add(bigTile);
			}

		}

		foreach (Tile smallTile in tiles_by_size.SmallTiles)
		{
			if (CheckTileDifficulty(smallTile))
			{
				tilesByDifficulty[smallTile.Difficulty].Tiles.SmallTiles.Add(smallTile);
			}
		}
	}

	protected override Tile GetTilePrefab(bool big_tile, float player_distance, float player_speed)
	{
		string debugString = "Distance : " + player_distance;
		float[] normalized_difficulty_table = GetNormalizedDifficultyTable(player_distance);
		debugString += " - normalized_difficulty_table : " + string.Join(",", normalized_difficulty_table.Select(f => f.ToString(System.Globalization.CultureInfo.CurrentCulture)).ToArray());
		float[] cumulated_difficulty_table = GetCumulatedDifficultyTable(normalized_difficulty_table);
		debugString += " - sorted_difficulty_table : " + string.Join(",", cumulated_difficulty_table.Select(f => f.ToString(System.Globalization.CultureInfo.CurrentCulture)).ToArray());
		// Draws a random difficulty index from the cumulative table.
		int difficultyRandom = GetRandomDifficulty(cumulated_difficulty_table);
		debugString += " - difficulty : " + difficultyRandom.ToString();

		TilesByDifficulty tiles = tilesByDifficulty[difficultyRandom];
		// An empty bucket makes GetRandomTile log a warning and return null.
		return tiles.Tiles.GetRandomTile(big_tile);
	}

	private void CheckDifficultyByDistance()
	{
		// Starting at -1 lets a first checkpoint at distance 0 pass the ordering check.
		float lastDistance = -1.0f;
		for (int i = 0; i < difficultyByDistance.Length; i++)
		{
			DifficultyByDistance data = difficultyByDistance[i];
			if (data.Distance <= lastDistance)
			{
				// Problems are only logged; the loop continues and the data is still used.
				Debug.LogErrorFormat("Error in difficultyByDistance. Item {0} has not a distance greater than the previous element", i);
			}
			lastDistance = data.Distance;

			float sum = 0;
			foreach (float f in data.DifficultyChances)
			{
				sum += f;
			}

			if (sum != 1.0f)
			{
				Debug.LogErrorFormat("Error in difficultyByDistance. Sum of difficulty Chances of item {0} is different than 1.0", i);
			}
		}
	}

	private float[] GetNormalizedDifficultyTable(float player_distance)
	{
		DifficultyByDistance previous_level_data = null;
		DifficultyByDistance next_level_data = null;
		foreach (DifficultyByDistance level_data in difficultyByDistance)
		{
			// Depends on ascending distances: previous ends as the last checkpoint at or below the
			// distance, and next as the first one above it.
			if (level_data.Distance <= player_distance)
			{
				previous_level_data = level_data;
			} else if (level_data.Distance > player_distance)
			{
				next_level_data = level_data;
				break;
			}
		}

		// At or beyond the last checkpoint, or below the first one, the raw chances of the nearest
		// checkpoint are used unblended.
		if (next_level_data == null)
			return previous_level_data.DifficultyChances;
		if (previous_level_data == null)
			return next_level_data.DifficultyChances;

		// With checkpoints at 100 and 300 and distance 150, alpha is 0.25. Chances of 0.8 and 0.4
		// for level 0 then blend to 0.7.
		float alpha = (player_distance - previous_level_data.Distance) / (next_level_data.Distance - previous_level_data.Distance);

		// Sized by difficultyCount, so each checkpoint's DifficultyChances needs at least that
		// many entries for the indexing below.
		float[] result = new float[difficultyCount];
		for (var i = 0; i < difficultyCount; i++)
		{
			result[i] = Mathf.Lerp(previous_level_data.DifficultyChances[i], next_level_data.DifficultyChances[i], alpha);
		}

		return result;
	}

	private float[] GetCumulatedDifficultyTable(float[] normalized_difficulty_table)
	{
		float[] result = new float[normalized_difficulty_table.Length];
		float current_total = 0;
		for (int i = 0; i < normalized_difficulty_table.Length; i++)
		{
			// Chances [0.5, 0.3, 0.2] become [0.5, 0.8, 1.0].
			current_total += normalized_difficulty_table[i];
			result[i] = current_total;
		}

		return result;
	}

	private int GetRandomDifficulty(float[] cumulated_difficulty_table)
	{
		float random = Random.value;

		for (int i = 0; i < cumulated_difficulty_table.Length; i++)
		{
			// A draw of 0.6 skips 0.5 and stops at 0.8, which selects difficulty 1.
			if (random < cumulated_difficulty_table[i])
			{
				return i;
			}
		}

		// Reached when no running total exceeds the draw, for example when the chances sum below
		// 1; difficulty 0 is then used.
		return 0;
	}

	private bool CheckTileDifficulty(Tile tile)
	{
		int tileDifficulty = tile.Difficulty;
		// Rejected tiles are logged and left out of every bucket.
		if (tileDifficulty < 0)
		{
			Debug.LogWarning(tile.name + " difficulty is < 0");
			return false;
		}
		if (tileDifficulty >= difficultyCount)
		{
			Debug.LogWarning(tile.name + " difficulty is > difficultyCount");
			return false;
		}

		return true;
	}
}
