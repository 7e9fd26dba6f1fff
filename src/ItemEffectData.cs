/*
 * Per-level settings shared by all effects: score on pickup, whether the effect times out, and its
 * duration.
 */
using UnityEngine;
using SynoNix;

[System.Serializable]
public class ItemEffectData
{
    public int Score = 1;
    public bool HasLifeSpan = true;
    public float LifeSpan = 5;
}
