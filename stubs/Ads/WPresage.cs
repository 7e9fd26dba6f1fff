// Stand-in for the WPresage ad SDK: there is never an ad to serve, so each request answers OnAdNotFound on the next engine frame; only a test's call to WPresage.AnswerError answers it with an error first.
using System;
using System.Collections.Generic;
using UnityEngine;

public static class WPresage
{
	public interface IADHandler
	{
		void OnAdNotFound();
		void OnAdFound();
		void OnAdClosed();
		void OnAdError(int code);
		void OnAdDisplayed();
	}

	private static readonly List<IADHandler> waitingHandlers = new List<IADHandler>();

	static WPresage()
	{
		EngineLoop.OnFrameStart += AnswerNoAd;
		EngineLoop.OnReset += waitingHandlers.Clear;
	}

	public static void Initialize()
	{
		Debug.Log("WPresage: initialised (no ad service)");
	}

	public static void AdToServe(string zone, IADHandler handler)
	{
		waitingHandlers.Add(handler);
	}

	// For tests only: the service fails while serving, and the waiting requests get OnAdError.
	public static void AnswerError(int code)
	{
		IADHandler[] handlers = waitingHandlers.ToArray();
		waitingHandlers.Clear();
		foreach (IADHandler handler in handlers)
		{
			handler.OnAdError(code);
		}
	}

	private static void AnswerNoAd()
	{
		IADHandler[] handlers = waitingHandlers.ToArray();
		waitingHandlers.Clear();
		foreach (IADHandler handler in handlers)
		{
			try
			{
				handler.OnAdNotFound();
			}
			catch (Exception e)
			{
				Debug.LogException(e);
			}
		}
	}
}
