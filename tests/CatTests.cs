/*
 * Drives the cat screen end to end. Each test seeds the player's cats, hearts, stories and fish,
 * and opens the screen from the home scene. It then clicks objects and calls callbacks by name,
 * and checks the objects and saved prefs that result. Open sets the shared defaults and runs an
 * optional setup after them, so setup can override them before the screen is built. Listed,
 * Bubbles and BubbleText read the cat list, the chat bubbles and their text. The tests cover the
 * two tabs, profiles, story reset, call status, paid calls and the video that makes a called cat
 * arrive at once.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class CatTests : GameTest
{
	// the home scene, then the cat screen with kurota (3 hearts, the main cat), mike (6) and lily (0) befriended
	UI_cat Open(Action setup = null, bool laterLaunch = false)
	{
		// On a later launch the hearts are saved as prefs before the game starts. Otherwise a
		// fresh player is started and given three seconds to reach the home scene. In both cases
		// the in-memory dictionaries below are set afterwards, so both paths end in the same
		// state.
		if (laterLaunch) LaterLaunch(() => ObscuredPrefs.SetString("characterHeartDictionary", "kurota=3,mike=6,lily=0"));
		else
		{
			player.Start();
			Run("wait 3");
		}
		Singleton.haveFishDictionary["fish"] = 500;
		Singleton.characterHeartDictionary["kurota"] = 3;
		Singleton.characterHeartDictionary["mike"] = 6;
		Singleton.characterHeartDictionary["lily"] = 0;
		// Every cat starts at story 0, then kurota is raised to story 1, which the reset test
		// relies on being a shipped story.
		foreach (var cat in new[] { "kurota", "mike", "lily" }) Singleton.characterStoryDictionary[cat] = 0;
		Singleton.characterStoryDictionary["kurota"] = 1;
		ObscuredPrefs.SetString("mainCharacterKey", "kurota");
		// An empty park key means no cat sits in the park unless a setup writes one.
		ObscuredPrefs.SetString("parkCharacterKey", "");
		// Setup runs after the defaults and before the cat button, so whatever it changes is
		// already in place when the screen is first drawn.
		setup?.Invoke();
		Run("call IndexScene.catButtonCallback", "wait 2");
		return Find<UI_cat>();
	}

	/// <summary>
	/// Child names in display order, which is the order the screen lists the cats in.
	/// </summary>
	static string[] Listed(UI_cat s) => s.contentsGameObject.transform.Cast<Transform>().Select(t => t.name).ToArray();
	/// <summary>
	/// The first child of the message container is skipped, so index 0 is the first chat bubble.
	/// </summary>
	static Transform[] Bubbles(UI_cat s) => s.contentsMessageGameObject.transform.Cast<Transform>().Skip(1).ToArray();
	/// <summary>
	/// Returns null when the speech image is hidden, which lets callers skip bubbles that show no
	/// text.
	/// </summary>
	static string BubbleText(Transform b) => b.Find("fukidashiImage").gameObject.activeSelf ? b.Find("fukidashiImage/messageText").GetComponent<Text>().text : null;

	[Fact]
	public void TheFriendTabListsTheBefriendedCatsAndTheHistoryTabTheCalledOnes()
	{
		var screen = Open(() => { Singleton.haveNewCatList.Add("mike"); Singleton.catHistoryList.AddRange(new[] { "mike", "lily" }); });

		Assert.Equal(new[] { "kurota", "mike", "lily" }, Listed(screen));
		Assert.Equal("500", Mesh(screen.moneySetPanel, "numberTextMesh"));
		// 3 of the 6 cats of info/cat_list
		Assert.Equal("Friends (3)", Text(screen.headerSetGameObject, "Text"));
		// 3 befriended out of 6 gives 3 / 6 = 50%.
		Assert.Equal("50%", Text(screen.headerSetGameObject, "subText"));
		// The labels follow the hearts set in Open: kurota with 3 is a friend, mike with 6 a good
		// friend, and lily with 0 a stranger.
		Assert.Equal(new[] { "Friend", "Good friend", "Stranger" }, Listed(screen).Select(k => Text(screen.contentsGameObject, k + "/friendImage/Text")));
		Assert.Equal("6", Text(screen.contentsGameObject, "mike/numText"));
		Assert.True(Active(screen.contentsGameObject, "mike/newImage"));
		Assert.True(Active(screen.footerSetGameObject, "tabButtonPanel/friend/Image/newImage"));

		Run("call UI_cat.tabButtonCallback history");
		Assert.Equal(new[] { "mike", "lily" }, Listed(screen));
		Assert.Equal("History", Text(screen.headerSetGameObject, "Text"));
		// Unlike the friend tab, the history tab has no count line.
		Assert.Equal("", Text(screen.headerSetGameObject, "subText"));

		// back from a profile, the friend list keeps its header with the count
		Run("call UI_cat.tabButtonCallback friend", "click UI_cat/contentsGameObject/lily", "call UI_cat.prevButtonCallback");
		Assert.False(screen.infoPanelGameObject.activeSelf);
		Assert.Equal("Friends (3)", Text(screen.headerSetGameObject, "Text"));
		NoExceptions();
	}

	[Fact]
	public void AProfileShowsTheCatClearsItsNewMarkSharesAndResetsItsStory()
	{
		var screen = Open(() =>
		{
			Singleton.haveNewCatList.Add("mike");
			Singleton.characterClearDictionary["mike"] = 1;
			Singleton.characterStoryDictionary["mike"] = 3;
			Singleton.haveMissionList.Add("mike");
			Singleton.haveLoopMissionDictionary["mike"] = "sardine,2";
		});

		Run("click UI_cat/contentsGameObject/mike");
		var info = screen.infoPanelGameObject;
		Assert.True(info.activeSelf);
		Assert.Equal("Mike", Text(info, "window/text/nameText"));
		Assert.Equal("6", Text(info, "window/text/heartText"));
		Assert.Equal(Term("cat_mike/info"), Text(info, "window/text/infoText"));
		Assert.Equal(new[] { "mike" }, info.transform.Find("window/character").Cast<Transform>().Select(t => t.name));
		Assert.True(Active(info, "window/messageButton") && Active(info, "window/forcedButton"));
		Assert.False(Active(info, "window/timeText"));
		// Opening the profile clears the new mark in three places: the in-memory list, its saved
		// pref and the tab's badge.
		Assert.Empty(Singleton.haveNewCatList);
		Assert.Equal("", ObscuredPrefs.GetString("haveNewCatList"));
		Assert.False(Active(screen.footerSetGameObject, "tabButtonPanel/friend/Image/newImage"));

		Assert.True(Active(info, "snsButton"));
		// the image is read through WWW, which takes real time
		Run("call UI_cat.snsButtonCallback");
		// Polls for up to 500 rounds, each a 10 ms real sleep plus a tenth of a second of game
		// time, until the share text appears.
		for (int i = 0; i < 500 && SocialConnector.SocialConnector.lastText == null; i++) { System.Threading.Thread.Sleep(10); Run("wait 0.1"); }
		Assert.Equal(Term("ui/cat/sns_info"), SocialConnector.SocialConnector.lastText);
		Assert.NotEmpty(File.ReadAllBytes(SocialConnector.SocialConnector.lastImagePath));

		// no story 3 is shipped for mike: his story has run out and can be reset
		Assert.True(Active(info, "resetStoryButton"));
		Run("call UI_cat.resetStoryButtonCallback");
		Assert.True(screen.resetWindowPanelGameObject.activeSelf);
		// While the confirmation window is open, the cat's model in the profile is hidden. It is
		// shown again once the reset is confirmed.
		Assert.False(info.transform.Find("window/character/mike").gameObject.activeSelf);
		Run("call UI_cat.resetStoryYesButtonCallback");
		Assert.False(screen.resetWindowPanelGameObject.activeSelf);
		Assert.True(info.transform.Find("window/character/mike").gameObject.activeSelf);
		// The reset sets the story back to 0, both in memory and in the saved dictionary. It also
		// drops the cat's pending mission and its loop mission.
		Assert.Equal(0, (int)Singleton.characterStoryDictionary["mike"]);
		Assert.Contains("mike=0", ObscuredPrefs.GetString("characterStoryDictionary"));
		Assert.Empty(Singleton.haveMissionList);
		Assert.Equal("", ObscuredPrefs.GetString("haveMissionList"));
		Assert.False(Singleton.haveLoopMissionDictionary.ContainsKey("mike"));
		Assert.False(Active(info, "resetStoryButton"));
		NoExceptions();
	}

	[Fact]
	public void TheProfileStatusFollowsTheCallTheParkAndTheMainCat()
	{
		var screen = Open(() =>
		{
			ObscuredPrefs.SetString("callCharacter", "lily=600");
			// Stamps the call's start time now, so lily's 600-second wait has just begun.
			Singleton.setTimeFunction("callCharacterTime");
			ObscuredPrefs.SetString("parkCharacterKey", "tony&maruta+0,0:3,7:90=p0@mike&takibi+0,0:7,4:90=p0");
		});
		var info = screen.infoPanelGameObject;
		string Status(string cat)
		{
			Run("click UI_cat/contentsGameObject/" + cat);
			// Returns the status line only when it replaces the message button; null means the cat
			// could be messaged.
			var shown = Active(info, "window/timeText") && !Active(info, "window/messageButton") ? Text(info, "window/timeText") : null;
			Run("call UI_cat.closeInfoButtonCallback");
			return shown;
		}

		// lily=600 is 600 seconds, which is 10 minutes still to go.
		Assert.Equal("Arrives in 10 min.", Status("lily"));
		Assert.Equal(Term("ui/message/park_character"), Status("mike"));
		Assert.Equal(Term("ui/message/fish_character"), Status("kurota"));
		ObscuredPrefs.SetString("parkCharacterKey", "");
		Assert.Equal(Term("ui/message/other_character"), Status("mike"));
		// An 11-minute-old call is past lily's 10-minute wait, so she counts as having come.
		ObscuredPrefs.SetString("callCharacterTime", DateTime.Now.AddMinutes(-11).ToString(CultureInfo.InvariantCulture));
		Assert.Equal(Term("ui/message/came_character"), Status("lily"));

		// kurota is at story 1, which is shipped: nothing to reset
		Run("click UI_cat/contentsGameObject/kurota");
		Assert.False(Active(info, "resetStoryButton"));
		NoExceptions();
	}

	[Fact]
	public void ACallForFiftyAlwaysBringsTheCatAndTheChatPlays()
	{
		var screen = Open();

		Run("click UI_cat/contentsGameObject/lily", "call UI_cat.messageButtonCallback true");
		// A call with the true argument costs 50 fish: 500 - 50 = 450, saved at once.
		Assert.Equal(450L, (long)Singleton.haveFishDictionary["fish"]);
		Assert.Contains("fish=450", ObscuredPrefs.GetString("haveFishDictionary"));
		Assert.True(screen.messageScrollViewGameObject.activeSelf);
		Assert.False(screen.infoPanelGameObject.activeSelf);
		Assert.Equal("Lily", Text(screen.messageScrollViewGameObject, "headerSet/Text"));
		var call = ObscuredPrefs.GetString("callCharacter").Split('=');
		Assert.Equal("lily", call[0]);
		// The saved wait is in seconds; dividing by 60 gives the minutes that lily's reply must
		// quote.
		var minutes = int.Parse(call[1]) / 60;
		Assert.Contains(minutes, new[] { 5, 10, 15, 20, 25, 30 });
		// The call time reads back as 0 or 1, so it was stamped during this call.
		Assert.InRange(Singleton.getTimeFunction("callCharacterTime"), 0UL, 1UL);
		Assert.NotEqual("", ObscuredPrefs.GetString("callCharacterTime"));

		Run("wait 9");
		var bubbles = Bubbles(screen);
		// Player line, cat's yes, cat's time, player's thanks, cat's line and the video bubble, in
		// that order.
		Assert.Equal(6, bubbles.Length);
		Assert.Equal(new[] { "messageFukidashiPlayer(Clone)", "messageFukidashiCharacter(Clone)", "messageFukidashiCharacter(Clone)", "messageFukidashiPlayer(Clone)", "messageFukidashiCharacter(Clone)", "messageFukidashiCharacter(Clone)" }, bubbles.Select(b => b.name));
		// The third bubble is the time line in either of its two variants, with the drawn minutes
		// filled in.
		Assert.Contains(BubbleText(bubbles[2]), new[] { string.Format(Term("cat_lily/message/time/0"), minutes), string.Format(Term("cat_lily/message/time/1"), minutes) });
		Assert.True(bubbles[5].Find("movieButton").gameObject.activeSelf);

		// the call counts for use_sns and goes to the top of the saved history
		Assert.Equal(1, ObscuredPrefs.GetInt("useSnsInt"));
		Assert.Equal("lily", ObscuredPrefs.GetString("catHistoryList"));
		NoExceptions();
	}

	[Fact]
	public void AShyCatSaysNoForTenAndTooFewCoinsCallNobody()
	{
		var screen = Open(() => Singleton.catHistoryList.Add("mike"));

		// 0 hearts: 0% chance
		Run("click UI_cat/contentsGameObject/lily", "call UI_cat.messageButtonCallback false", "wait 5");
		// The cheaper call costs 10: 500 - 10 = 490. Lily with 0 hearts refuses, so only three
		// bubbles appear and no call is saved.
		Assert.Equal(490L, (long)Singleton.haveFishDictionary["fish"]);
		Assert.Equal(3, Bubbles(screen).Length);
		Assert.Equal("", ObscuredPrefs.GetString("callCharacter"));
		Assert.Equal(1, ObscuredPrefs.GetInt("useSnsInt"));
		// lily goes in front of mike, who was already in the history.
		Assert.Equal("lily,mike", ObscuredPrefs.GetString("catHistoryList"));

		Run("call UI_cat.prevMessageButtonCallback");
		// 49 fish cannot pay 50, and below 9 cannot pay 10. Both calls are refused without
		// charging, and the profile stays open instead of the chat.
		Singleton.haveFishDictionary["fish"] = 49;
		Run("click UI_cat/contentsGameObject/mike", "call UI_cat.messageButtonCallback true");
		Singleton.haveFishDictionary["fish"] = 9;
		Run("call UI_cat.messageButtonCallback false");
		Assert.True(screen.infoPanelGameObject.activeSelf);
		Assert.False(screen.messageScrollViewGameObject.activeSelf);
		Assert.Equal(9L, (long)Singleton.haveFishDictionary["fish"]);
		Assert.Equal("", ObscuredPrefs.GetString("callCharacter"));
		Assert.Equal(1, ObscuredPrefs.GetInt("useSnsInt"));
		Assert.Equal("lily,mike", ObscuredPrefs.GetString("catHistoryList"));
		NoExceptions();
	}

	[Fact]
	public void TheChatLinesAreDrawnFromAllTheirVariants()
	{
		var screen = Open();
		// A fixed seed makes the eight draws repeat from run to run, so the count of variants seen
		// is stable.
		UnityEngine.Random.InitState(8);
		var seen = Enumerable.Range(0, 5).Select(_ => new System.Collections.Generic.HashSet<string>()).ToArray();
		Run("click UI_cat/contentsGameObject/mike");
		for (int i = 0; i < 8; i++)
		{
			Run("call UI_cat.messageButtonCallback true", "wait 9");
			var bubbles = Bubbles(screen);
			for (int j = 0; j < 5; j++)
				if (BubbleText(bubbles[j]) is string text) seen[j].Add(System.Text.RegularExpressions.Regex.Replace(text, @"\d+", "#"));
		}

		// the player's line, mike's yes, his time, the player's thanks and his video line: each has two variants
		Assert.All(seen, s => Assert.Equal(2, s.Count));
		Assert.DoesNotContain("", seen.SelectMany(s => s));
		NoExceptions();
	}

	[Fact]
	public void AWatchedVideoMakesTheCalledCatArriveNow()
	{
		// a later launch of a player with cats befriended: no present is pending on the home scene
		var screen = Open(laterLaunch: true);
		Run("click UI_cat/contentsGameObject/lily", "call UI_cat.messageButtonCallback true", "wait 9");
		var movie = Bubbles(screen)[5].Find("movieButton").GetComponent<Button>();
		var label = movie.transform.Find("messageText").GetComponent<Text>();

		Run("call UI_cat.movieButtonCallback");
		// Watching the video sets lily's remaining wait to 0 seconds, and the video button is
		// disabled with the "came" label.
		Assert.Equal("lily=0", ObscuredPrefs.GetString("callCharacter"));
		Assert.False(movie.interactable);
		Assert.Equal(Term("ui/message/came_character"), label.text);
		// The ad manager lets go of the cat screen once the video's reward is given.
		Assert.Null(SingletonMonoBehaviour<AdmobManager>.Instance.uiCat);

		// the ad took the app to the background: the cat screen starts the app again, on to the home scene
		Run("wait 3");
		Assert.Equal("IndexScene", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
		NoExceptions();
	}
}
