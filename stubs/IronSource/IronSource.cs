// Stand-in for the ironSource ads SDK: ads "play" as their events, raised one per frame by a hidden runner.
using System;
using System.Collections;
using UnityEngine;

public static class IronSourceAdUnits
{
	public const string REWARDED_VIDEO = "rewardedVideo", INTERSTITIAL = "interstitial", OFFERWALL = "offerwall", BANNER = "banner";
}

public class IronSourceError
{
	readonly string m_Description;

	public IronSourceError(string description) { m_Description = description; }

	public override string ToString() => m_Description;
}

/// <summary>
/// Keeps only the placement name, while the SDK's placement also carries the reward name and
/// amount.
/// </summary>
public class IronSourcePlacement
{
	readonly string m_Name;

	public IronSourcePlacement(string name) { m_Name = name; }

	public override string ToString() => m_Name;
}

public static class IronSourceEvents
{
	public static Action onRewardedVideoAdOpenedEvent, onRewardedVideoAdClosedEvent, onRewardedVideoAdStartedEvent, onRewardedVideoAdEndedEvent;
	public static Action<bool> onRewardedVideoAvailabilityChangedEvent;
	public static Action<IronSourcePlacement> onRewardedVideoAdRewardedEvent;
	public static Action<IronSourceError> onRewardedVideoAdShowFailedEvent, onInterstitialAdLoadFailedEvent, onInterstitialAdShowFailedEvent;
	public static Action onInterstitialAdReadyEvent, onInterstitialAdShowSucceededEvent, onInterstitialAdClickedEvent, onInterstitialAdOpenedEvent, onInterstitialAdClosedEvent;
}

public static class IronSource
{
	/// <summary>Set false by the host to make every ad unavailable.</summary>
	public static bool AdsAvailable = true;

	/// <summary>Set by the host: the player closes each rewarded video before its end (no reward).</summary>
	public static bool VideosSkipped;

	static IronSourceIAgent s_Agent;

	public static IronSourceIAgent Agent => s_Agent ??= new IronSourceIAgent();
}

/// <summary>
/// Ads are available once initialized, while the host allows them and the device is online. An
/// interstitial must be loaded before each show.
/// </summary>
public class IronSourceIAgent
{
	bool m_Inited, m_InterstitialLoaded;
	MonoBehaviour m_Runner;

	bool Available => m_Inited && IronSource.AdsAvailable && Application.internetReachability != NetworkReachability.NotReachable;

	public void init(string appKey, params string[] adUnits)
	{
		m_Inited = true;
		Debug.Log("IronSource: init " + appKey + " for " + string.Join(", ", adUnits));
		Run(() => IronSourceEvents.onRewardedVideoAvailabilityChangedEvent?.Invoke(Available));
	}

	/// <summary>
	/// Logs a pass without checking anything, unlike the SDK, which checks each integrated ad
	/// network and logs what it finds.
	/// </summary>
	public void validateIntegration() => Debug.Log("IronSource: integration valid (stand-in)");
	public void shouldTrackNetworkState(bool track) => Debug.Log("IronSource: track network state " + track);
	public void setAdaptersDebug(bool enabled) => Debug.Log("IronSource: adapters debug " + enabled);
	/// <summary>
	/// Only logs; the SDK hands the pause and resume on to its native side, while here nothing
	/// changes state.
	/// </summary>
	public void onApplicationPause(bool isPaused) => Debug.Log("IronSource: application " + (isPaused ? "paused" : "resumed"));

	public bool isRewardedVideoAvailable() => Available;

	/// <summary>
	/// Any non-empty name gives a placement here, whereas the SDK gives null for a name not set up
	/// for the app.
	/// </summary>
	public IronSourcePlacement getPlacementInfo(string name) => string.IsNullOrEmpty(name) ? null : new IronSourcePlacement(name);

	public void showRewardedVideo() => showRewardedVideo("DefaultRewardedVideo");

	public void showRewardedVideo(string placementName)
	{
		if (!Available)
		{
			Run(() => IronSourceEvents.onRewardedVideoAdShowFailedEvent?.Invoke(new IronSourceError("No ads to show")));
			return;
		}
		Debug.Log("IronSource: rewarded video " + placementName + (IronSource.VideosSkipped ? " (closed early)" : ""));
		if (IronSource.VideosSkipped)
		{
			Run(() => IronSourceEvents.onRewardedVideoAdOpenedEvent?.Invoke(), () => IronSourceEvents.onRewardedVideoAdStartedEvent?.Invoke(),
				() => IronSourceEvents.onRewardedVideoAdClosedEvent?.Invoke());
			return;
		}
		Run(() => IronSourceEvents.onRewardedVideoAdOpenedEvent?.Invoke(),
			() => IronSourceEvents.onRewardedVideoAdStartedEvent?.Invoke(),
			() => IronSourceEvents.onRewardedVideoAdEndedEvent?.Invoke(),
			() => IronSourceEvents.onRewardedVideoAdRewardedEvent?.Invoke(new IronSourcePlacement(placementName)),
			() => IronSourceEvents.onRewardedVideoAdClosedEvent?.Invoke());
	}

	public void loadInterstitial()
	{
		m_InterstitialLoaded = Available;
		if (m_InterstitialLoaded) Run(() => IronSourceEvents.onInterstitialAdReadyEvent?.Invoke());
		else Run(() => IronSourceEvents.onInterstitialAdLoadFailedEvent?.Invoke(new IronSourceError("No ads to load")));
	}

	public bool isInterstitialReady() => m_InterstitialLoaded && Available;

	/// <summary>No placement is capped: nothing here limits how often one shows.</summary>
	public bool isInterstitialPlacementCapped(string placementName) => false;

	public void showInterstitial() => showInterstitial("DefaultInterstitial");

	public void showInterstitial(string placementName)
	{
		if (!isInterstitialReady())
		{
			Run(() => IronSourceEvents.onInterstitialAdShowFailedEvent?.Invoke(new IronSourceError("Interstitial not ready")));
			return;
		}
		m_InterstitialLoaded = false;
		Debug.Log("IronSource: interstitial " + placementName);
		Run(() => IronSourceEvents.onInterstitialAdOpenedEvent?.Invoke(),
			() => IronSourceEvents.onInterstitialAdShowSucceededEvent?.Invoke(),
			() => IronSourceEvents.onInterstitialAdClosedEvent?.Invoke());
	}

	/// <summary>Raises the steps on the following frames, one per frame.</summary>
	void Run(params Action[] steps)
	{
		if (m_Runner == null)
		{
			var go = new GameObject("[IronSource]");
			UnityEngine.Object.DontDestroyOnLoad(go);
			m_Runner = go.AddComponent<IronSourceRunner>();
		}
		m_Runner.StartCoroutine(Steps(steps));
	}

	static IEnumerator Steps(Action[] steps)
	{
		foreach (Action step in steps)
		{
			yield return null;
			step();
		}
	}

	class IronSourceRunner : MonoBehaviour { }
}
