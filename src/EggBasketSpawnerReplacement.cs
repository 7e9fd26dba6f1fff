/*
 * Holds a pooled object prefab and a tile, with an inspector button method.
 */
using UnityEngine;
using BitStrap;
using SynoNix;

public class EggBasketSpawnerReplacement : MonoBehaviour
{
    public PooledObject PooledObjectPrefab;
    public Tile Tile;

    [Button]
    public void ReplaceEggBasketsBySpawners()
    {
    }
}
