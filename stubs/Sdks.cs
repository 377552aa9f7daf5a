// Stand-ins for the publisher, ad, analytics, screen-recording and app-store SDKs. They answer as a
// device with none of these services would: not a debug build, not the China region, no online
// value, no screen recording, no ad loaded, every purchase unpaid; events are only logged.
using System;
using UnityEngine;

public static class Yodo1SDK
{
	public static bool IsDebuger() { return false; }
	public static bool IsChinaRegion() { return false; }
	public static string OnlineValue(string key) { return ""; }
	public static void ShowGmG() { Debug.Log("Yodo1SDK.ShowGmG"); }
}

public class KTPlaySDK : MonoBehaviour
{
	public void ShowInterstitial() { Debug.Log("KTPlaySDK.ShowInterstitial"); }
}

public static class ReplayKit
{
	public static bool IsSupported() { return false; }
}

public static class StatisticsAnalytics
{
	public static void CustomEvent(string eventName) { Debug.Log("Analytics: " + eventName); }
}

/// <summary>The ad service: no video ad is ever loaded unless a test loads one.</summary>
public class ADManager
{
	bool m_videoLoaded;

	public bool HasVideoAd() { return m_videoLoaded; }

	/// <summary>Plays the loaded video ad and reports true, or reports false when none is loaded.</summary>
	public void ShowVideoAd(Action<bool> onFinished)
	{
		bool played = m_videoLoaded;
		m_videoLoaded = false;
		Debug.Log("ADManager.ShowVideoAd: " + (played ? "played" : "no ad"));
		if (onFinished != null) onFinished(played);
	}

	public void ShowInterstitialAd() { Debug.Log("ADManager.ShowInterstitialAd"); }

	/// <summary>For tests only: the ad network delivers one video ad.</summary>
	public void TestLoadVideoAd() { m_videoLoaded = true; }
}

/// <summary>The app store's billing: every purchase is answered unpaid unless a test made it pay.</summary>
public static class AppStore
{
	/// <summary>For tests only.</summary>
	public static bool TestPays;

	public static void Purchase(string productId, Action<bool> onResult)
	{
		Debug.Log("AppStore.Purchase " + productId + ": " + (TestPays ? "paid" : "not paid"));
		if (onResult != null) onResult(TestPays);
	}
}
