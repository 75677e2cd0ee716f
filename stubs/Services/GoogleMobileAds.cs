// Stand-in for Google Mobile Ads (GoogleMobileAds.Api): banners and native views show and hide;
// an interstitial or rewarded video loads at once and, when shown, opens, rewards and closes at once.
using System;
using System.Collections.Generic;

namespace GoogleMobileAds.Api
{
	/// <summary>
	/// Every failure and leaving-application event discards its handlers, so it never fires, and
	/// every load request succeeds, while the real SDK raises OnAdFailedToLoad when a request
	/// fails.
	/// </summary>
	public enum Gender { Unknown }
	public enum AdPosition { TopLeft, BottomLeft }

	public class AdSize
	{
		public AdSize(int width, int height) { }
	}

	public class AdRequest
	{
		public const string TestDeviceSimulator = "SIMULATOR";

		public class Builder
		{
			public Builder AddTestDevice(string deviceId) { return this; }
			public Builder AddKeyword(string keyword) { return this; }
			public Builder SetGender(Gender gender) { return this; }
			public Builder TagForChildDirectedTreatment(bool tag) { return this; }
			public AdRequest Build() { return new AdRequest(); }
		}
	}

	public class AdFailedToLoadEventArgs : EventArgs { public string Message; }
	public class Reward : EventArgs { public string Type; public double Amount; }

	// Banners and native views: all live views are listed, each with its shown state.
	public class AdView
	{
		public static readonly List<AdView> All = new List<AdView>();
		public readonly string AdUnitId;
		public bool IsShown { get; private set; }
		public event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad { add { } remove { } }

		protected AdView(string adUnitId) { AdUnitId = adUnitId; All.Add(this); }
		public void LoadAd(AdRequest request) { IsShown = true; }
		public void Show() { IsShown = true; }
		public void Hide() { IsShown = false; }
		public void Destroy() { IsShown = false; All.Remove(this); }
	}

	public class BannerView : AdView
	{
		public BannerView(string adUnitId, AdSize size, AdPosition position) : base(adUnitId) { }
	}

	public class NativeExpressAdView : AdView
	{
		public NativeExpressAdView(string adUnitId, AdSize size, AdPosition position) : base(adUnitId) { }
	}

	public class InterstitialAd
	{
		bool loaded;
		public event EventHandler OnAdLoaded, OnAdOpening, OnAdClosed;
		public event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad { add { } remove { } }
		public event EventHandler OnAdLeavingApplication { add { } remove { } }

		public InterstitialAd(string adUnitId) { }
		public bool IsLoaded() { return loaded; }
		public void Destroy() { loaded = false; }

		public void LoadAd(AdRequest request)
		{
			loaded = true;
			OnAdLoaded?.Invoke(this, EventArgs.Empty);
		}

		public void Show()
		{
			if (!loaded) return;
			loaded = false;
			OnAdOpening?.Invoke(this, EventArgs.Empty);
			OnAdClosed?.Invoke(this, EventArgs.Empty);
		}
	}

	public class RewardBasedVideoAd
	{
		public static readonly RewardBasedVideoAd Instance = new RewardBasedVideoAd();
		bool loaded;
		public event EventHandler OnAdLoaded, OnAdOpening, OnAdStarted, OnAdClosed;
		public event EventHandler<Reward> OnAdRewarded;
		public event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad { add { } remove { } }

		RewardBasedVideoAd() { }
		public bool IsLoaded() { return loaded; }

		public void LoadAd(AdRequest request, string adUnitId)
		{
			loaded = true;
			OnAdLoaded?.Invoke(this, EventArgs.Empty);
		}

		public void Show()
		{
			if (!loaded) return;
			loaded = false;
			OnAdOpening?.Invoke(this, EventArgs.Empty);
			OnAdStarted?.Invoke(this, EventArgs.Empty);
			// Every reward here has type "reward" and amount 1, where the real SDK reports the
			// reward configured for the ad unit.
			OnAdRewarded?.Invoke(this, new Reward { Type = "reward", Amount = 1 });
			OnAdClosed?.Invoke(this, EventArgs.Empty);
		}
	}
}
