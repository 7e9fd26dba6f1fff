/*
 * Shows a Supersonic rewarded video on request and reports the outcome through two callbacks.
 * While the component is enabled, it listens to the SDK's static events. Availability changes
 * decide whether DisplayAd may show a video, and the reward event runs the success callback.
 * Initialize must be called first so the SDK can report availability; until a video is reported
 * available, every DisplayAd fails at once.
 */
using UnityEngine;

public class AdImplentationIOS : MonoBehaviour, IAdImplementation
{
    [SerializeField]
    private string appKey;

    private bool isInitialized;
    private bool canLoadInterstitial;

    public void DisplayAd(System.Action on_completed, System.Action on_error)
    {
        this.successAction = on_completed;
        this.errorAction = on_error;
        // canLoadInterstitial changes only through VideoAvailabilityChangedEvent; when it is
        // false, the error callback is called right away on this thread, not scheduled.
        if (this.canLoadInterstitial)
        {
            Supersonic.Agent.showRewardedVideo();
        }
        else
        {
            this.errorAction();
        }
    }
    public void Initialize()
    {
        Debug.Log("AdImplentationIOS.Initialize");
        // The device's unique identifier is passed as the second argument, next to the serialized
        // app key.
        Supersonic.Agent.initRewardedVideo(this.appKey, SystemInfo.deviceUniqueIdentifier);
    }

    protected void OnApplicationPause(bool isPaused)
    {
    }

    /// <summary>
    /// Handlers are attached only while the component is enabled and are removed in OnDisable, so
    /// the static events keep no reference to a disabled or destroyed component.
    /// </summary>
    protected void OnEnable()
    {
        SupersonicEvents.onRewardedVideoInitSuccessEvent += RewardedVideoInitSuccessEvent;
        SupersonicEvents.onRewardedVideoInitFailEvent += RewardedVideoInitFailEvent;
        SupersonicEvents.onRewardedVideoAdOpenedEvent += RewardedVideoAdOpenedEvent;
        SupersonicEvents.onRewardedVideoAdClosedEvent += RewardedVideoAdClosedEvent;
        SupersonicEvents.onVideoAvailabilityChangedEvent += VideoAvailabilityChangedEvent;
        SupersonicEvents.onRewardedVideoAdRewardedEvent += RewardedVideoAdRewardedEvent;
    }
    protected void OnDisable()
    {
        SupersonicEvents.onRewardedVideoInitSuccessEvent -= RewardedVideoInitSuccessEvent;
        SupersonicEvents.onRewardedVideoInitFailEvent -= RewardedVideoInitFailEvent;
        SupersonicEvents.onRewardedVideoAdOpenedEvent -= RewardedVideoAdOpenedEvent;
        SupersonicEvents.onRewardedVideoAdClosedEvent -= RewardedVideoAdClosedEvent;
        SupersonicEvents.onVideoAvailabilityChangedEvent -= VideoAvailabilityChangedEvent;
        SupersonicEvents.onRewardedVideoAdRewardedEvent -= RewardedVideoAdRewardedEvent;
    }
    private void RewardedVideoInitSuccessEvent()
    {
        Debug.Log("AdImplentationIOS - RewardedVideoInitSuccessEvent");
        this.isInitialized = true;
    }
    private void RewardedVideoInitFailEvent(SupersonicError error)
    {
        Debug.LogWarning("AdImplentationIOS - RewardedVideoInitSuccessEvent : " + error.getErrorCode() + " - " + error.getDescription());
        this.isInitialized = false;
    }
    private void RewardedVideoAdOpenedEvent()
    {
        Debug.Log("AdImplentationIOS - RewardedVideoAdOpenedEvent");
    }
    private void RewardedVideoAdClosedEvent()
    {
        Debug.Log("AdImplentationIOS - RewardedVideoAdClosedEvent");
    }
    private void VideoAvailabilityChangedEvent(bool available)
    {
        Debug.LogWarning("AdImplentationIOS - VideoAvailabilityChangedEvent : " + available.ToString());
        this.canLoadInterstitial = available;
    }
    /// <summary>
    /// Only a granted reward counts as success; closing the video runs neither callback.
    /// </summary>
    private void RewardedVideoAdRewardedEvent(SupersonicPlacement placement)
    {
        Debug.Log("AdImplentationIOS - RewardedVideoAdRewardedEvent");
        if(this.successAction != null)
        {
            this.successAction();
        }
    }
    private System.Action successAction;
    private System.Action errorAction;
}
