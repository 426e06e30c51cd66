/*
 * Plays cat stories in StoryScene and checks each page's text, camera, scenery, animation and
 * sound, plus the prefs the story changes. Home seeds a named player with a fish inventory and an
 * optional pref on a later launch. OpenStory then taps the main cat in the home scene and opens
 * its story. Custom user and master stories are written to files built from Page and StoryJson.
 * The facts cover the first story with its mission and present, a mission with too few fish or
 * given up, the last story, the loop story, list stories with a title card, and a story whose
 * version is too new.
 */
using System;
using System.IO;
using System.Linq;
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class StoryTests : GameTest
{
	StoryScene Story => Find<StoryScene>();
	/// <summary>
	/// Gives the clip name of the last playing AudioManager source: looping sources when bgm is
	/// true, non-looping ones otherwise. Returns null when none is playing.
	/// </summary>
	static string Played(bool bgm) => Find<AudioManager>().GetComponents<AudioSource>().Where(a => a.loop == bgm && a.isPlaying).Select(a => a.clip.name).LastOrDefault();

	// a named player back on a later day, with these fish and prefs, in the home scene
	void Home(string fish, string prefs = null, string value = null) => LaterLaunch(() =>
	{
		ObscuredPrefs.SetString("playerNameString", "Sailor");
		ObscuredPrefs.SetString("haveFishDictionary", fish);
		if (prefs != null) ObscuredPrefs.SetString(prefs, value);
	});

	// the home scene's cat menu on the main cat, then its story
	void OpenStory()
	{
		// Taps the hips bone of the first character under characterPanel; after 1.5 s the menu's
		// story button can be called.
		Tap(Find<IndexScene>().characterPanel.transform.GetChild(0).Find("metarig/hips").gameObject);
		Run("wait 1.5", "call IndexScene.storyButtonCallback", "wait 2");
		Assert.True(InScene("StoryScene"));
	}

	[Fact]
	public void TheFirstStoryPlaysItsPagesTakesTheMissionFishAndGivesItsPresent()
	{
		// This fact expects the pages in Japanese, so the variable is set here and cleared in
		// finally to keep other facts in the default language.
		Environment.SetEnvironmentVariable("GAME_SYSTEM_LANGUAGE", "Japanese");
		try
		{
			Home("fish=0,sardine=1");
			OpenStory();
			var s = Story;
			// With no story progress stored, kurota's first file, kurota_0, is chosen.
			Assert.Equal("kurota_0", Singleton.storyFileNameString);
			Assert.Equal("Hello, Sailor! I'm Kurota.", Text(s.characterFukidashiAGameObject, "Text"));
			Assert.Equal("main", Played(true));
			Assert.True(Active(s.groundPanelGameObject, "season/spring"));

			Run("call StoryScene.nextPageButtonCallback", "wait 1");
			Assert.Equal("It's a good day for fishing.", Text(s.playerTextPanelGameObject, "Text"));
			// Page 2 sets the camera, place, weather and pose together, and the rod on the right
			// hand must show along with the throw animation.
			Assert.Equal(-5.5f, s.mainCameraGameObject.transform.localPosition.z, 3);
			Assert.Equal(s.groundPanelGameObject.transform.Find("place/boat_0").position, s.cameraPanelGameObject.transform.position);
			Assert.True(Active(s.groundPanelGameObject, "weather/rainy") && !Active(s.groundPanelGameObject, "weather/sunny"));
			Assert.True(s.characterAGameObject.GetComponent<Animator>().GetBool("sit_throw_rod"));
			Assert.True(s.characterAGameObject.transform.Find("metarig/hips/spine/chest/shoulder_R/upper_arm_R/forearm_R/hand_R/props/sao").gameObject.activeSelf);

			// a fade draws the page once the screen is covered; then a still, then a colour
			Run("call StoryScene.nextPageButtonCallback", "wait 1");
			Assert.Equal("The sun went down over the harbour.", Text(s.fullTextPanelGameObject, "Text"));
			Assert.True(s.stillImageGameObject.activeSelf);
			Run("call StoryScene.nextPageButtonCallback", "wait 1");
			Assert.True(s.stillColorImageGameObject.activeSelf && !s.stillImageGameObject.activeSelf);
			// The colour page stops the looping music, so no BGM is reported.
			Assert.Null(Played(true));

			Run("call StoryScene.nextPageButtonCallback", "wait 1");
			// The mission page hides the next button, so the story can only go on through give or
			// not-give.
			Assert.True(s.missionPanelGameObject.activeSelf && !s.nextPageButtonGameObject.activeSelf);
			Assert.Equal(Term("fish/name/sardine"), Text(s.missionPanelGameObject, "fishPanel/fish_0/nameText"));
			Assert.Equal("x1", Text(s.missionPanelGameObject, "fishPanel/fish_0/numberText"));
			Assert.False(Active(s.missionPanelGameObject, "fishPanel/fish_1"));
			// Reaching the mission records kurota as having an open mission.
			Assert.Equal("kurota", ObscuredPrefs.GetString("haveMissionList"));

			Run("call StoryScene.giveButtonCallback", "wait 1");
			Assert.Equal("Thank you, Sailor! Take this.", Text(s.characterFukidashiAGameObject, "Text"));
			Run("call StoryScene.nextPageButtonCallback", "wait 1");
			var window = s.infoWindowPanelGameObject;
			Assert.Equal(Term("ui/story/present"), Text(window, "window/Text"));
			Assert.Equal(Term("fish/name/octopus"), Text(window, "window/fishPanel/fish_0/nameText"));
			// Giving takes the one sardine, which leaves sardine=0 rather than removing the key,
			// and adds the present octopus, also marked as new.
			Assert.Equal("fish=0,sardine=0,octopus=1", ObscuredPrefs.GetString("haveFishDictionary"));
			Assert.Equal("octopus", ObscuredPrefs.GetString("haveNewFishList"));
			// Story progress, trust and the new-cat mark each advance to 1 for kurota, and the
			// open mission is cleared.
			Assert.Equal("kurota=1", ObscuredPrefs.GetString("characterStoryDictionary"));
			Assert.Equal("kurota=1", ObscuredPrefs.GetString("characterHeartDictionary"));
			Assert.Equal("kurota", ObscuredPrefs.GetString("haveNewCatList"));
			Assert.Equal("", ObscuredPrefs.GetString("haveMissionList"));

			Run("call StoryScene.infoWindowOkButtonCallback", "wait 2");
			Assert.True(InScene("IndexScene"));
			NoExceptions();
		}
		finally { Environment.SetEnvironmentVariable("GAME_SYSTEM_LANGUAGE", null); }
	}

	[Fact]
	public void TooFewFishShowWhatIsMissingAndTheMissionCanBeGivenUp()
	{
		// Progress kurota=1 selects kurota's second story, whose mission needs more than the one
		// sardine held.
		Home("fish=0,sardine=1", "characterStoryDictionary", "kurota=1");
		OpenStory();
		// in English the story opens on its last page with the mission
		var s = Story;
		Assert.True(s.missionPanelGameObject.activeSelf);
		// The mission asks for 3 sardines, and its second slot names mike with a count of 2.
		Assert.Equal("x3", Text(s.missionPanelGameObject, "fishPanel/fish_0/numberText"));
		Assert.Equal(Term("cat_mike/name"), Text(s.missionPanelGameObject, "fishPanel/fish_1/nameText"));
		Assert.Equal("2", Text(s.missionPanelGameObject, "fishPanel/fish_1/numberText"));

		Run("call StoryScene.giveButtonCallback");
		var window = s.infoWindowPanelGameObject;
		Assert.Equal(Term("ui/story/not_enough"), Text(window, "window/Text"));
		// Shortfalls show as negatives: 1 sardine held against 3 needed gives -2, and none of the
		// 2 mike needed gives -2.
		Assert.Equal("-2", Text(window, "window/fishPanel/fish_0/numberText"));
		Assert.Equal("-2", Text(window, "window/fishPanel/fish_1/numberText"));
		// A failed give plays the non-looping "bad" clip.
		Assert.Equal("bad", Played(false));
		Run("call StoryScene.infoWindowOkButtonCallback", "wait 2");
		Assert.True(InScene("IndexScene"));

		OpenStory();
		// Giving up goes home without touching fish or progress, and the mission stays open.
		Run("call StoryScene.notGiveButtonCallback", "wait 2");
		Assert.True(InScene("IndexScene"));
		Assert.Equal("fish=0,sardine=1", ObscuredPrefs.GetString("haveFishDictionary"));
		Assert.Equal("kurota=1", ObscuredPrefs.GetString("characterStoryDictionary"));
		Assert.Equal("kurota", ObscuredPrefs.GetString("haveMissionList"));
		NoExceptions();
	}

	[Fact]
	public void TheLastStoryShowsTheClearWindowAndThenTheLoopStoryAsksForRareFish()
	{
		// Two of each of the four rare fish are seeded; the loop mission's first entry is drawn
		// from these.
		Home("fish=0,tuna=2,bonito=2,sunfish=2,oarfish=2", "characterStoryDictionary", "kurota=2");
		OpenStory();
		// kurota_2 has no mission: in English its last page waits for a tap
		var s = Story;
		Assert.False(s.missionPanelGameObject.activeSelf);
		Run("call StoryScene.nextPageButtonCallback");
		Assert.Equal("Let's watch the sea together again.", Text(s.characterFukidashiAGameObject, "Text"));
		Run("call StoryScene.nextPageButtonCallback");
		Assert.True(s.clearWindowPanel.activeSelf);
		// Finishing the last story marks kurota as cleared once and sets progress to 3.
		Assert.Equal("kurota=1", ObscuredPrefs.GetString("characterClearDictionary"));
		Assert.Equal("kurota=3", ObscuredPrefs.GetString("characterStoryDictionary"));
		Run("call StoryScene.clearWindowOkButtonCallback", "wait 2");
		Assert.True(InScene("IndexScene"));

		OpenStory();
		// With progress at 3 after the clear, the loop story is chosen.
		Assert.Equal("kurota_loop", Singleton.storyFileNameString);
		var mission = ObscuredPrefs.GetString("haveLoopMissionDictionary");
		// The loop mission is stored as cat=fish,count entries joined by +: three entries of count
		// 2, the first being one of the four seeded fish.
		Assert.Matches(@"^kurota=(tuna|bonito|sunfish|oarfish),2\+\w+,2\+\w+,2$", mission);
		Run("call StoryScene.giveButtonCallback");
		Assert.Equal(Term("fish/name/ribbon_box"), Text(Story.infoWindowPanelGameObject, "window/fishPanel/fish_0/nameText"));
		// the mission's fish are taken once and the trust rises once
		foreach (var fish in mission.Substring(7).Split('+').Select(m => m.Split(',')[0])) Assert.Equal(0L, (long)Singleton.haveFishDictionary[fish]);
		// Trust ends at 2, progress stays at 3 and the loop mission entry is removed.
		Assert.Equal("kurota=2", ObscuredPrefs.GetString("characterHeartDictionary"));
		Assert.Equal("kurota=3", ObscuredPrefs.GetString("characterStoryDictionary"));
		Assert.Equal("", ObscuredPrefs.GetString("haveLoopMissionDictionary"));
		Run("call StoryScene.infoWindowOkButtonCallback", "wait 2");
		Assert.True(InScene("IndexScene"));
		NoExceptions();
	}

	/// <summary>
	/// A single talk page with kurota speaking; move, such as stage+r0, sets the motion for that
	/// page.
	/// </summary>
	static string Page(string text, string move = "") => "{\"character_a_setting\":{\"character\":\"kurota\",\"move\":\"" + move + "\"},\"character_a_text\":\"" + text + "\",\"common_setting\":{\"bgm\":\"main\",\"se\":\"stop\"}}";

	/// <summary>
	/// Wraps the pages in a version-1 story by Mio with no mission; present uses the fish,count
	/// form.
	/// </summary>
	static string StoryJson(string title, string present, params string[] pages) => "{\"version\":1,\"title\":\"" + title + "\",\"name\":\"Mio\",\"talk_a\":[" + string.Join(",", pages) + "],\"mission\":\"\",\"talk_b\":[],\"present\":\"" + present + "\"}";

	[Fact]
	public void UserAndMasterStoriesPlayAfterTheirTitleAndAMasterStoryIsReadOnce()
	{
		// User story 5 has two stage pages in a row; master story 7 has one page and a present of
		// one tuna.
		File.WriteAllText(StoryFile("user", "5"), StoryJson("On stage", "", Page("Sing with me!"), Page("La la la!", "stage+r0"), Page("Once more!", "stage+r0")));
		File.WriteAllText(StoryFile("master", "7"), StoryJson("The lighthouse", "tuna,1", Page("The light is on.")));
		Home("fish=0", "userStoryList", "5,m7");

		Run("call IndexScene.userStoryButtonCallback", "wait 1", "click UI_story/contentsGameObject/5", "wait 2");
		var s = Story;
		Assert.Equal("On stage", Text(s.titlePanelGameObject, "titleText"));
		Assert.Equal("by Mio", Text(s.titlePanelGameObject, "nameText"));
		// After two more seconds the title card is gone and the first page shows.
		Run("wait 2");
		Assert.False(s.titlePanelGameObject.activeSelf);
		Assert.Equal("Sing with me!", Text(s.characterFukidashiAGameObject, "Text"));
		// a page with no season set shows this month's
		Assert.Equal(new[] { ThisSeason }, s.groundPanelGameObject.transform.Find("season").Cast<Transform>().Where(t => t.gameObject.activeSelf).Select(t => t.name));
		// each stage page puts one penlight in the left hand
		Run("call StoryScene.nextPageButtonCallback", "wait 0.5", "call StoryScene.nextPageButtonCallback", "wait 0.5");
		Assert.Equal("Once more!", Text(s.characterFukidashiAGameObject, "Text"));
		// Two stage pages in a row still leave a single penlight, so the second page does not add
		// another.
		Assert.Single(s.characterAGameObject.transform.Find("metarig/hips/spine/chest/shoulder_L/upper_arm_L/forearm_L/hand_L").Cast<Transform>(), t => t.name == "penlight");
		Run("call StoryScene.prevButtonCallback", "wait 2");
		Assert.True(InScene("IndexScene"));
		// Leaving a user story early records no cat story progress.
		Assert.Equal("", ObscuredPrefs.GetString("characterStoryDictionary"));

		// Master story 7 plays in master mode; its present window appears at the end, and its id,
		// without the m, goes into readSnsList.
		Run("call IndexScene.userStoryButtonCallback", "wait 1", "click UI_story/contentsGameObject/m7", "wait 6");
		Assert.Equal("master", Singleton.storyModeString);
		Run("call StoryScene.nextPageButtonCallback");
		Assert.Equal(Term("ui/story/present"), Text(Story.infoWindowPanelGameObject, "window/Text"));
		Assert.Equal("7", ObscuredPrefs.GetString("readSnsList"));
		Run("call StoryScene.infoWindowOkButtonCallback", "wait 2");
		Assert.True(InScene("IndexScene"));
		NoExceptions();
	}

	[Fact]
	public void AStoryNewerThanTheGameShowsTheErrorWindow()
	{
		// Version 2 is beyond what the game reads, so the scene shows the error window and never
		// the title card.
		File.WriteAllText(StoryFile("user", "9"), "{\"version\":2,\"title\":\"From the future\",\"talk_a\":[]}");
		Home("fish=0", "userStoryList", "9");
		Run("call IndexScene.userStoryButtonCallback", "wait 1", "click UI_story/contentsGameObject/9", "wait 2");

		Assert.True(Story.errorWindowGameObject.activeSelf);
		Assert.False(Story.titlePanelGameObject.activeSelf);
		Run("call StoryScene.errorWindowOkButtonCallback", "wait 2");
		Assert.True(InScene("IndexScene"));
		NoExceptions();
	}
}
