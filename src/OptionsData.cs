/*
 * Asset of tuning values: the oil count for cloud level access, lane size, revive time and the
 * number of tiles between garbage collections. They are exposed only through getters, so other
 * code cannot change them through this class.
 */
using SynoNix;
using UnityEngine;

public class OptionsData : ScriptableObject
{
    [Header( "Gameplay" )]
    [SerializeField]
    private int cloudLevelAccessOilCount;

    [Header( "Lanes" )]
    [SerializeField]
    private float laneSize;

    [SerializeField]
    private float reviveTimer = 5.0f;

    [Header( "Performances" )]
    [SerializeField]
    private int   tileCountBetweenGarbageCollection = 5;

    public float LaneSize
    {
        get
        {
            return this.laneSize;
        }
    }

    public float ReviveTimer
    {
        get
        {
            return this.reviveTimer;
        }
    }

    public int TileCountBetweenGarbageCollection
    {
        get
        {
            return this.tileCountBetweenGarbageCollection;
        }
    }

    public int CloudLevelAccessOilCount
    {
        get
        {
            return this.cloudLevelAccessOilCount;
        }
    }
}
