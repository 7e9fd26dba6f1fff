/*
 * Asset of public rendering settings: the tile visibility multiplier, camera far plane, fog range
 * and colour.
 */
using UnityEngine;

using SynoNix;
using DG.Tweening;

public class PerformanceData : ScriptableObject 
{
	public float LevelTileVisibilityMultiplier = 1.0f;
	public float CameraFarPlane = 200.0f;
	public float FogStart = 40.0f;
	public float FogEnd = 150.0f;
	public Color ForColor = Color.white;
}
