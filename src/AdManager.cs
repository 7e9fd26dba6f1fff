/*
 * Sends ad requests either to a platform-specific ad component created at startup or to a fallback
 * modal panel built from adPanelPrefab. Awake instantiates the Android or iPhone prefab, looks up
 * its IAdImplementation, parents it under this object and initializes it. DisplayAd opens the
 * panel when no implementation exists, and also when the implementation reports an error, passing
 * the caller's callbacks along.
 */
using SynoNix;
using System;
using UnityEngine;

public class AdManager : Singleton<AdManager>
{
	[SerializeField]
	private UIAdPanel adPanelPrefab;
	[SerializeField]
	private GameObject androidAdImplementationPrefab;
	[SerializeField]
	private GameObject iOSAdImplementationPrefab;

	private IAdImplementation adImplementation;

	public override void Awake ()
	{
		base.Awake();

		// Stays null on any platform other than Android or iPhone player, so adImplementation
		// stays null and ads always use the panel.
		GameObject currentImplementationPrefab = null;
		if (Application.platform == RuntimePlatform.Android)
		{
			currentImplementationPrefab = Instantiate(androidAdImplementationPrefab);
		} else if (Application.platform == RuntimePlatform.IPhonePlayer)
		{
			currentImplementationPrefab = Instantiate(iOSAdImplementationPrefab);
		}

		if (currentImplementationPrefab != null)
		{
			adImplementation = currentImplementationPrefab.GetComponent<IAdImplementation>();
			// A prefab without the component is destroyed, which leaves adImplementation null and
			// sends every DisplayAd to the panel.
			if (adImplementation == null)
			{
				Debug.LogWarning("AdManager - Can't find a valid IAdImplemtation");
				Destroy(currentImplementationPrefab);
				return;
			}
			currentImplementationPrefab.transform.SetParent(transform);
			adImplementation.Initialize();
		}
	}

	public void DisplayAd(Action on_completed, Action on_error)
	{
		if (adImplementation == null)
		{
			UIAdPanel ad_panel = CanvasManager.Instance.OpenModalWindow(adPanelPrefab, false, false);
			ad_panel.Initialize(on_completed, on_error);
		} else
		{
			// The error callback is wrapped so that a failed ad opens the fallback panel with the
			// original callbacks instead of calling on_error here.
			adImplementation.DisplayAd(on_completed, () => OnDisplayError(on_completed, on_error));
		}
	}

	private void OnDisplayError(Action on_completed, Action on_error)
	{
		UIAdPanel ad_panel = CanvasManager.Instance.OpenModalWindow(adPanelPrefab, false, false);
		ad_panel.Initialize(on_completed, on_error);
	}
}
