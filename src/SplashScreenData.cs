/*
 * Asset listing splash images, each paired with how long it is shown.
 */
using UnityEngine;


public class SplashScreenData : ScriptableObject
{
	[System.Serializable]
	public struct SplashScreenInfo
	{
		[SerializeField]
		public Sprite Sprite;
		
		[SerializeField]
		public float DisplayTime;
	}
	
	public SplashScreenInfo[] SplashScreenInfos;
}
