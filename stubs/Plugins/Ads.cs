// Ad stand-in for Google Mobile Ads (GoogleMobileAds.Api) and AppLovin: ads load at once; a shown ad pauses the app
// and resumes it as a full-screen ad does, and a rewarded video is watched to the end (OnAdRewarded, OnAdClosed).
using System;
using System.Collections.Generic;
using UnityEngine;

namespace GoogleMobileAds.Api
{
	public class AdRequest
	{
		public const string TestDeviceSimulator = "SIMULATOR";
		public readonly List<string> testDevices = new List<string>();
		public class Builder
		{
			readonly AdRequest request = new AdRequest();
			public Builder AddTestDevice(string id) { request.testDevices.Add(id); return this; }
			public Builder AddKeyword(string keyword) => this;
			public AdRequest Build() => request;
		}
	}

	public class Reward : EventArgs { public string Type = "coins"; public double Amount = 1; }
	public class AdFailedToLoadEventArgs : EventArgs { public string Message; }
	public enum AdSize { Banner, SmartBanner }
	public enum AdPosition { Top, Bottom }

	public class InterstitialAd
	{
		bool loaded;
		public string adUnitId { get; }
		public event EventHandler<EventArgs> OnAdLoaded;
		public event EventHandler<EventArgs> OnAdOpening;
		public event EventHandler<EventArgs> OnAdClosed;
		public event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;
		public InterstitialAd(string adUnitId) { this.adUnitId = adUnitId; }
		public void LoadAd(AdRequest request) { loaded = true; OnAdLoaded?.Invoke(this, EventArgs.Empty); }
		public bool IsLoaded() => loaded;
		public void Show()
		{
			if (!loaded) return;
			loaded = false;
			Debug.Log("[ads] interstitial " + adUnitId + " shown");
			EngineHost.Pause(true);
			OnAdOpening?.Invoke(this, EventArgs.Empty);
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
		public event EventHandler<EventArgs> OnAdLoaded;
		public event EventHandler<EventArgs> OnAdOpening;
		public event EventHandler<EventArgs> OnAdStarted;
		public event EventHandler<Reward> OnAdRewarded;
		public event EventHandler<EventArgs> OnAdClosed;
		public event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;
		public void LoadAd(AdRequest request, string adUnitId) { loaded = true; OnAdLoaded?.Invoke(this, EventArgs.Empty); }
		public bool IsLoaded() => loaded;
		// a watched ad: the app goes to the background, the video plays to its end, the app comes back
		public void Show()
		{
			if (!loaded) return;
			loaded = false;
			Debug.Log("[ads] rewarded video shown and watched");
			EngineHost.Pause(true);
			OnAdOpening?.Invoke(this, EventArgs.Empty);
			OnAdStarted?.Invoke(this, EventArgs.Empty);
			OnAdRewarded?.Invoke(this, new Reward());
			OnAdClosed?.Invoke(this, EventArgs.Empty);
			EngineHost.Pause(false);
		}
	}
}

public static class AppLovin
{
	public static bool initialized, rewardedLoaded;
	public static void InitializeSdk() { initialized = true; }
	public static void LoadRewardedInterstitial() { rewardedLoaded = true; }
}
