// Stand-in for the Supersonic ad SDK: the rewarded-video agent, its events and their data types. The service starts with the app key and, on the next engine frame, reports that it is initialised and that no video is available; there is never an ad to serve.
using System;
using UnityEngine;

public class Supersonic
{
	public static readonly Supersonic Agent = new Supersonic();

	private static bool starting;

	static Supersonic()
	{
		EngineLoop.OnFrameStart += ReportStarted;
		EngineLoop.OnReset += () => starting = false;
	}

	public void initRewardedVideo(string app_key, string user_id)
	{
		Debug.Log("Supersonic: rewarded video started for " + app_key + ", user " + user_id + " (no ad service)");
		starting = true;
	}

	public void showRewardedVideo()
	{
		Debug.LogWarning("Supersonic: no rewarded video to show");
	}

	private static void ReportStarted()
	{
		if (starting)
		{
			starting = false;
			SupersonicEvents.ReportNoVideo();
		}
	}
}

public class SupersonicEvents
{
	public static event Action onRewardedVideoInitSuccessEvent;
	public static event Action<SupersonicError> onRewardedVideoInitFailEvent;
	public static event Action onRewardedVideoAdOpenedEvent;
	public static event Action onRewardedVideoAdClosedEvent;
	public static event Action<bool> onVideoAvailabilityChangedEvent;
	public static event Action<SupersonicPlacement> onRewardedVideoAdRewardedEvent;

	internal static void ReportNoVideo()
	{
		if (onRewardedVideoInitSuccessEvent != null)
		{
			onRewardedVideoInitSuccessEvent();
		}
		if (onVideoAvailabilityChangedEvent != null)
		{
			onVideoAvailabilityChangedEvent(false);
		}
	}
}

public class SupersonicError
{
	private readonly int code;
	private readonly string description;

	public SupersonicError(int code, string description)
	{
		this.code = code;
		this.description = description;
	}

	public int getErrorCode()
	{
		return code;
	}

	public string getDescription()
	{
		return description;
	}
}

public class SupersonicPlacement
{
}
