/*
 * Holds tiles split into big and small lists, for both gameplay and decoration tiles.
 * GetRandomTile picks from one list through GetRandomItem and returns null with a warning when
 * that list is empty. AppendTiles merges another set into this one.
 */
using UnityEngine;
using System.Collections.Generic;

using SynoNix;

[System.Serializable]
public abstract class TilesBySize<_TILE_TYPE_> where _TILE_TYPE_ : class
{
	public List<_TILE_TYPE_> BigTiles = new List<_TILE_TYPE_>();
	public List<_TILE_TYPE_> SmallTiles = new List<_TILE_TYPE_>();

	public bool HasTiles
	{
		get
		{
			return BigTiles.Count > 0 || SmallTiles.Count > 0;
		}
	}

	public _TILE_TYPE_ GetRandomTile(bool from_big_tiles)
	{
		List<_TILE_TYPE_> tile_list = from_big_tiles ? BigTiles : SmallTiles;
		if (tile_list.Count == 0)
		{
			Debug.LogWarningFormat("TilesBySize.GetRandomTile called with empty list. BigTiles : {0}", from_big_tiles);
			return null;
		}

		return tile_list.GetRandomItem();
	}

	public void AppendTiles(TilesBySize<_TILE_TYPE_> other)
	{
		BigTiles.AddRange(other.BigTiles);
		SmallTiles.AddRange(other.SmallTiles);
	}
}

[System.Serializable]
public class GameplayTilesBySize : TilesBySize<Tile> { }

[System.Serializable]
public class DecorationTilesBySize : TilesBySize<TileDecoration> { }
