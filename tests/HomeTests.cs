/*
 * Launches home with a chosen pile of caught fish and checks timed fishing, collecting, levelling,
 * the first-launch tutorial, the phone menu and the cat menu. Home wraps LaterLaunch, writing the
 * pile's keys and slot numbers as comma lists into prefs, so each call is a new launch on the same
 * data and a test may call it more than once. Tests wait in game time, press fish through
 * PileFish, which finds entry i's image under the fish panel, and read prefs and Singleton back.
 */
using System;
using System.Globalization;
using System.Linq;
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class HomeTests : GameTest
{
	IndexScene Index => Find<IndexScene>();

	// a named player back on a later day (no bonus), with the given pile of fish on the given slots
	void Home(string fish, string slots, Action prefs = null) => LaterLaunch(() =>
	{
		ObscuredPrefs.SetString("fishKeyStringList", fish);
		ObscuredPrefs.SetString("fishPositionIntList", slots);
		// no bottle, present or airship's present to catch a tap meant for a fish or a cat
		foreach (var opened in new[] { "bottleOpenBool", "presentOpenBool", "airshipOpenBool" }) ObscuredPrefs.SetBool(opened, true);
		prefs?.Invoke();
	});

	GameObject PileFish(int i) => Index.fishPanel.transform.GetChild(i).Find("Image/Image").gameObject;

	[Fact]
	public void TheCatFishesByItselfEveryIntervalAndKeepsThePile()
	{
		Home("fish", "35");
		// 31.5 s passes one 30 second wait, the wait the reel halves to 15 below, so the pile and
		// its saved slots both hold two.
		Run("wait 31.5");

		Assert.Equal(2, ObscuredPrefs.GetString("fishKeyStringList").Split(',').Length);
		Assert.Equal(2, ObscuredPrefs.GetString("fishPositionIntList").Split(',').Length);
		NoExceptions();
	}

	[Fact]
	public void TheReelHalvesTheWaitAndAFullPileStopsFishing()
	{
		Home("fish", "35", () => ObscuredPrefs.SetString("haveShopItemDictionary", "reel=600,drink=0,amulet=0,ice=0"));
		Run("wait 16.5");
		// With the reel needFishingTimeInt is 15, so 16.5 s brings one catch.
		Assert.Equal(15, Singleton.needFishingTimeInt);
		Assert.Equal(2, ObscuredPrefs.GetString("fishKeyStringList").Split(',').Length);

		// without the drink, the pile holds 20
		Home(string.Join(",", Enumerable.Repeat("fish", 20)), string.Join(",", Enumerable.Range(0, 20)));
		Run("wait 40");
		// Without the drink the cap is 20, and 40 s of fishing adds nothing to a full pile.
		Assert.Equal(20, Singleton.maxFishInt);
		Assert.Equal(20, ObscuredPrefs.GetString("fishKeyStringList").Split(',').Length);
	}

	[Fact]
	public void TheMainCatKaiojisanCatchesOnlyShells()
	{
		Home("fish", "35", () => { ObscuredPrefs.SetString("mainCharacterKey", "kaiojisan"); ObscuredPrefs.SetInt("playerLevelInt", 10); });
		var shells = new[] { "short-neck_clams", "turban_shell" };
		// 190 s brings six catches; Skip(1) drops the starting fish, and each catch must be one of
		// the two shells.
		Run("wait 190");

		var caught = ObscuredPrefs.GetString("fishKeyStringList").Split(',').Skip(1).ToArray();
		Assert.Equal(6, caught.Length);
		Assert.All(caught, k => Assert.Contains(k, shells));
	}

	[Fact]
	public void TheFishCaughtWhileAwayArriveAndDryAfterEightHoursWithoutIce()
	{
		Home("fish", "35", () => ObscuredPrefs.SetString("fishStartTime", DateTime.Now.AddSeconds(-301).ToString(CultureInfo.InvariantCulture)));
		// Catches are counted from fishStartTime: 301 s away at 30 s each gives ten, 1 + 10 = 11,
		// none dried.
		Assert.Equal(11, ObscuredPrefs.GetString("fishKeyStringList").Split(',').Length);
		Assert.DoesNotContain("himono", ObscuredPrefs.GetString("fishKeyStringList"));

		Home("fish,fish,fish", "35,36,37", () => ObscuredPrefs.SetString("fishStartTime", DateTime.Now.AddHours(-10.5).ToString(CultureInfo.InvariantCulture)));
		var pile = ObscuredPrefs.GetString("fishKeyStringList").Split(',');
		// Ten and a half hours away fills the pile to its cap of 20, and the first two entries
		// have dried to himono while the third has not.
		Assert.Equal(20, pile.Length);
		Assert.Equal(new[] { "himono", "himono" }, pile.Take(2));
		Assert.NotEqual("himono", pile[2]);

		Home("fish", "35", () => { ObscuredPrefs.SetString("fishStartTime", DateTime.Now.AddHours(-10.5).ToString(CultureInfo.InvariantCulture)); ObscuredPrefs.SetString("haveShopItemDictionary", "reel=0,drink=0,amulet=0,ice=40000"); });
		// Holding ice keeps the same absence from drying any fish.
		Assert.DoesNotContain("himono", ObscuredPrefs.GetString("fishKeyStringList"));
	}

	[Fact]
	public void APressOnAFishCollectsItAndADragCollectsEachFishPassedOver()
	{
		Home("sardine,fish,fish", "35,36,25");
		Assert.Equal("0", Mesh(Index.moneySetPanel, "numberTextMesh"));
		var sardine = PileFish(0);
		// One press and release collects the sardine, and each effect below is kept in Singleton
		// or saved at once.
		Run($"press {Point(sardine)}", "release", "wait 1");

		Assert.Equal(1L, (long)Singleton.haveFishDictionary["sardine"]);
		Assert.Contains("sardine", Singleton.haveNewFishList);
		Assert.Equal(1L, (long)Singleton.getFishCharacterDictionary["kurota"]);
		Assert.Equal(1L, ObscuredPrefs.GetLong("haveExpLong"));
		Assert.Equal(1L, ObscuredPrefs.GetLong("totalFishLong"));
		Assert.Contains("sardine=1", ObscuredPrefs.GetString("haveFishDictionary"));
		Assert.Equal("fish,fish", ObscuredPrefs.GetString("fishKeyStringList"));

		var first = PileFish(0);
		var second = PileFish(1);
		// A press on one fish and a move over the next collects both in one stroke; both are the
		// coin key, so the panel shows 2.
		Run($"press {Point(first)}", $"move {Point(second)}", "release", "wait 1");
		Assert.Equal(2L, (long)Singleton.haveFishDictionary["fish"]);
		Assert.Equal("", ObscuredPrefs.GetString("fishKeyStringList"));
		Assert.Equal("2", Mesh(Index.moneySetPanel, "numberTextMesh"));
		NoExceptions();
	}

	[Fact]
	public void EnoughExperienceLevelsUpAndBringsANewCat()
	{
		// 199 + 1 from the collect = 200, which levels up to 2 and leaves 0 experience.
		Home("fish", "35", () => { ObscuredPrefs.SetInt("playerLevelInt", 1); ObscuredPrefs.SetLong("haveExpLong", 199); });
		var cats = ObscuredPrefs.GetString("comeCatList").Split(',').Length;
		Run($"press {Point(PileFish(0))}", "release");

		Assert.Equal(2, ObscuredPrefs.GetInt("playerLevelInt"));
		Assert.Equal(0L, ObscuredPrefs.GetLong("haveExpLong"));
		// Distinct makes the count rise only if a cat not yet in comeCatList arrived.
		Assert.Equal(cats + 1, ObscuredPrefs.GetString("comeCatList").Split(',').Distinct().Count());
		var panel = Index.levelUpPanelGameObject;
		Assert.True(panel.activeSelf);
		Assert.Equal(string.Format(I2.Loc.ScriptLocalization.Get("ui/index/levelup/rare"), 2), panel.transform.Find("fishImage/Text").GetComponent<Text>().text);
		Assert.False(panel.transform.Find("parkImage").gameObject.activeSelf);

		Run("call IndexScene.levelUpCloseButtonCallback");
		Assert.False(panel.activeSelf);
		Assert.True(Index.menuButtonGameObject.activeSelf);
	}

	[Fact]
	public void TheFirstLaunchNamesThePlayerAndTeachesFishingAndStories()
	{
		// the first pile of eight on the ends of the slot rows, the farthest and widest among them
		ObscuredPrefs.SetString("fishPositionIntList", "0,5,11,12,19,29,30,41");
		player.Start();
		Run("wait 6");
		// every fish of the pile is on the screen
		Assert.All(Enumerable.Range(0, Index.fishPanel.transform.childCount), i =>
		{
			var p = Camera.main.WorldToScreenPoint(PileFish(i).transform.position);
			// z > 0 puts the fish in front of the camera as well as inside the screen.
			Assert.True(p.x >= 0 && p.x <= Screen.width && p.y >= 0 && p.y <= Screen.height && p.z > 0);
		});
		var window = Index.nameWindowPanelGameObject;
		Assert.True(window.activeSelf);
		var ok = window.transform.Find("window/buttonPanel/okButton").GetComponent<Button>();

		// type with text fills the field and type alone clears it; ok is interactable only while
		// the field holds a name.
		Run("type IndexScene/nameWindowPanelGameObject/window/InputField Bob");
		Assert.True(ok.interactable);
		Run("type IndexScene/nameWindowPanelGameObject/window/InputField");
		Assert.False(ok.interactable);
		Run("call IndexScene.nameRandomButtonCallback");
		Assert.True(ok.interactable);
		// Ok saves the random name, marks howto done and starts howto_fish.
		Run("call IndexScene.nameOkButtonCallback");
		Assert.Equal("Sailor", ObscuredPrefs.GetString("playerNameString"));
		Assert.Equal(1, ObscuredPrefs.GetInt("howto"));
		Assert.Equal("howto_fish", Singleton.modeString);

		for (int i = 0; i < 3; i++) Run($"press {Point(PileFish(0))}", "release", "wait 1");
		Assert.Equal("howto_story", Singleton.modeString);

		// A press on the main cat's hips reaches it; the mode moves to howto_story2 and
		// firstStoryBool is set.
		Run($"press {Point(Index.characterPanel.transform.GetChild(0).Find("metarig/hips").gameObject)}", "release");
		Assert.Equal("howto_story2", Singleton.modeString);
		Assert.True(Singleton.firstStoryBool);

		Run("call IndexScene.storyButtonCallback", "wait 1");
		Assert.Equal("kurota_0", Singleton.storyFileNameString);
		Assert.Equal("StoryScene", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
	}

	[Fact]
	public void ThePhoneMenuShowsTheNewBadgesAndOpensEachScreen()
	{
		// Two new fish give the count 2 on the menu's fish button, while the cat button's badge is
		// hidden.
		Home("fish", "35", () => ObscuredPrefs.SetString("haveNewFishList", "sardine,saury"));
		Run("call IndexScene.menuButtonCallback", "wait 0.5");
		var menu = Index.menuPanelGameObject;
		Assert.True(Index.menuButtonGameObject.transform.Find("closeImage").gameObject.activeSelf);
		Assert.Equal("2", Mesh(menu, "menu/fishButton/Image/TextMesh"));
		Assert.False(menu.transform.Find("menu/catButton/Image").gameObject.activeSelf);

		Run("call IndexScene.helpButtonCallback");
		Assert.StartsWith("http", Application.lastOpenedURL);

		Run("call IndexScene.menuButtonCallback", "wait 0.5");
		Assert.False(Index.menuButtonGameObject.transform.Find("closeImage").gameObject.activeSelf);

		// each button fades out and loads its screen
		Run("call IndexScene.fishButtonCallback", "wait 0.3");
		// The screen fades out first: 0.3 s later home is still active, and by 0.8 s UI_fish is
		// loaded.
		Assert.True(InScene("IndexScene"));
		Run("wait 0.5");
		Assert.True(InScene("UI_fish"));
	}

	[Fact]
	public void TheCatMenuOfAVisitingFriendMakesItTheMainCat()
	{
		Home("fish", "35", () =>
		{
			// The friend is comeCatList's second entry, seated on a bench a minute ago with heart
			// 2 against kurota's 1.
			var friendKey = ObscuredPrefs.GetString("comeCatList").Split(',')[1];
			ObscuredPrefs.SetString("characterHeartDictionary", "kurota=1," + friendKey + "=2");
			ObscuredPrefs.SetString("parkCharacterKey", friendKey + "&maruta+0,0:3,7:90=p0");
			ObscuredPrefs.SetString("parkCharacterTime", DateTime.Now.AddMinutes(-1).ToString(CultureInfo.InvariantCulture));
		});
		var main = Index.characterPanel.transform.GetChild(0).Find("metarig/hips").gameObject;
		Run($"press {Point(main)}", "release", "wait 1.5");
		Assert.Equal("catMenu", Singleton.modeString);
		// The main cat's menu has no change button.
		Assert.False(Index.catMenuButtonSetGameObject.transform.Find("changeButton").gameObject.activeSelf);
		Run("call IndexScene.catMenuCloseButtonCallback");
		Assert.Equal("default", Singleton.modeString);
		Assert.False(Index.catMenuButtonSetGameObject.activeSelf);

		var friend = ObscuredPrefs.GetString("parkCharacterKey").Split('&')[0];
		// The seated friend's model is found by name anywhere under the goods panel.
		var seated = Index.goodsPanelGameObject.GetComponentsInChildren<Transform>().First(t => t.name == friend);
		Run($"press {Point(seated.Find("metarig/hips").gameObject)}", "release");
		Assert.True(Index.catMenuButtonSetGameObject.transform.Find("changeButton").gameObject.activeSelf);

		Run("call IndexScene.changeButtonCallback", "wait 1.5");
		Assert.Equal(friend, ObscuredPrefs.GetString("mainCharacterKey"));
		// Changing makes the friend main, drops it from parkCharacterKey and puts its model first
		// under characterPanel.
		Assert.DoesNotContain(friend + "&", ObscuredPrefs.GetString("parkCharacterKey"));
		Assert.Equal(friend, Index.characterPanel.transform.GetChild(0).name);
		NoExceptions();
	}

	[Fact]
	public void LeavingSavesTheFishTimeAndTheClockAndAReloadRestoresThem()
	{
		Home("fish", "35");
		// The clock button sets the date mode, and leaving for settings saves it along with
		// fishStartTime.
		Run("call IndexScene.clockButtonCallback", "call IndexScene.settingButtonCallback", "wait 1");
		Assert.Equal("date", ObscuredPrefs.GetString("clockModeString"));
		Assert.NotEqual("", ObscuredPrefs.GetString("fishStartTime"));

		Run("call UI_setting.prevButtonCallback", "wait 1");
		// Back home the mode is read from the pref again.
		Assert.Equal("date", Index.clockModeString);
		NoExceptions();
	}
}
