/*
 * Drives the home scene's extras end to end: presents opened from the fish panel or the airship,
 * the ad banner and interstitial, photo and video capture, shop item timers across a pause, and
 * achievement pop-ups. Home starts a later-day launch with saved prefs that place one fish and the
 * present, then runs any extra prefs the test passes. Each test then calls the scene's callbacks
 * and checks the results that persist: fish counts in Singleton, and flags and counters in
 * ObscuredPrefs.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using CodeStage.AntiCheat.ObscuredTypes;
using GoogleMobileAds.Api;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class PresentTests : GameTest
{
	/// <summary>
	/// Looked up on each access, so it follows the home scene across reloads.
	/// </summary>
	IndexScene Index => Find<IndexScene>();
	/// <summary>
	/// Name of the active scene, used to tell whether a step left the home scene.
	/// </summary>
	string Scene => UnityEngine.SceneManagement.SceneManager.GetActiveScene().name;

	// a named player back on a later day, with one fish and the present on known slots
	void Home(Action prefs = null) => LaterLaunch(() =>
	{
		ObscuredPrefs.SetInt("notificationsWindow", 1);
		ObscuredPrefs.SetString("fishKeyStringList", "fish");
		ObscuredPrefs.SetString("fishPositionIntList", "35");
		ObscuredPrefs.SetString("presentPositionInt", "36");
		// Runs after the defaults, so a test's own prefs can overwrite any of them.
		prefs?.Invoke();
	});

	[Fact]
	public void APresentIsOpenedByWatchingAVideoWithoutLeavingTheHomeScene()
	{
		Home();
		// Tapping the present sets the mode to "present", opens the window and sets
		// skipReloadBool.
		Tap(Index.fishPanel.transform.Find("present").gameObject);
		Assert.Equal("present", Singleton.modeString);
		Assert.True(Index.presentWindowPanelGameObject.activeSelf);
		Assert.True(Singleton.skipReloadBool);

		// Opening keeps the home scene and raises the fish from 0 to 50. It also sets the open
		// flag and time, counts one box, removes the present and shows "× 50".
		Run("call IndexScene.presentOpenButtonCallback", "wait 1");
		Assert.Equal("IndexScene", Scene);
		Assert.Equal(50L, (long)Singleton.haveFishDictionary["fish"]);
		Assert.True(ObscuredPrefs.GetBool("presentOpenBool"));
		Assert.NotEqual("", ObscuredPrefs.GetString("presentTime"));
		Assert.Equal(1, ObscuredPrefs.GetInt("openBoxInt"));
		Assert.DoesNotContain(Index.fishPanel.GetComponentsInChildren<Transform>(), t => t.name == "present");
		Assert.Equal("× 50", Mesh(Index.presentWindowPanelGameObject, "window/numberTextMesh"));

		// Cancel closes the window and clears skipReloadBool again.
		Run("call IndexScene.presentCancelButtonCallback");
		Assert.False(Index.presentWindowPanelGameObject.activeSelf);
		Assert.False(Singleton.skipReloadBool);
		NoExceptions();
	}

	[Fact]
	public void TheAirshipsPresentCanBeDeclined()
	{
		Home();
		var airship = Index.groundHikousenGameObject.transform.Find("hikousen").gameObject;
		// The airship's angle is zeroed and its tween stopped before tapping, with a short wait
		// for the change to apply.
		Index.groundHikousenGameObject.transform.localEulerAngles = Vector3.zero;
		iTween.Stop(Index.groundHikousenGameObject);
		Run("wait 0.1");
		Tap(airship);
		Assert.True(Index.presentWindowPanelGameObject.activeSelf);

		// Declining adds no fish, leaves airshipOpenBool false and puts the mode back to
		// "default", so the airship can be tapped again.
		Run("call IndexScene.presentCancelButtonCallback", "wait 1");
		Assert.Equal(0L, (long)Singleton.haveFishDictionary["fish"]);
		Assert.False(ObscuredPrefs.GetBool("airshipOpenBool"));
		Assert.Equal("default", Singleton.modeString);

		Tap(airship);
		Run("call IndexScene.presentOpenButtonCallback", "wait 1");
		// Opening sets airshipOpenBool and hides the airship's presentImage. presentOpenBool, the
		// fish panel present's flag, stays false.
		Assert.True(ObscuredPrefs.GetBool("airshipOpenBool"));
		Assert.False(airship.transform.Find("presentImage").gameObject.activeSelf);
		Assert.True(ObscuredPrefs.GetBool("presentOpenBool") == false);
	}

	/// <summary>
	/// Reads a private instance field by reflection. A missing field makes GetField return null and
	/// the GetValue call throw.
	/// </summary>
	static object Private(object o, string field) => o.GetType().GetField(field, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(o);

	[Fact]
	public void TheBannerAndTheInterstitialShowUnlessAdsAreRemoved()
	{
		// Latest log line starting "[ads] banner", or null if there is none.
		string Banner() => EngineHost.Log.LastOrDefault(l => l.StartsWith("[ads] banner"));
		Home();
		var ads = SingletonMonoBehaviour<AdmobManager>.Instance;
		Assert.Equal("[ads] banner shown at the bottom", Banner());
		Assert.True(((InterstitialAd)Private(ads, "interstitial")).IsLoaded());

		Run("call IndexScene.menuButtonCallback");
		Assert.Equal("[ads] banner hidden", Banner());

		// The shown ad is kept for comparison: after showing, it is no longer loaded, and the
		// field holds a new, loaded one.
		var shown = (InterstitialAd)Private(ads, "interstitial");
		ads.InterstitialShow();
		Assert.False(shown.IsLoaded());
		Assert.True(((InterstitialAd)Private(ads, "interstitial")).IsLoaded());

		// With "ad" set to 1, no banner line is logged and no interstitial is created.
		Home(() => ObscuredPrefs.SetInt("ad", 1));
		ads = SingletonMonoBehaviour<AdmobManager>.Instance;
		Assert.Null(Banner());
		Assert.Null(Private(ads, "interstitial"));
	}

	[Fact]
	public void APhotoIsTakenSharedAndCounted()
	{
		Home();
		Run("call IndexScene.menuButtonCallback", "call IndexScene.cameraButtonCallback", "wait 0.5");
		Assert.True(Index.cameraSubGameObject.activeSelf);
		// The shutter shows the loading panel. Two seconds later, ss.png exists in
		// persistentDataPath and is the image handed to the share call.
		Run("call IndexScene.stillButtonCallback", "call IndexScene.shutterButtonCallback", "wait 0.5");
		Assert.True(Index.loadingPanelGameObject.activeSelf);
		Run("wait 2");

		var image = Path.Combine(Application.persistentDataPath, "ss.png");
		Assert.True(File.Exists(image));
		Assert.Equal(image, SocialConnector.SocialConnector.lastImagePath);
		// The share text is the localized template filled with three more localized strings, in
		// this order.
		Assert.Equal(string.Format(I2.Loc.ScriptLocalization.Get("ui/common/share_photo"), I2.Loc.ScriptLocalization.Get("info/app_name_full"), I2.Loc.ScriptLocalization.Get("info/share_url"), I2.Loc.ScriptLocalization.Get("ui/common/hashtag")), SocialConnector.SocialConnector.lastText);
		// After one photo, the use and share counters are each 1 and iOS permissions have been
		// requested.
		Assert.Equal(1, ObscuredPrefs.GetInt("useStillInt"));
		Assert.Equal(1, ObscuredPrefs.GetInt("sharePhotoInt"));
		Assert.True(UnityiOS.permissionsRequested);
		Assert.True(Index.shutterButtonGameObject.activeSelf);

		// The back button hides the shutter and returns to the menu panel.
		Run("call IndexScene.prevBottleButtonCallback");
		Assert.False(Index.shutterButtonGameObject.activeSelf);
		Assert.True(Index.menuPanelGameObject.activeSelf);
		NoExceptions();
	}

	[Fact]
	public void AVideoIsRecordedStoppedPlayedBackAndCounted()
	{
		Home();
		// The first shutter press starts recording and hides the back button. The second, three
		// seconds later, stops it, with one recording kept.
		Run("call IndexScene.videoButtonCallback", "call IndexScene.shutterButtonCallback");
		Assert.True(Everyplay.recording);
		Assert.False(Index.bottlePrevButtonGameObject.activeSelf);
		Run("wait 3", "call IndexScene.shutterButtonCallback");
		Assert.False(Everyplay.recording);
		Assert.Equal(1, Everyplay.recordings);
		Assert.Equal(1, ObscuredPrefs.GetInt("useVideoInt"));
		Assert.True(Index.bottlePrevButtonGameObject.activeSelf);
	}

	[Fact]
	public void ItemTimersRunDownEachSecondAndTheTimeAwayIsTakenOff()
	{
		// Item counts are seconds left: reel 10, drink 300, amulet 0, ice 50. While the reel runs,
		// needFishingTimeInt is 15; once the reel runs out it is 30.
		Home(() => ObscuredPrefs.SetString("haveShopItemDictionary", "reel=10,drink=300,amulet=0,ice=50"));
		Assert.Equal(15, Singleton.needFishingTimeInt);
		Assert.Equal(40, Singleton.maxFishInt);
		Run("wait 12");
		Assert.Equal(0L, (long)Singleton.haveShopItemDictionary["reel"]);
		Assert.Equal(30, Singleton.needFishingTimeInt);
		var drink = (long)Singleton.haveShopItemDictionary["drink"];
		// one a second since the launch, 17 seconds ago, and one as the home scene starts
		Assert.InRange(drink, 281, 283);

		// the app goes to the background for 100 seconds of the real clock; the home scene reloads
		Run("pause");
		Assert.NotEqual("", ObscuredPrefs.GetString("itemStartTime"));
		// The saved time is moved 100 seconds back and written in the invariant culture.
		ObscuredPrefs.SetString("itemStartTime", DateTime.Now.AddSeconds(-100).ToString(CultureInfo.InvariantCulture));
		Run("resume");
		// Resume takes about 100 seconds off each item, so drink drops by about 100. Ice, with
		// only 50 left, ends at 0 rather than below; the scene then reloads through LoadingScene.
		Assert.InRange((long)Singleton.haveShopItemDictionary["drink"], drink - 102, drink - 99);
		Assert.Equal(0L, (long)Singleton.haveShopItemDictionary["ice"]);
		Assert.Equal("LoadingScene", Scene);
		Run("wait 2");
		Assert.Equal("IndexScene", Scene);
	}

	[Fact]
	public void AnAchievementIsAwardedOnceAndItsPopUpsQueue()
	{
		Home(() => { ObscuredPrefs.SetInt("openBoxInt", 10); ObscuredPrefs.SetInt("useStillInt", 5); });
		// openBoxInt 10 earns tier 0 of open_box: the call returns "10,0" and sets "open_box=0" to
		// 1. Asking again returns the same value but adds no pop-up, so there are two panels, one
		// for open_box and one for use_still.
		Assert.Equal("10,0", (string)Singleton.checkAchieveFunction("open_box"));
		Assert.Equal(1, ObscuredPrefs.GetInt("open_box=0"));
		Assert.Equal("10,0", (string)Singleton.checkAchieveFunction("open_box"));
		Singleton.checkAchieveFunction("use_still");

		var panels = EngineHost.RootObjects().SelectMany(r => r.GetComponentsInChildren<Transform>()).Where(t => t.name == "AchievementPanel(Clone)").ToArray();
		Assert.Equal(2, panels.Length);
		Assert.Equal(I2.Loc.ScriptLocalization.Get("ui/achievement/name/open_box=0"), panels[0].Find("Text").GetComponent<Text>().text);
		Assert.Equal(string.Format(I2.Loc.ScriptLocalization.Get("ui/achievement/list/open_box"), 10), panels[0].Find("subText").GetComponent<Text>().text);
		Run("wait 1");
		// The first pop-up sits at y 152 and the queued second at 211.
		Assert.Equal(152f, panels[0].localPosition.y, 2);
		Assert.Equal(211f, panels[1].localPosition.y, 2);
		// The share button fills the achievement share template with the tier name, the hashtag
		// and the share URL.
		panels[0].Find("shareButton").GetComponent<Button>().onClick.Invoke();
		Assert.Equal(string.Format(I2.Loc.ScriptLocalization.Get("ui/achievement/sns"), I2.Loc.ScriptLocalization.Get("ui/achievement/name/open_box=0"), I2.Loc.ScriptLocalization.Get("ui/common/hashtag"), I2.Loc.ScriptLocalization.Get("info/share_url")), SocialConnector.SocialConnector.lastText);
		// After 6.3 more seconds, the second pop-up has moved down to 152. After 7 more, both are
		// destroyed and so compare false.
		Run("wait 6.3");
		Assert.Equal(152f, panels[1].localPosition.y, 2);
		Run("wait 7");
		Assert.False(panels[0]);
		Assert.False(panels[1]);

		// a pop-up whose scene is left at once still frees its slot: the next one comes in at once
		CountManager.Instance.getAchievementFunction(0, "one", "");
		Run("call IndexScene.shopButtonCallback", "wait 8");
		CountManager.Instance.getAchievementFunction(0, "two", "");
		Run("wait 1");
		Assert.Equal(152f, GameObject.Find("AchievementPanel(Clone)").transform.localPosition.y, 2);
	}

	[Fact]
	public void PerCatAchievementsAndTheCheatWarning()
	{
		Home(() => ObscuredPrefs.SetString("characterHeartDictionary", "kurota=5"));
		// Twelve fish from kurota earn tier 0 of fish_character=kurota but not tier 1. The meet
		// and clear awards, with hearts at 5, are each stored as 1.
		Singleton.getFishCharacterDictionary["kurota"] = 12;
		Singleton.checkAchieveFunction("meet_character=kurota");
		Singleton.checkAchieveFunction("clear_character=kurota");
		Assert.Equal(1, ObscuredPrefs.GetInt("meet_character=kurota"));
		Assert.Equal(1, ObscuredPrefs.GetInt("clear_character=kurota"));
		Singleton.checkAchieveFunction("fish_character=kurota");
		Assert.Equal(1, ObscuredPrefs.GetInt("fish_character=kurota=0"));
		Assert.Equal(0, ObscuredPrefs.GetInt("fish_character=kurota=1"));

		// A time cheat puts a DetectedPanel under the Canvas with the localized time warning.
		SingletonMonoBehaviour<CountManager>.Instance.OnTimeCheatingDetected();
		var detected = GameObject.Find("Canvas").transform.Find("DetectedPanel(Clone)");
		Assert.Equal(I2.Loc.ScriptLocalization.Get("ui/detected/time"), detected.Find("window/Text").GetComponent<Text>().text);
	}
}
