///<summary>
/// 広告を処理するシングルトンクラス
///</summary>
using UnityEngine;
using GoogleMobileAds.Api;

public class AdmobManager : SingletonMonoBehaviour <AdmobManager>
{
		private bool nowUpBool = false;
		private bool initRewardBool = false;

		public IndexScene indexScene;
		public UI_cat uiCat;

		private InterstitialAd interstitial;
		private AdRequest request;
		private BannerView bannerView;
		private bool is_close_interstitial = false;
		private bool getFishBool = false;

		private RewardBasedVideoAd rewardBasedVideo;

		public AdmobManager ()
		{
		}

		// Awakeの処理
		public void Awake ()
		{
			if (this != SingletonMonoBehaviour <AdmobManager>.Instance) {
				Destroy (this);
				return;
			}
			DontDestroyOnLoad (gameObject);

			#if UNITY_ANDROID || UNITY_IOS
				AppLovin.InitializeSdk();
				AppLovin.LoadRewardedInterstitial();
			#endif

			if (CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.GetInt ("ad") != 1) {
					RequestInterstitial ();
			}
			RequestRewardBasedVideo ();
		}

		// バナー広告を表示する
		public void RequestBanner (bool up = false)
		{
				if(bannerView == null || up != nowUpBool){

					#if UNITY_ANDROID
				         string adUnitId = "BANNER_AD_UNIT_ID_PLACEHOLDER";
				    #elif UNITY_IPHONE
				         string adUnitId = "BANNER_AD_UNIT_ID_PLACEHOLDER";
				    #else
				         string adUnitId = "unexpected_platform";
				    #endif

					if(bannerView != null){
						bannerView.Destroy();
					}
					bannerView = new BannerView(adUnitId, AdSize.SmartBanner, up ? AdPosition.Top : AdPosition.Bottom);
					bannerView.LoadAd(new AdRequest.Builder().Build());
					nowUpBool = up;
				}
		}

		// バナー広告を非表示
		public void BannerHide ()
		{
			if(bannerView != null){
				bannerView.Destroy();
				bannerView = null;
			}
		}

		// バナー広告を表示する
		public void BannerShow(bool up = false){

			#if UNITY_ANDROID || UNITY_IOS || UNITY_STANDALONE_OSX || UNITY_STANDALONE_WIN
				if (CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.GetInt ("ad") == 1) {
						return;
				}
			#endif
			RequestBanner(up);
			bannerView.Show();
		}

		// インタースティシャル広告をロードする
		public void RequestInterstitial ()
		{
				#if UNITY_ANDROID
						string adUnitId = "INTERSTITIAL_AD_UNIT_ID_PLACEHOLDER";
				#elif UNITY_IPHONE
						string adUnitId = "INTERSTITIAL_AD_UNIT_ID_PLACEHOLDER";
				#else
						string adUnitId = "unexpected_platform";
				#endif
				if (is_close_interstitial) {
						interstitial.Destroy ();
				}
				interstitial = new InterstitialAd (adUnitId);
				AdRequest request = new AdRequest.Builder()
					.AddTestDevice (AdRequest.TestDeviceSimulator)       // シミュレータ
					.Build();
				interstitial.LoadAd (request);
				interstitial.OnAdClosed += HandleAdClosed;
				is_close_interstitial = false;
		}

		// RequestInterstitial destroys the closed ad before it loads the next one.
		private void HandleAdClosed (object sender, System.EventArgs e)
		{
				is_close_interstitial = true;
				RequestInterstitial ();
		}

		// インタースティシャル広告を破棄する(閉じた広告はRequestInterstitialが破棄する)
		public void InterstitialDestroy ()
		{
				if (!is_close_interstitial) {
						interstitial.Destroy ();
				}
				RequestInterstitial ();
		}

		// インタースティシャル広告を表示する
		public void InterstitialShow ()
		{
				#if UNITY_ANDROID || UNITY_IOS || UNITY_STANDALONE_OSX || UNITY_STANDALONE_WIN
				if (CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.GetInt ("ad") == 1) {
					return;
				}
				#endif
				if (interstitial != null && interstitial.IsLoaded ()) {
						interstitial.Show ();
				}
		}

		// リワードビデオ広告をロードする
		public void RequestRewardBasedVideo ()
		{
				#if UNITY_ANDROID
						string adUnitId = "REWARDED_AD_UNIT_ID_PLACEHOLDER";
				#elif UNITY_IPHONE
						string adUnitId = "REWARDED_AD_UNIT_ID_PLACEHOLDER";
				#else
						string adUnitId = "unexpected_platform";
				#endif
				rewardBasedVideo = RewardBasedVideoAd.Instance;
				AdRequest request = new AdRequest.Builder()
					.AddTestDevice (AdRequest.TestDeviceSimulator)       // シミュレータ
					.Build();

				rewardBasedVideo.LoadAd(request, adUnitId);
				if (!initRewardBool) {
						rewardBasedVideo.OnAdRewarded += HandleRewardBasedVideoRewarded;
						rewardBasedVideo.OnAdClosed += HandleRewardBasedVideoRewardedClosed;
						rewardBasedVideo.OnAdFailedToLoad += HandleRewardBasedVideoRewardedFailed;
				}
				initRewardBool = true;
		}

		public bool madiationIsLoaded ()
		{
				return rewardBasedVideo.IsLoaded();
		}

		public void pushAds ()
		{
				if (rewardBasedVideo != null) {
						if (rewardBasedVideo.IsLoaded ()) {
								rewardBasedVideo.Show ();
						} else {
								RequestRewardBasedVideo ();
						}
				}
		}

		private void HandleRewardBasedVideoRewarded (object sender, Reward args)
		{
			Debug.Log("動画おしまい１");
			getFishBool = true;
		}

		private void HandleRewardBasedVideoRewardedClosed (object sender, System.EventArgs args)
		{
			RequestRewardBasedVideo ();
		Debug.Log("動画おしまい２");
		}

		private void HandleRewardBasedVideoRewardedFailed (object sender, AdFailedToLoadEventArgs args)
		{
			#if UNITY_ANDROID || UNITY_IOS || UNITY_STANDALONE_OSX || UNITY_STANDALONE_WIN
			if(Application.internetReachability != NetworkReachability.NotReachable){
			#endif
				RequestRewardBasedVideo ();
			#if UNITY_ANDROID || UNITY_IOS || UNITY_STANDALONE_OSX || UNITY_STANDALONE_WIN
			}
			#endif
		}

	// Pause処理
	void OnApplicationPause (bool pauseStatus)
	{
		if (pauseStatus) {
		// On Pause

		} else {
			// On Resume
			if(getFishBool){
				if(uiCat != null){
					uiCat.movieEndFunction();
					uiCat = null;
				}else if(indexScene != null){
					indexScene.movieEndFunction();
					indexScene = null;
				}
				getFishBool = false;
			}
		}
	}
}
