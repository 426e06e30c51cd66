// Ad stand-in for Google Mobile Ads (GoogleMobileAds.Api) and AppLovin: ads load at once; a shown ad pauses the app
// and resumes it as a full-screen ad does, and a rewarded video is watched to the end (OnAdRewarded, OnAdClosed).
using System;
using UnityEngine;

namespace GoogleMobileAds.Api
{
	public class AdRequest
	{
		public const string TestDeviceSimulator = "SIMULATOR";
		public class Builder
		{
			readonly AdRequest request = new AdRequest();
			public Builder AddTestDevice(string id) { return this; }
			public AdRequest Build() => request;
		}
	}

	public class Reward : EventArgs { }
	public class AdFailedToLoadEventArgs : EventArgs { }
	public enum AdSize { SmartBanner }
	public enum AdPosition { Top, Bottom }

	public class InterstitialAd
	{
		bool loaded;
		public string adUnitId { get; }
		public event EventHandler<EventArgs> OnAdClosed;
		public InterstitialAd(string adUnitId) { this.adUnitId = adUnitId; }
		public void LoadAd(AdRequest request) { loaded = true; }
		public bool IsLoaded() => loaded;
		public void Show()
		{
			if (!loaded) return;
			loaded = false;
			Debug.Log("[ads] interstitial " + adUnitId + " shown");
			EngineHost.Pause(true);
			OnAdClosed?.Invoke(this, EventArgs.Empty);
			EngineHost.Pause(false);
		}
		public void Destroy() { loaded = false; }
	}

	public class BannerView
	{
		readonly AdPosition position;
		public BannerView(string adUnitId, AdSize size, AdPosition position) { this.position = position; }
		public void LoadAd(AdRequest request) { }
		public void Show() => Debug.Log("[ads] banner shown at the " + position.ToString().ToLower());
		public void Destroy() => Debug.Log("[ads] banner hidden");
	}

	public class RewardBasedVideoAd
	{
		// made on first use, so that a new start of the app (EngineHost.Reset) gets a new one with no old handlers
		static RewardBasedVideoAd instance;
		public static RewardBasedVideoAd Instance => instance ??= new RewardBasedVideoAd();
		bool loaded;
		public event EventHandler<Reward> OnAdRewarded;
		public event EventHandler<EventArgs> OnAdClosed;
		// ads always load here, so nothing is kept to call
		public event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad { add { } remove { } }
		public void LoadAd(AdRequest request, string adUnitId) { loaded = true; }
		public bool IsLoaded() => loaded;
		// a watched ad: the app goes to the background, the video plays to its end, the app comes back
		public void Show()
		{
			if (!loaded) return;
			loaded = false;
			Debug.Log("[ads] rewarded video shown and watched");
			EngineHost.Pause(true);
			OnAdRewarded?.Invoke(this, new Reward());
			OnAdClosed?.Invoke(this, EventArgs.Empty);
			EngineHost.Pause(false);
		}
	}
}

public static class AppLovin
{
	public static void InitializeSdk() { }
	public static void LoadRewardedInterstitial() { }
}
