/*
 * Wraps the Google Mobile Ads SDK and Unity Ads behind one singleton that persists across scenes
 * and is reached through GetInstance. Start creates three banner-style views and hides them, hooks
 * up the rewarded-video handlers and loads the first interstitial. The Show and Close methods then
 * toggle those views, re-requesting any view that a load failure destroyed. Game code asks
 * IsReadySkippableAds, IsReadyRewardVideoAds or IsEnableShopRewardVideoAds, then calls a Show
 * method that stores its Action in the shared callback fields. SDK events later run those
 * callbacks, clear the loaded flags and start reloads, while DateTime fields throttle how often
 * ads are offered or requested.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using UnityEngine.SocialPlatforms;
using System.Collections.Generic;
using System.Timers;
using System;
using GoogleMobileAds.Api;
using UnityEngine.Advertisements;

public class AdsManager : MonoBehaviour
{
	/// <summary>
	/// Holds the first instance that ran Awake; any later copy destroys its own component instead
	/// of replacing it.
	/// </summary>
	private static AdsManager Instance = null;

	/// <summary>
	/// Minutes that ShowShopRewardAds adds to the current time to form ShowRewardAdsTime; at 0 the
	/// shop gate reopens as soon as that moment has passed.
	/// </summary>
	private int ShopRewardAdsIntervalMinute = 0;

	/// <summary>
	/// Counts the skippable-ad checks refused after failed stages; IsReadySkippableAds raises it
	/// and resets it.
	/// </summary>
	private int FailedStageNum = 0;
	/// <summary>
	/// Set from outside through SetIsPrevStageFailed and cleared by the next IsReadySkippableAds
	/// call that gets past the time gate.
	/// </summary>
	private bool IsPrevStageFailed = false;

	// SDK Setting
	public bool IsUnityAdsDebugMode = false;
	public string UnityAdsIOSGameID;
	public string UnityAdsAndroidGameID;
	private string UnityAdsRewardVideoID = "rewardedVideo";
	private string UnityAdsSkippedVideoID = "video";
	
	// Admob Setting
	private int SkippedAdsIntervalMinute = 3;
	/// <summary>
	/// Number of refused checks after failed stages before an interstitial may be offered again;
	/// the trace is in IsReadySkippableAds.
	/// </summary>
	private int SkippedAdsIntervalByFailedStage = 2;
	private string GoogleAdMobNativeAdsID = "YOUR_ADMOB_NATIVE_AD_UNIT_ID";
	private string GoogleAdMobNativeExtraAdsID = "YOUR_ADMOB_NATIVE_EXTRA_AD_UNIT_ID";
	private string GoogleAdMobRewardVieoAdsID = "YOUR_ADMOB_REWARDED_VIDEO_AD_UNIT_ID";
	private string GoogleAdMobInterstitialID = "YOUR_ADMOB_INTERSTITIAL_AD_UNIT_ID";
	private string GoogleAdMobNativeExtraResultAdsID = "YOUR_ADMOB_NATIVE_EXTRA_RESULT_AD_UNIT_ID";	
	/// <summary>
	/// Added as a test device, together with the simulator, in debug builds or when
	/// IsUnityAdsDebugMode is set.
	/// </summary>
	public string GoogleMobTestDeviceID = "0123456789ABCDEF0123456789ABCDEF";

	/// <summary>
	/// Earliest time another rewarded-video load may be requested; a default DateTime is the
	/// minimum value, so this never blocks the first request.
	/// </summary>
	DateTime LoadIntervalRewaredBasedAds = new DateTime();
	/// <summary>
	/// Next time an interstitial may be offered; ShowSkippableAds moves it SkippedAdsIntervalMinute
	/// ahead whenever it runs online.
	/// </summary>
	DateTime ShowAdsTime = new DateTime();	
	/// <summary>
	/// Next time the shop reward video may be offered; set by ShowShopRewardAds.
	/// </summary>
	DateTime ShowRewardAdsTime = new DateTime();

	/// <summary>
	/// Created in Start, set to null by their failed-to-load handlers and created again by the
	/// matching Show method.
	/// </summary>
	private BannerView BannerAds;	
	private NativeExpressAdView ExtraBannerResultAds;
	private NativeExpressAdView ExtraBannerAds;	

	private RewardBasedVideoAd RewardBasedVideo;			
	private InterstitialAd Interstitial;	

	/// <summary>
	/// Mirror SDK events: set on load, cleared on failure and on opening, so an ad that has already
	/// been shown counts as not ready until a new load completes.
	/// </summary>
	private bool IsLoadedInterstitialAds = false;
	private bool IsLoadedRewaredBasedAds = false;
	/// <summary>
	/// True while a rewarded-video load is pending; blocks further requests until the loaded or
	/// failed handler clears it.
	/// </summary>
	private bool IsLoadingRewaredBasedAds = false;	

	
	/// <summary>
	/// Callbacks for the ad being shown now. Each Show method overwrites all four, so only the
	/// latest caller is notified.
	/// </summary>
	private Action FinishedCallbackFunc = null;
	private Action SkippedCallbackFunc = null;
	private Action FailedCallbackFunc = null;
	private Action OnContinueCallback = null;	

	/// <summary>
	/// True from Show, or from the opened event, until the matching closed event; read through
	/// GetIsShowingAds.
	/// </summary>
	private bool IsShowingAds = false;

	public static AdsManager GetInstance() { return Instance; }
	/// <summary>
	/// Keeps a single manager across scene loads: a second instance destroys its own component,
	/// while the first registers itself and is marked DontDestroyOnLoad.
	/// </summary>
	void Awake() {
		if (Instance != this && Instance != null) {
			GameObject.Destroy (this);
		} else {
			Instance = this;
			GameObject.DontDestroyOnLoad (this);			
		}			
	}

	/// <summary>
	/// Builds the AdRequest used for every AdMob load. Debug builds, or the IsUnityAdsDebugMode
	/// flag, add the simulator and GoogleMobTestDeviceID as test devices. Keywords are added one by
	/// one when given, and gender and child-directed tagging always apply; every caller in this
	/// class uses the defaults Unknown and false.
	/// </summary>
	private AdRequest CreateAdMobAdRequest(Gender gender = Gender.Unknown, bool TagForChild = false, string[] keywords = null)
	{
		AdRequest.Builder builder = new AdRequest.Builder();
		if (Debug.isDebugBuild || IsUnityAdsDebugMode)
		builder = builder.AddTestDevice(AdRequest.TestDeviceSimulator).AddTestDevice(GoogleMobTestDeviceID);

		if (keywords != null) {
			foreach(string keyword in keywords)
			{
				builder = builder.AddKeyword (keyword);
			}
		}
		builder = builder.SetGender (gender).TagForChildDirectedTreatment(TagForChild);
		return builder.Build();					
	}	

	/// <summary>
	/// Width is the pixel width divided by density, and height is one eighth of the pixel height
	/// scaled the same way; 1080x1920 pixels at density 3 gives a 360 by 80 ad size.
	/// </summary>
	private void RequestAdMobBannerView() { 				
		int width = (int)(DisplayMetricsAndroid.WidthPixels / DisplayMetricsAndroid.Density);
		int height = (int)(DisplayMetricsAndroid.HeightPixels / 8 / DisplayMetricsAndroid.Density);

		BannerAds = new BannerView (GoogleAdMobNativeAdsID, new AdSize (width, height), AdPosition.TopLeft);
		BannerAds.OnAdFailedToLoad += HandleNativeExpressAdViewFailedToLoad;
		BannerAds.LoadAd(CreateAdMobAdRequest());	
	}	
	private void RequestAdMobNativeExpressExtraAdView()
	{
		int width = (int)(DisplayMetricsAndroid.WidthPixels / DisplayMetricsAndroid.Density);
		// Nine twentieths of the screen height over density; 1920 pixels at density 3 gives
		// 1920*9/60 = 288.
		int height = (int)(DisplayMetricsAndroid.HeightPixels * 9 / (20 * DisplayMetricsAndroid.Density));
		Debug.Log ("RequestAdMobNativeExpressExtraAdView width " + Screen.width + " " + width.ToString() + "height" + height.ToString ());
		ExtraBannerAds = new NativeExpressAdView(GoogleAdMobNativeExtraAdsID, new AdSize(width, height), AdPosition.BottomLeft);
		ExtraBannerAds.OnAdFailedToLoad += HandleNativeExpressExtraAdViewFailedToLoad;
		ExtraBannerAds.LoadAd(CreateAdMobAdRequest());
		Debug.Log ("RequestAdMobNativeExpressExtraAdView Finished");
	}	

	void RequestAdMobNativeExpressExtraResultAdView() {		
		int width = (int)(DisplayMetricsAndroid.WidthPixels/ DisplayMetricsAndroid.Density);
		int height = (int)(DisplayMetricsAndroid.HeightPixels / (5 * DisplayMetricsAndroid.Density));	

		Debug.Log ("RequestAdMobNativeExpressExtraResultAdView width " + Screen.width + " " + width.ToString() + "height 132" );
		// The ad size uses a fixed height of 132, while the width follows the screen as in the
		// other views.
		ExtraBannerResultAds = new NativeExpressAdView(GoogleAdMobNativeExtraResultAdsID, new AdSize(width, 132), AdPosition.BottomLeft);			
		ExtraBannerResultAds.OnAdFailedToLoad += HandleNativeExpressExtraResultAdViewFailedToLoad;
		ExtraBannerResultAds.LoadAd(CreateAdMobAdRequest());
		Debug.Log ("RequestAdMobNativeExpressExtraResultAdView Finished");
	}	


	/// <summary>
	/// Destroys any earlier interstitial and creates a fresh one with all handlers attached before
	/// loading. HandleInterstitialClosed calls this again, so a new ad starts loading after each
	/// one closes.
	/// </summary>
	private void RequestAdMobInterstitial() {
		if (this.Interstitial != null) {
			this.Interstitial.Destroy();
			this.Interstitial = null;
		}
		
		this.Interstitial = new InterstitialAd(GoogleAdMobInterstitialID);
		
		// Called when an ad request has successfully loaded.
		this.Interstitial.OnAdLoaded += HandleInterstitialLoaded;
		// Called when an ad request failed to load.
		this.Interstitial.OnAdFailedToLoad += HandleInterstitialFailedToLoad;
		// Called when an ad is shown.
		this.Interstitial.OnAdOpening += HandleInterstitialOpened;
		// Called when the ad is closed.
		this.Interstitial.OnAdClosed += HandleInterstitialClosed;
		// Called when the ad click caused the user to leave the application.
		this.Interstitial.OnAdLeavingApplication += HandleInterstitialLeftApplication;
		this.Interstitial.LoadAd(CreateAdMobAdRequest());
			
	}

	/// <summary>
	/// Attaches this manager's handlers to the SDK's shared rewarded-video object and starts the
	/// first load. Each call adds the handlers again, so it belongs in Start only.
	/// </summary>
	private void InitAdMobRewardBasedVideo()
	{
	// Get singleton reward based video ad reference.
	this.RewardBasedVideo = RewardBasedVideoAd.Instance;
	
	// Called when an ad request has successfully loaded.
	this.RewardBasedVideo.OnAdLoaded += HandleRewardBasedVideoLoaded;
	// Called when an ad request failed to load.
	this.RewardBasedVideo.OnAdFailedToLoad += HandleRewardBasedVideoFailedToLoad;
	// Called when an ad is shown.
	this.RewardBasedVideo.OnAdOpening += HandleRewardBasedVideoOpened;
	// Called when the user should be rewarded for watching a video.
	this.RewardBasedVideo.OnAdRewarded += HandleRewardBasedVideoRewarded;
	// Called when the ad is closed.
	this.RewardBasedVideo.OnAdClosed += HandleRewardBasedVideoClosed;
		this.RewardBasedVideo.OnAdStarted += HandleRewardBasedVideoStarted;
		RequestAdMobRewardBasedVideo();
	}
	private void RequestAdMobRewardBasedVideo() {			
		
		// Nothing is requested while a load is pending or within 10 seconds of the last request,
		// so repeated readiness checks start at most one load.
		if (LoadIntervalRewaredBasedAds < DateTime.Now && IsLoadingRewaredBasedAds == false) {
			IsLoadingRewaredBasedAds = true;
			LoadIntervalRewaredBasedAds = DateTime.Now.AddSeconds (10);		
					
			this.RewardBasedVideo.LoadAd(CreateAdMobAdRequest(), GoogleAdMobRewardVieoAdsID);		
		}
	}	
	private void ShowAdMobRewardBasedVideo() {
		if (this.RewardBasedVideo.IsLoaded())
		{
			this.RewardBasedVideo.Show();
		}
		else
		{
			print("Reward based video ad is not ready yet");
		}
	}
	public void HandleRewardBasedVideoLoaded(object sender, EventArgs args)
	{
	print("HandleRewardBasedVideoLoaded event received");
		IsLoadingRewaredBasedAds = false;
		IsLoadedRewaredBasedAds = true;
	}
	/// <summary>
	/// Clears the loading flag so the next readiness check can request again, and reports the
	/// failure through FailedCallbackFunc if one is set.
	/// </summary>
	public void HandleRewardBasedVideoFailedToLoad(object sender, AdFailedToLoadEventArgs args)
	{
	print(
	"HandleRewardBasedVideoFailedToLoad event received with message: "+ args.Message);		
		IsLoadingRewaredBasedAds = false;
		IsLoadedRewaredBasedAds = false;
		if (FailedCallbackFunc != null) FailedCallbackFunc ();
	}
	
	/// <summary>
	/// Opening uses up the loaded ad, so the loaded flag stays down until the reload started on
	/// close completes.
	/// </summary>
	public void HandleRewardBasedVideoOpened(object sender, EventArgs args)
	{
	print("HandleRewardBasedVideoOpened event received");
		IsShowingAds = true;	
		IsLoadedRewaredBasedAds = false;
	}
	
	public void HandleRewardBasedVideoStarted(object sender, EventArgs args)
	{
	print("HandleRewardBasedVideoStarted event received");	
	}
	
	/// <summary>
	/// Requests the next video right away; the 10-second throttle still applies.
	/// </summary>
	public void HandleRewardBasedVideoClosed(object sender, EventArgs args)
	{
	print("HandleRewardBasedVideoClosed event received");
		IsShowingAds = false;	
		RequestAdMobRewardBasedVideo ();
	}
	
	/// <summary>
	/// FinishedCallbackFunc runs on the reward event and not on close, so a video closed before the
	/// reward sends no callback from this class.
	/// </summary>
	public void HandleRewardBasedVideoRewarded(object sender, Reward args)
	{
	string type = args.Type;
	double amount = args.Amount;
	print(
	"HandleRewardBasedVideoRewarded event received for " + amount.ToString() + " " + type);		
		
		if (FinishedCallbackFunc != null)
		{
			FinishedCallbackFunc();
		}
	}
	
	public void HandleRewardBasedVideoLeftApplication(object sender, EventArgs args)
	{
	print("HandleRewardBasedVideoLeftApplication event received");
	}
	

	public void HandleInterstitialLoaded(object sender, EventArgs args)
	{
	print("HandleInterstitialLoaded event received");		
		IsLoadedInterstitialAds = true;
	}
	
	public void HandleInterstitialFailedToLoad(object sender, AdFailedToLoadEventArgs args)
	{
	print(
	"HandleInterstitialFailedToLoad event received with message: "
	+ args.Message);	
		IsLoadedInterstitialAds = false;
	}
	
	public void HandleInterstitialOpened(object sender, EventArgs args)
	{
	print("HandleInterstitialOpened event received");
		IsShowingAds = true;
		IsLoadedInterstitialAds = false;
	}
	
	/// <summary>
	/// Loads a fresh interstitial, then runs SkippedCallbackFunc, which ShowSkippableAds set to its
	/// caller's action.
	/// </summary>
	public void HandleInterstitialClosed(object sender, EventArgs args)
	{
	print("HandleInterstitialClosed event received");
		IsShowingAds = false;	
		RequestAdMobInterstitial ();	
		if (SkippedCallbackFunc != null)
		{
			SkippedCallbackFunc ();
		}		
	}
	
	public void HandleInterstitialLeftApplication(object sender, EventArgs args)
	{
	print("HandleInterstitialLeftApplication event received");
	}

	/// <summary>
	/// The failed view is destroyed and nulled so that the next ShowBannerAds call requests a new
	/// one.
	/// </summary>
	public void HandleNativeExpressAdViewFailedToLoad(object sender, AdFailedToLoadEventArgs args)
	{
	print(
	"HandleNativeExpressAdViewFailedToLoad event received with message: "
	+ args.Message);
		BannerAds.Destroy ();
		BannerAds = null;
	}
	
	/// <summary>
	/// Nulled so that ShowExtraBannerAds requests a replacement.
	/// </summary>
	public void HandleNativeExpressExtraAdViewFailedToLoad(object sender, AdFailedToLoadEventArgs args)
	{
	print(
	"HandleNativeExpressExtraAdViewFailedToLoad event received with message: "
	+ args.Message);
		ExtraBannerAds.Destroy ();
		ExtraBannerAds = null;
	}
	
	/// <summary>
	/// Nulled so that ShowExtraResultBannerAds requests a replacement.
	/// </summary>
	public void HandleNativeExpressExtraResultAdViewFailedToLoad(object sender, AdFailedToLoadEventArgs args)
	{
	print(
	"HandleNativeExpressExtraResultAdViewFailedToLoad event received with message: "
	+ args.Message);
		ExtraBannerResultAds.Destroy ();
		ExtraBannerResultAds = null;
	}	 	

	/// <summary>
	/// Initializes Unity Ads with the Android game ID and returns early with a log when the
	/// platform is unsupported or the ID is empty. Test mode follows Debug.isDebugBuild, while the
	/// SDK's debugMode follows the IsUnityAdsDebugMode field.
	/// </summary>
	private void UnityAdInitialize()
	{		
		string gameId = UnityAdsAndroidGameID;

		if (Advertisement.isSupported == false)
		{
			Debug.LogWarning("Unity Ads is not supported on the current runtime platform.");
			return;
		}
		if (string.IsNullOrEmpty(gameId))
		{
			Debug.LogError("The game ID value is not set. A valid game ID is required to initialize Unity Ads.");
			return;
		}
		
		bool testMode = (Debug.isDebugBuild == true);
		Advertisement.debugMode = IsUnityAdsDebugMode;
		Debug.Log(string.Format("Precheck done. Initializing Unity Ads for game ID {0} with test mode {1}...", gameId, testMode ? "enabled" : "disabled"));
		Advertisement.Initialize(gameId, testMode);

		StartCoroutine(LogWhenUnityAdsIsInitialized());
	}
	
	/// <summary>
	/// Polls every 0.1 seconds until Unity Ads reports that it is initialized, then logs the
	/// elapsed game time. The loop body runs at least once.
	/// </summary>
	private IEnumerator LogWhenUnityAdsIsInitialized() {
		var initStartTime = Time.time;
		
		do {
			yield return new WaitForSeconds(0.1f);
		} while (!Advertisement.isInitialized);

		Debug.Log(string.Format("Unity Ads was initialized in {0:F1} seconds.", Time.time - initStartTime));
	}	
	
	/// <summary>
	/// The views are created before they are hidden, so they start invisible until a Show method is
	/// called.
	/// </summary>
	void Start() {		
		
		RequestAdMobBannerView ();	
		RequestAdMobNativeExpressExtraAdView ();	
		RequestAdMobNativeExpressExtraResultAdView ();
		
		InitAdMobRewardBasedVideo ();
		RequestAdMobInterstitial ();	
		AppLovin.InitializeSdk ();

		BannerAds.Hide ();	
		ExtraBannerAds.Hide ();
		ExtraBannerResultAds.Hide ();
	}	
	void Update() {	
	}

	/// <summary>
	/// An empty placement ID becomes null so the default placement is used; the outcome arrives in
	/// HandleShowResult.
	/// </summary>
	private void ShowUnityAd(string AdsID) {
		
		if (String.IsNullOrEmpty (AdsID)) {
			AdsID = null;
		}
		if (Advertisement.IsReady(AdsID))
		{				
			Debug.Log ("Showing ad now...");
			ShowOptions so = new ShowOptions();                          
			so.resultCallback = HandleShowResult;
			Advertisement.Show(AdsID, so);
		}
		else
		{
			Debug.LogWarning(string.Format("Unable to show ad. The ad placement zone {0} is not ready.", ReferenceEquals(AdsID, null) ? "default" : AdsID));
		}
	}

	/// <summary>
	/// Maps each Unity Ads outcome to its callback, then runs OnContinueCallback whatever the
	/// outcome.
	/// </summary>
	public void HandleShowResult(ShowResult result) 
	{
		switch (result)
		{
		case ShowResult.Finished:
			Debug.Log("The ad was successfully shown.");
			
			if (FinishedCallbackFunc != null)
			{
				FinishedCallbackFunc();
			}
			
			break;
		case ShowResult.Skipped:
			Debug.Log("The ad was skipped before reaching the end.");						
			if (SkippedCallbackFunc != null)
			{
				SkippedCallbackFunc();
			}								
			break;
		case ShowResult.Failed:
			Debug.LogError("The ad failed to be shown.");
			if (FailedCallbackFunc != null)
			{
				FailedCallbackFunc();
			}												
			break;
		}

		if (OnContinueCallback != null) {
			OnContinueCallback();
		}
	}

	// Public Method Implement
	public bool IsReadyRewardVideoAds ()
	{			
		// An offline device is reported as not ready without starting a load.
		if (Application.internetReachability == NetworkReachability.NotReachable) {
			return false;
		}
		
		// Both the SDK's IsLoaded and this class's flag must be true. A not-ready result starts a
		// throttled load, so polling this method keeps a video loading.
		var isReady = (this.RewardBasedVideo.IsLoaded () & IsLoadedRewaredBasedAds);			
		if (!isReady)
		{
			RequestAdMobRewardBasedVideo ();
		}
		
		return isReady;			
	}
	/// <summary>
	/// Gates interstitials by time, by failed stages and by load state. Before ShowAdsTime it
	/// returns false without touching the failure counter, and a not-ready interstitial is
	/// requested again.
	/// </summary>
	public bool IsReadySkippableAds()
	{					
		var isReady = false;		
		
		if (Application.internetReachability == NetworkReachability.NotReachable) {
			return false;
		}

		if (ShowAdsTime < DateTime.Now) {
			if (IsPrevStageFailed == true) {
				IsPrevStageFailed = false;
				// Each check that finds the failure flag set clears it. With the limit at 2, the
				// first two such checks raise FailedStageNum to 1 and then 2 and return false; the
				// third resets it to 0 and goes on to the load check.
				if (FailedStageNum < SkippedAdsIntervalByFailedStage) {
					FailedStageNum++;
					return false;
				} else {
					FailedStageNum = 0;
				}
			}
			isReady = (Interstitial.IsLoaded () & IsLoadedInterstitialAds);	
			if (!isReady) {
				RequestAdMobInterstitial ();
			}
		}

		return isReady;
	}

	/// <summary>
	/// Checks only the shop time gate and this class's loaded flag; unlike IsReadyRewardVideoAds,
	/// it does not consult the SDK's IsLoaded.
	/// </summary>
	public bool IsEnableShopRewardVideoAds()
	{						
		if (Application.internetReachability == NetworkReachability.NotReachable) {
			return false;
		}
		
		if (ShowRewardAdsTime < DateTime.Now) {
			var isReady = IsLoadedRewaredBasedAds;	
			if (!isReady) {
				RequestAdMobRewardBasedVideo ();
			}
			return isReady;
		}
		return false;
	}


	
	/// <summary>
	/// Sets the shop gate before showing; with ShopRewardAdsIntervalMinute at 0 the gate is the
	/// current time, so the next IsEnableShopRewardVideoAds call can pass it.
	/// </summary>
	public void ShowShopRewardAds(Action finishedCallbackFunc)
	{		
		ShowRewardAdsTime = DateTime.Now.AddMinutes (ShopRewardAdsIntervalMinute);
		ShowRewardAds (finishedCallbackFunc);
	}

	/// <summary>
	/// One action serves both the finished path and the skipped path. Online, the show interval
	/// restarts even when no ad is ready. If the interstitial is not loaded, or the device is
	/// offline, the action runs before this method returns; otherwise HandleInterstitialClosed runs
	/// it after the ad closes.
	/// </summary>
	public void ShowSkippableAds(Action skippedCallbackFunc)
	{
		FinishedCallbackFunc = skippedCallbackFunc;
		SkippedCallbackFunc = skippedCallbackFunc;
		FailedCallbackFunc = null;
		OnContinueCallback = null;
		
		if (Application.internetReachability != NetworkReachability.NotReachable) {
			// Reset Show Interval
			ShowAdsTime = DateTime.Now.AddMinutes (SkippedAdsIntervalMinute);

			if (this.Interstitial.IsLoaded() && IsLoadedInterstitialAds) {
				IsShowingAds = true;
				this.Interstitial.Show();
			}
			else {
				skippedCallbackFunc();
			}				
		} else {
			skippedCallbackFunc();
		}
	}

	/// <summary>
	/// Online with a loaded video, the callback waits for HandleRewardBasedVideoRewarded; when no
	/// video is loaded, or the device is offline, it runs at once.
	/// </summary>
	public void ShowRewardAds(Action finishedCallbackFunc)
	{		
		FinishedCallbackFunc = finishedCallbackFunc;
		SkippedCallbackFunc = null;
		FailedCallbackFunc = null;
		OnContinueCallback = null;
		
		if (Application.internetReachability != NetworkReachability.NotReachable) {				
			
			if (this.RewardBasedVideo.IsLoaded() && IsLoadedRewaredBasedAds) {
				IsShowingAds = true;
				this.RewardBasedVideo.Show();
			}
			else {
				FinishedCallbackFunc();
			}				
		} else {
			FinishedCallbackFunc();
		}
	}	
	
	/// <summary>
	/// True means an existing view was shown; false means the view was missing and a new request
	/// was started, which this call does not show.
	/// </summary>
	public bool ShowBannerAds() {				
		if (BannerAds != null) {
			BannerAds.Show ();
			return true;
		} else {
			RequestAdMobBannerView ();
			return false;
		}		
	}	
	public void CloseBannerAds() {
		if (BannerAds != null) {
			BannerAds.Hide();
		}				
	}		


	/// <summary>
	/// Same pattern as ShowBannerAds, without a return value.
	/// </summary>
	public void ShowExtraBannerAds()
	{
		if (ExtraBannerAds != null) {
			ExtraBannerAds.Show ();
		} else {
			RequestAdMobNativeExpressExtraAdView();
		}
	}	
	public void CloseExtraBannerAds() {
		if (ExtraBannerAds != null) {
			ExtraBannerAds.Hide();
		}
	}	
	public void ShowExtraResultBannerAds()
	{
		if (ExtraBannerResultAds != null) {
			ExtraBannerResultAds.Show ();
		} else {
			RequestAdMobNativeExpressExtraResultAdView();
		}
	}	
	public void CloseExtraResultBannerAds() {
		if (ExtraBannerResultAds != null) {
			ExtraBannerResultAds.Hide();
		}
	}


	public bool GetIsShowingAds() {
		return IsShowingAds;
	}

	/// <summary>
	/// Marks that the last stage failed; IsReadySkippableAds uses up the mark on its next check
	/// past the time gate.
	/// </summary>
	public void SetIsPrevStageFailed(bool isPrevStageFailed)
	{
		IsPrevStageFailed = isPrevStageFailed;
	}
}
