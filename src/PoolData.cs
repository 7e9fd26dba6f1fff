/*
 * Declares an asset type with no fields or methods.
 */
using SynoNix;
using UnityEngine;

public class PoolData : ScriptableObject {
}
