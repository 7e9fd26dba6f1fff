/*
 * Exposes the scene's OptionsData asset through a singleton for reading.
 */
using UnityEngine;
using UniRx;

public class OptionsManager : SynoNix.Singleton<OptionsManager>
{
	[SerializeField] private OptionsData data = null;

	public OptionsData Data
	{
		get
		{
			return data;
		}
	}
}
