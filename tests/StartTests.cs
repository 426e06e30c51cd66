/*
 * Exercises the game's start-up flow with xUnit facts that drive it through GameTest helpers. Each
 * fact starts a new player, may seed ObscuredPrefs or Singleton fields before a Relaunch, and runs
 * scripted waits and callback calls. It then checks the active scene, the stored prefs and the
 * in-memory fish counts. The facts cover the first-launch defaults, the daily bonus calendar on
 * later launches, a same-day relaunch under a changed culture, a story link that climbs out of its
 * folder, and cats arriving after a level gain.
 */
using System;
using System.Globalization;
using System.Linq;
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class StartTests : GameTest
{
	// a new player's first launch
	void NewPlayer()
	{
		player.Start();
		Run("wait 2");
	}

	[Fact]
	public void FirstLaunchWritesTheDefaultsAndGoesStraightToTheHomeScene()
	{
		NewPlayer();

		Assert.True(InScene("IndexScene"));
		Assert.Equal(1, ObscuredPrefs.GetInt("firstRun"));
		Assert.Equal("auto", ObscuredPrefs.GetString("language"));
		Assert.Equal("timer", ObscuredPrefs.GetString("clockModeString"));
		Assert.Equal(1, ObscuredPrefs.GetInt("bonusDateInt"));
		Assert.Equal("kurota", ObscuredPrefs.GetString("mainCharacterKey"));
		// The first launch stores two cats: the main cat kurota first, then a different second
		// one.
		var cats = ObscuredPrefs.GetString("comeCatList").Split(',');
		Assert.Equal(2, cats.Length);
		Assert.Equal("kurota", cats[0]);
		Assert.NotEqual("kurota", cats[1]);
		Assert.Matches(@"^\d{6}-\d{4}-\d{4}$", ObscuredPrefs.GetString("userId"));
		Assert.Equal(2700, ObscuredPrefs.GetInt("timerWork"));
		Assert.Equal(900, ObscuredPrefs.GetInt("timerBreak"));
		// No bonus time is stored after the first launch, and from this state the next fact's
		// relaunch grants the first daily bonus.
		Assert.Equal("", ObscuredPrefs.GetString("dailyBonusTimeString"));
		Assert.NotNull(Singleton.haveFishDictionary);
		NoExceptions();
	}

	[Fact]
	public void TheNextLaunchGivesTheFirstDailyBonusAndTheButtonLeadsHome()
	{
		NewPlayer();
		// Relaunching after the first launch grants day 1 of the calendar, so bonusDateInt moves
		// from 1 to 2 and the login total becomes 1.
		Relaunch();
		Run("wait 2");

		Assert.True(InScene("LoadingScene"));
		var scene = Find<LoadingScene>();
		Assert.True(scene.bonusPanelGameObject.activeSelf);
		// The calendar panel holds 28 day cells, which matches the day-28 restart checked in the
		// next fact.
		Assert.Equal(28, scene.bonusPanelGameObject.transform.Find("datePanel").childCount);
		Assert.Equal(50L, (long)Singleton.haveFishDictionary["fish"]);
		Assert.Equal(2, ObscuredPrefs.GetInt("bonusDateInt"));
		Assert.Equal(1, ObscuredPrefs.GetInt("totalLoginInt"));
		// two rare 4 and two rare 5 fish that are neither presents, himono nor out of sale
		var special = ObscuredPrefs.GetString("bonusFishListString").Split(',');
		// Each key is looked up as a localized fish parameter JSON and its rare field is read, so
		// the list must hold rare 4, 4, 5, 5 in that order.
		Assert.Equal(new[] { 4, 4, 5, 5 }, special.Select(k => JsonUtility.FromJson<Singleton.FishClass>(I2.Loc.ScriptLocalization.Get("fish/param/" + k)).rare));

		// The bonus button does not leave at once: after 0.5 s the game is still in LoadingScene,
		// and one more second reaches IndexScene.
		Run("call LoadingScene.getBonusButtonCallback", "wait 0.5");
		Assert.True(InScene("LoadingScene"));
		Run("wait 1");
		Assert.True(InScene("IndexScene"));
		NoExceptions();
	}

	[Fact]
	public void ASpecialDayGivesItsFishAndDay28StartsANewCalendar()
	{
		NewPlayer();
		// Yesterday's bonus time is written with the invariant culture and the calendar is set to
		// day 28; this launch's reward is turban_shell from the seeded list.
		ObscuredPrefs.SetString("dailyBonusTimeString", DateTime.Now.AddDays(-1).ToString(CultureInfo.InvariantCulture));
		ObscuredPrefs.SetInt("bonusDateInt", 28);
		ObscuredPrefs.SetString("bonusFishListString", "sardine,saury,octopus,turban_shell");
		Relaunch();
		Run("wait 2");

		Assert.Equal(1L, (long)Singleton.haveFishDictionary["turban_shell"]);
		Assert.Contains("turban_shell", Singleton.haveNewFishList);
		Assert.Equal("1", Find<LoadingScene>().bonusPanelGameObject.transform.Find("fishImage/TextMesh").GetComponent<TMPro.TextMeshProUGUI>().text);
		// After day 28 the calendar restarts at 1, and a new fish list replaces the seeded one, so
		// sardine is gone.
		Assert.Equal(1, ObscuredPrefs.GetInt("bonusDateInt"));
		Assert.DoesNotContain("sardine", ObscuredPrefs.GetString("bonusFishListString"));
		NoExceptions();
	}

	[Fact]
	public void TheSameDayAgainGivesNoBonusAndKeepsTheOneTaken()
	{
		NewPlayer();
		// the bonus is shown, and the player leaves the app; the device's region goes from month-first to day-first
		Relaunch(() => CultureInfo.CurrentCulture = new CultureInfo("en-US"));
		Run("wait 2", "pause");
		Relaunch(() => CultureInfo.CurrentCulture = new CultureInfo("en-GB"));
		Run("wait 1");

		Assert.True(InScene("IndexScene"));
		// The counters match those after a single bonus (day 2, one login, 50 fish), so the second
		// launch gave nothing.
		Assert.Equal(2, ObscuredPrefs.GetInt("bonusDateInt"));
		Assert.Equal(1, ObscuredPrefs.GetInt("totalLoginInt"));
		Assert.Equal(50L, (long)Singleton.haveFishDictionary["fish"]);
		NoExceptions();
	}

	[Fact]
	public void AStoryLinkThatLeavesTheStoryFolderIsRefused()
	{
		NewPlayer();
		// A user story id of ../../secret must bring up the load-file error, with its term key
		// appended in brackets, and must clear urlSchemeString.
		Relaunch(() => { Singleton.storyModeString = "user"; Singleton.urlSchemeString = "../../secret"; });
		Run("wait 1");

		var window = Find<LoadingScene>().windowPanelGameObject;
		Assert.True(window.activeSelf);
		Assert.Equal(I2.Loc.ScriptLocalization.Get("ui/error/ERROR_LoadFile") + "\n[ERROR_LoadFile]", window.transform.Find("window/Text").GetComponent<Text>().text);
		Assert.Equal("", Singleton.urlSchemeString);

		// Pressing OK on the error window goes on to the home scene.
		Run("call LoadingScene.errorWindowOkButtonCallback", "wait 0.2");
		Assert.True(InScene("IndexScene"));
	}

	[Fact]
	public void ALevelGainedSinceTheLastLaunchBringsThatManyCats()
	{
		NewPlayer();
		// Storing level 2 before the relaunch takes the cat list from its first-launch two entries
		// to four, with no repeats.
		ObscuredPrefs.SetInt("playerLevelInt", 2);
		Relaunch();

		var cats = ObscuredPrefs.GetString("comeCatList").Split(',');
		Assert.Equal(4, cats.Length);
		Assert.Equal(4, cats.Distinct().Count());
	}
}
