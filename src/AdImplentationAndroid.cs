/*
 * Bridges an interstitial ad request to WPresage: DisplayAd asks for an "interstitial" ad with
 * this object as the handler and stores the caller's completion and error callbacks, and the
 * handler methods report back later. A close runs the completion callback, and "not found" or an
 * error runs the error callback. Each callback goes to UniRx's main-thread scheduler instead of
 * being called directly, so it runs on Unity's main thread.
 */
using System.Diagnostics;
using UniRx;
using UnityEngine;

using Debug = UnityEngine.Debug;

public class AdImplentationAndroid : MonoBehaviour, IAdImplementation, WPresage.IADHandler
{
    [SerializeField]
    private string appKey;

    private System.Action onAdClosedAction;
    private System.Action onAdErrorAction;

    public void DisplayAd(System.Action on_completed, System.Action on_error)
    {
        UnityEngine.Debug.Log("AdManager - DisplayAd");
        WPresage.AdToServe("interstitial", this);
        // The callbacks are not cleared after use, so a later event with no new DisplayAd call
        // runs the same ones again.
        this.onAdClosedAction = on_completed;
        this.onAdErrorAction = on_error;
    }
    public void Initialize()
    {
        UnityEngine.Debug.Log("AdManager - Initialize");
        WPresage.Initialize();
    }

    public void OnAdNotFound()
    {
        Debug.LogWarning("AdManager - OnAdNotFound");
        if (onAdErrorAction != null)
        {
            Debug.Log("AdManager - OnAdNotFound - Run callback");
            Scheduler.MainThread.Schedule(onAdErrorAction);
        }
    }

    public void OnAdFound()
    {
        Debug.Log("AdManager - OnAdFound");
    }

    public void OnAdClosed()
    {
        Debug.Log("AdManager - OnAdClosed");
        if (onAdClosedAction != null)
        {
            Debug.Log("AdManager - OnAdClosed - Run callback");
            Scheduler.MainThread.Schedule(onAdClosedAction);
        }
    }

    public void OnAdError(int code)
    {
        // An error ends the request as no ad does: the stored on_error runs.
        Debug.LogError("AdManager - OnAdError : " + code);
        if (onAdErrorAction != null)
        {
            Scheduler.MainThread.Schedule(onAdErrorAction);
        }
    }

    public void OnAdDisplayed()
    {
        Debug.Log("AdManager - OnAdDisplayed");
    }
}
