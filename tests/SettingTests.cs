/*
 * Drives the settings screen through scripted commands and checks what each control changes: saved
 * prefs, audio sources, localized texts, the home-scene clock, opened URLs, reported leaderboard
 * scores and achievements, the achievement list, and the server-backed compensation and cloud
 * backup windows. Every test reaches the screen through OpenSettings, which runs either a fresh
 * first launch or a later launch, lets the test seed state once the home scene is up, and then
 * presses the settings button. Assertions read components directly through the Setting, Sources
 * and Play properties. Each test ends with NoExceptions.
 */
using System;
using System.IO;
using System.Linq;
using Assets.SimpleAndroidNotifications;
using CodeStage.AntiCheat.ObscuredTypes;
using I2.Loc;
using SVGImporter;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class SettingTests : GameTest
{
	/// <summary>
	/// Evaluated on each access, so the lookup returns whichever settings screen is loaded at that
	/// moment.
	/// </summary>
	UI_setting Setting => Find<UI_setting>();
	/// <summary>
	/// The tests treat index 0 as the music channel (it plays the "main" clip) and the remaining
	/// sources as effect channels.
	/// </summary>
	static AudioSource[] Sources => SingletonMonoBehaviour<AudioManager>.Instance.GetComponents<AudioSource>();
	/// <summary>
	/// The manager whose scores and achievements collections the leaderboard tests read back.
	/// </summary>
	static GooglePlayManager Play => SA.Common.Pattern.Singleton<GooglePlayManager>.Instance;

	// the example's way in: the first launch reaches the home scene, then the settings button; ready is what
	// the player has done by then
	void OpenSettings(Action ready = null, bool returning = false)
	{
		// returning: a later day, past the first-run notices, so the home scene starts its clock at once
		if (returning) LaterLaunch(() => ObscuredPrefs.SetInt("notificationsWindow", 1));
		else
		{
			// A fresh first launch: start the player and give it three seconds to reach the home
			// scene.
			player.Start();
			Run("wait 3");
		}
		// The callback runs after the home scene is up but before the settings button is pressed,
		// so anything it seeds is what the screen reads as it opens.
		ready?.Invoke();
		Run("call IndexScene.settingButtonCallback", "wait 2");
		// Fails the test early if the button did not load the settings screen.
		Assert.NotNull(Setting);
	}

	[Fact]
	public void TheSlidersSaveTheVolumesThatLaterSoundsPlayAt()
	{
		OpenSettings();
		// a first visit finds the sound at full volume, not muted
		Assert.Equal(1f, Setting.bgmSlider.value);
		Assert.Equal(1f, Sources[0].volume);

		// Setting a slider value alone writes the pref, with no press or release needed.
		Setting.bgmSlider.value = 0.4f;
		Setting.seSlider.value = 0.7f;
		Assert.Equal(0.4f, ObscuredPrefs.GetFloat("volume_bgm"));
		Assert.Equal(0.7f, ObscuredPrefs.GetFloat("volume_se"));

		// Pressing on the music slider previews: source 0 plays "main" at the saved 0.4, and a
		// click effect plays on some other source at 0.7, which is why the check skips source 0.
		Run("call UI_setting.sliderBgmDownCallback");
		Assert.Equal("main", Sources[0].clip.name);
		Assert.Equal(0.4f, Sources[0].volume);
		Assert.Contains(Sources.Skip(1), s => s.isPlaying && s.clip.name == "click_1" && s.volume == 0.7f);
		// Releasing the slider stops the music preview.
		Run("call UI_setting.sliderUpCallback");
		Assert.False(Sources[0].isPlaying);

		// the next launch plays at the saved volumes
		Relaunch();
		// The bonus button moves past the loading scene; the music there plays at 0.4, read back
		// from the prefs.
		Run("wait 2", "call LoadingScene.getBonusButtonCallback", "wait 2");
		Assert.True(Sources[0].isPlaying);
		Assert.Equal(0.4f, Sources[0].volume);
		NoExceptions();
	}

	[Fact]
	public void TheLanguageButtonsSwitchTheTextsAndAutoFollowsTheDevice()
	{
		OpenSettings();
		var panel = Setting.languagePanelGameObject.transform;
		// The button of the current choice is disabled; on a first visit that choice is auto.
		Assert.False(panel.Find("auto").GetComponent<Button>().interactable);

		Run("call UI_setting.languageButtonCallback Japanese");
		Assert.Equal("Japanese", LocalizationManager.CurrentLanguage);
		Assert.Equal("Japanese", ObscuredPrefs.GetString("language"));
		Assert.False(panel.Find("Japanese").GetComponent<Button>().interactable);
		Assert.True(panel.Find("auto").GetComponent<Button>().interactable);
		// The screen's texts switch at once, without reopening it.
		Assert.Equal("45分", Text(Setting.workButton.gameObject, "Text"));
		Assert.Equal("通知をオフにする：OFF", Text(Setting.notificationButton.gameObject, "Text"));

		// auto: the device's language (English here), and the choice kept is "auto"
		Run("call UI_setting.languageButtonCallback auto");
		// Auto resolves to the device language, yet the stored choice stays the word "auto" rather
		// than the resolved name.
		Assert.Equal("English", LocalizationManager.CurrentLanguage);
		Assert.Equal("auto", ObscuredPrefs.GetString("language"));
		Assert.Equal("45min", Text(Setting.workButton.gameObject, "Text"));
		NoExceptions();
	}

	[Fact]
	public void TheClockAndDoNotDisturbSwitchesToggleAndTheHomeSceneFollowsThem()
	{
		// A later launch, so the home scene has its clock running when the screen opens.
		OpenSettings(returning: true);
		// The mark's alpha tracks the clock pref: alpha 1 while "clock" is 0, and alpha 0 once a
		// press sets it to 1, which also hides the clock on the home scene.
		var mark = Setting.onOffButton.GetComponent<SVGImage>();
		Assert.Equal(1f, mark.color.a);
		Assert.Equal("Do not disturb: OFF", Text(Setting.notificationButton.gameObject, "Text"));
		// A notification scheduled an hour ahead, so turning do-not-disturb on can be seen to
		// cancel it.
		NotificationManager.SendWithAppIcon(TimeSpan.FromHours(1), "reminder", "", Color.white);

		Run("call UI_setting.clockOnOffButtonCallback", "call UI_setting.notificationButtonCallback");
		Assert.Equal(1, ObscuredPrefs.GetInt("clock"));
		Assert.Equal(0f, mark.color.a);
		Assert.Equal(1, ObscuredPrefs.GetInt("notifications"));
		Assert.Equal("Do not disturb: ON", Text(Setting.notificationButton.gameObject, "Text"));
		Assert.Empty(NotificationManager.pending);

		// back home the clock is hidden
		Run("call UI_setting.prevButtonCallback", "wait 3");
		Assert.False(Find<IndexScene>().clockButtonGameObject.activeSelf);

		// and both switch back
		Run("call IndexScene.settingButtonCallback", "wait 2", "call UI_setting.clockOnOffButtonCallback", "call UI_setting.notificationButtonCallback");
		Assert.Equal(0, ObscuredPrefs.GetInt("clock"));
		Assert.Equal(0, ObscuredPrefs.GetInt("notifications"));
		Assert.Equal("Do not disturb: OFF", Text(Setting.notificationButton.gameObject, "Text"));
		NoExceptions();
	}

	[Fact]
	public void TheTimerSpinnersStepWrapAndSetTheHomeTimer()
	{
		OpenSettings(returning: true);
		var window = Setting.workBreakWindowPanelGameObject;
		// Reads the text of one spinner in the timer window.
		string Spin(string name) => window.transform.Find("window/" + name).GetComponent<TextMeshProUGUI>().text;

		// The "work" argument opens the window for the work timer, loaded with its current 45
		// minutes.
		Run("call UI_setting.workBreakButtonCallback work");
		Assert.True(window.activeSelf);
		Assert.Equal(Term("ui/setting/work"), Text(window, "window/Text"));
		Assert.Equal(("00", "45"), (Spin("hTextMesh"), Spin("mTextMesh")));
		// the "negative" buttons count up and the "plus" buttons down, in hours and minutes
		Run("call UI_setting.workBreakWindowNegativeButtonCallback h", "call UI_setting.workBreakWindowPlusButtonCallback m");
		// One upward hour step takes 00 to 01, and one downward minute step takes 45 to 44.
		Assert.Equal(("01", "44"), (Spin("hTextMesh"), Spin("mTextMesh")));
		Run("call UI_setting.workBreakWindowOkButtonCallback");
		Assert.False(window.activeSelf);
		// The timer is saved in seconds: 1h 44min is 3600 + 2640 = 6240.
		Assert.Equal(3600 + 44 * 60, ObscuredPrefs.GetInt("timerWork"));
		Assert.Equal("1h 44min", Text(Setting.workButton.gameObject, "Text"));

		// the limits wrap: hours 0 back to 23, minutes 59 on to 1
		Run("call UI_setting.workBreakButtonCallback break");
		Assert.Equal(("00", "15"), (Spin("hTextMesh"), Spin("mTextMesh")));
		// A downward hour step from 00 wraps to 23.
		Run("call UI_setting.workBreakWindowPlusButtonCallback h");
		// Forty-five upward minute steps from 15: the first 44 reach 59, and the 45th wraps to 01,
		// not 00.
		for (int i = 0; i < 45; i++) Run("call UI_setting.workBreakWindowNegativeButtonCallback m");
		Assert.Equal(("23", "01"), (Spin("hTextMesh"), Spin("mTextMesh")));
		Run("call UI_setting.workBreakWindowOkButtonCallback");
		// 23h 1min is 82800 + 60 = 82860 seconds.
		Assert.Equal(23 * 3600 + 60, ObscuredPrefs.GetInt("timerBreak"));
		// Editing the break timer leaves the work label as it was.
		Assert.Equal("1h 44min", Text(Setting.workButton.gameObject, "Text"));
		Assert.Equal("23h 1min", Text(Setting.breakButton.gameObject, "Text"));

		Run("call UI_setting.prevButtonCallback", "wait 3");
		// The home clock starts from the work timer, 01:44, not from the break timer.
		Assert.Equal("01:44", Find<IndexScene>().clockButtonGameObject.transform.Find("timeTextMesh").GetComponent<TextMeshProUGUI>().text);
		NoExceptions();
	}

	[Fact]
	public void TheNameWindowRefusesABlankNameAndSavesANewOne()
	{
		// Both the pref and the in-memory name are seeded so the window opens showing the old
		// name.
		OpenSettings(() => { ObscuredPrefs.SetString("playerNameString", "Old Salt"); Singleton.playerNameString = "Old Salt"; });
		const string field = "UI_setting/nameWindowPanelGameObject/window/InputField";
		var ok = Setting.nameWindowPanelGameObject.transform.Find("window/buttonPanel/okButton").GetComponent<Button>();

		Run("call UI_setting.nameButtonCallback");
		Assert.True(Setting.nameWindowPanelGameObject.activeSelf);
		Assert.Equal("Old Salt", Setting.nameWindowPanelGameObject.transform.Find("window/InputField").GetComponent<InputField>().text);
		// The empty string, an ASCII space and a full-width space must all leave the ok button
		// disabled.
		foreach (var blank in new[] { "", " ", "　" })
		{
			Run("type " + field + " \"" + blank + "\"");
			Assert.False(ok.interactable);
		}

		// A random name fills the field and enables ok again.
		Run("call UI_setting.nameRandomButtonCallback");
		Assert.True(ok.interactable);
		Run("type " + field + " Captain Mew", "call UI_setting.nameOkButtonCallback");
		Assert.False(Setting.nameWindowPanelGameObject.activeSelf);
		// Ok saves the typed name both to the pref and to the in-memory singleton, and closes the
		// window.
		Assert.Equal("Captain Mew", ObscuredPrefs.GetString("playerNameString"));
		Assert.Equal("Captain Mew", Singleton.playerNameString);
		NoExceptions();
	}

	[Fact]
	public void TheLinksOpenTheirPagesTheReviewOpensTheStoreAndTheCreditsOpenAndClose()
	{
		OpenSettings();
		var id = ObscuredPrefs.GetString("userId");
		// Both buttons open the same help page, with the app version, OS, device model and user id
		// URL-escaped into the query.
		foreach (var button in new[] { "bugButtonCallback", "howtoButtonCallback" })
		{
			Run("call UI_setting." + button);
			Assert.StartsWith("http://faq.catstudio.example/app/soc/?", Application.lastOpenedURL);
			Assert.Contains("Version:%20" + WWW.EscapeURL(Application.version) + "%3Cbr%3EOS:%20" + WWW.EscapeURL(SystemInfo.operatingSystem)
				+ "%3Cbr%3EDevice:%20" + WWW.EscapeURL(SystemInfo.deviceModel) + "%3Cbr%3EID:%20" + id, Application.lastOpenedURL);
		}
		Run("call UI_setting.twitterButtonCallback");
		Assert.Equal("https://twitter.com/catstudio_info", Application.lastOpenedURL);
		Run("call UI_setting.otherButtonCallback");
		Assert.Equal("http://www.catstudio.example/", Application.lastOpenedURL);
		// The review button opens the store page through a market: link.
		Run("call UI_setting.reviewButtonCallback");
		Assert.Equal("market://details?id=jp.bridaro.StoryOfCats", Application.lastOpenedURL);

		// Opening the credits hides both settings panels, and closing them shows both again.
		Run("call UI_setting.creditButtonCallback");
		Assert.True(Setting.creditPanelGameObject.activeSelf);
		Assert.False(Setting.settingPanelGameObject.activeSelf || Setting.settingOtherPanelGameObject.activeSelf);
		Run("call UI_setting.creditCloseButtonCallback");
		Assert.False(Setting.creditPanelGameObject.activeSelf);
		Assert.True(Setting.settingPanelGameObject.activeSelf && Setting.settingOtherPanelGameObject.activeSelf);
		NoExceptions();
	}

	[Fact]
	public void TheLeaderboardsGetEachCatsHeartsTheTotalFishAndTheTotalHearts()
	{
		// Hearts for two cats and a fish total are seeded before the screen opens, because the
		// screen reports scores as it opens.
		OpenSettings(() =>
		{
			Singleton.characterHeartDictionary["kurota"] = 3;
			Singleton.characterHeartDictionary["kaiojisan"] = 5;
			Singleton.totalFishLong = 42;
		});
		// signed in on the manager's Awake, and the scores reported as the screen opened
		Assert.True(SA.Common.Pattern.Singleton<GooglePlayConnection>.Instance.connected);
		Assert.Equal(3L, Play.scores["LEADERBOARD_ID_HEART_KUROTA"]);
		Assert.Equal(5L, Play.scores["LEADERBOARD_ID_HEART_KAIOJISAN"]);
		Assert.Equal(42L, Play.scores["LEADERBOARD_ID_TOTAL_FISH"]);
		// The total-hearts score is the sum over the dictionary: 3 + 5 = 8.
		Assert.Equal(8L, Play.scores["LEADERBOARD_ID_TOTAL_HEART"]);

		Singleton.characterHeartDictionary["kurota"] = 4;
		// Reloading reports again from current values: kurota becomes 4 and the total becomes 4 +
		// 5 = 9.
		Run("call UI_setting.rankingReloadButtonCallback");
		Assert.Equal(4L, Play.scores["LEADERBOARD_ID_HEART_KUROTA"]);
		Assert.Equal(9L, Play.scores["LEADERBOARD_ID_TOTAL_HEART"]);

		Run("call UI_setting.rankingButtonCallback");
		// The last log line shows that the leaderboards UI was opened.
		Assert.StartsWith("[google play] leaderboards: ", EngineHost.Log.Last());

		// achievements unlock at a hundred percent; below that the result is false
		var results = new System.Collections.Generic.List<bool>();
		// The callback receives each report's result in order, so the list records false and then
		// true.
		SingletonMonoBehaviour<RankingManager>.Instance.ReportProgressCallBack += results.Add;
		var key = Config.ACHIEVEMENT_KEY_DICT[Config.AchievementType.Achievement1];
		// At 99.5 nothing unlocks and the callback gets false.
		Run("call RankingManager.ReportProgress Achievement1 99.5");
		Assert.Empty(Play.achievements);
		Run("call RankingManager.ReportProgress Achievement1 100", "call RankingManager.ShowAchievementsUI");
		Assert.Equal(new[] { key }, Play.achievements);
		Assert.Equal(new[] { false, true }, results);
		Assert.Equal("[google play] achievements: " + key, EngineHost.Log.Last());
		NoExceptions();
	}

	[Fact]
	public void BeforeSignInTheLeaderboardButtonSignsInFirst()
	{
		// Declined is set before the screen opens, so the scores reported on opening are dropped.
		OpenSettings(() => GooglePlayConnection.declined = true);
		// the player declined: the scores of the opening are dropped
		Assert.Empty(Play.scores);

		GooglePlayConnection.declined = false;
		// When not connected, the first press only signs in and does not show the leaderboards.
		Run("call UI_setting.rankingButtonCallback");
		Assert.Contains("[google play] signed in", EngineHost.Log);
		Assert.DoesNotContain(EngineHost.Log, l => l.StartsWith("[google play] leaderboards"));
		// The second press, now connected, shows them.
		Run("call UI_setting.rankingButtonCallback");
		Assert.StartsWith("[google play] leaderboards", EngineHost.Log.Last());
		NoExceptions();
	}

	[Fact]
	public void TheAchievementListShowsEveryRowWithItsCountIconAndShareButton()
	{
		// Seeds 150 total fish, 1200 fish caught by mike with his tiers 0 to 2 already marked, and
		// kurota as met.
		OpenSettings(() =>
		{
			Singleton.totalFishLong = 150;
			Singleton.getFishCharacterDictionary["mike"] = 1200;
			foreach (var tier in new[] { 0, 1, 2 }) ObscuredPrefs.SetInt("fish_character=mike=" + tier, 1);
			ObscuredPrefs.SetInt("meet_character=kurota", 1);
		});
		// The short wait lets the list fill before its rows are counted.
		Run("call UI_setting.achievementButtonCallback", "wait 0.1");
		Assert.True(Setting.achievePanelGameObject.activeSelf && Setting.achieveHeaderGameObject.activeSelf && Setting.achieveFooterGameObject.activeSelf);
		var rows = Setting.achieveContentsGameObject.transform.Cast<Transform>().ToList();
		var cats = Term("info/cat_list").Split(',');
		// every tier of the per-user counters, and for each cat five fish tiers, a friend and a clear
		Assert.Equal(Singleton.ACHIEVE_CONDITION_DICT.Keys.Count(k => k.Contains("=") && !k.StartsWith("fish_character")) + 7 * cats.Length, rows.Count);

		// Per-cat rows share one name across cats and appear in the order of the cat list, so nth
		// is the cat's index in that list.
		Transform Row(string key, int nth = 0) => rows.Where(r => r.name == "ui/achievement/name/" + key).ElementAt(nth);
		string Icon(Transform row) => row.Find("maskImage/Image").GetComponent<SVGImage>().vectorGraphics.name;
		// An active friend image marks a cleared row.
		bool Cleared(Transform row) => row.Find("friendImage").gameObject.activeSelf;

		// a per-user counter: won as the list counts it, with its icon and share button
		var fish = Row("get_fish=0");
		Assert.True(Cleared(fish));
		Assert.Equal("ui_achieve_icon_0", Icon(fish));
		Assert.Equal(Term("ui/achievement/name/get_fish=0"), Text(fish.gameObject, "nameText"));
		Assert.Equal(1, ObscuredPrefs.GetInt("get_fish=0"));
		var more = Row("get_fish=1");
		Assert.False(Cleared(more));
		// An uncleared row hides its name as "???" and shows progress toward its target, here 150
		// of 1000.
		Assert.Equal("???", Text(more.gameObject, "nameText"));
		Assert.Equal("150/1000", Text(more.gameObject, "moreText"));
		Assert.Equal(string.Format(Term("ui/achievement/list/get_fish"), 1000), Text(more.gameObject, "nameSubText"));

		// a per-cat counter shows its own tier's icon; a one-off its own
		int mike = Array.IndexOf(cats, "mike");
		// Tier 3 was not seeded, but 1200 fish clears it, so the list marks it, saves
		// fish_character=mike=3 and gives it the same icon as tier 2.
		Assert.Equal("ui_achieve_icon_1", Icon(Row("fish_character=2", mike)));
		Assert.Equal("ui_achieve_icon_1", Icon(Row("fish_character=3", mike)));
		Assert.Equal(1, ObscuredPrefs.GetInt("fish_character=mike=3"));
		Assert.Equal("ui_achieve_icon_0", Icon(Row("fish_character=0", mike)));
		// Mike's top tier is not cleared and shows 1200 of 3000.
		Assert.Equal("1200/3000", Text(Row("fish_character=4", mike).gameObject, "moreText"));
		var friend = Row("meet_character", Array.IndexOf(cats, "kurota"));
		Assert.True(Cleared(friend));
		Assert.Equal("ui_achieve_icon_0", Icon(friend));

		Assert.Equal("4%", Text(Setting.achieveHeaderGameObject, "subText"));
		// Pressing the friend image on a cleared row shares a text built from the row name, the
		// hashtag and the share URL.
		friend.Find("friendImage").GetComponent<Button>().onClick.Invoke();
		Assert.Equal(string.Format(Term("ui/achievement/sns"), Text(friend.gameObject, "nameText"), Term("ui/common/hashtag"), Term("info/share_url")), SocialConnector.SocialConnector.lastText);

		Run("call UI_setting.tabAchievementButtonCallback clear", "wait 0.1");
		// The clear tab shows six rows: get_fish=0, mike's tiers 0 to 3 and kurota's friend row;
		// the selected tab's button is disabled and the header percentage is blank.
		Assert.Equal(6, Setting.achieveContentsGameObject.transform.childCount);
		Assert.Equal("", Text(Setting.achieveHeaderGameObject, "subText"));
		Assert.False(Setting.achieveFooterGameObject.transform.Find("tabButtonPanel/clear").GetComponent<Button>().interactable);
		Run("call UI_setting.tabAchievementButtonCallback notClear", "wait 0.1");
		// The other tab shows every remaining row, and the empty text stays hidden because rows
		// exist.
		Assert.Equal(rows.Count - 6, Setting.achieveContentsGameObject.transform.childCount);
		Assert.False(Setting.achievePanelGameObject.transform.Find("emptyText").gameObject.activeSelf);

		Run("call UI_setting.achievementCloseButtonCallback");
		Assert.False(Setting.achievePanelGameObject.activeSelf);
		NoExceptions();
	}

	[Fact]
	public void CompensationShowsTheAmountOrTheMessageTheServerNames()
	{
		OpenSettings();
		var id = ObscuredPrefs.GetString("userId");
		// With no server record the window shows the "none" message; the wait covers the request,
		// and the loading panel is hidden afterwards.
		Run("call UI_setting.compensationButtonCallback", "wait 1");
		Assert.True(Setting.windowPanelGameObject.activeSelf);
		Assert.False(Setting.loadingPanelGameObject.activeSelf);
		Assert.Equal(Term("ui/setting/compensation/none"), Text(Setting.windowPanelGameObject, "window/Text"));
		Run("call UI_setting.getPointWindowOkButtonCallback");
		Assert.False(Setting.windowPanelGameObject.activeSelf);

		// A compensation record for this user id, with a limit given as the string "null".
		File.WriteAllText(ServerFile("compensation", id), "{\"amount\":\"300\",\"limit\":\"null\"}");
		Run("call UI_setting.compensationButtonCallback", "wait 1");
		// The message is formatted with the amount 300 and 0, which is what the "null" limit
		// becomes.
		Assert.Equal(string.Format(Term("ui/setting/compensation/ok"), 300, 0), Text(Setting.windowPanelGameObject, "window/Text"));
		NoExceptions();
	}

	[Fact]
	public void TheCloudBackupSavesTheBalanceAndLevelAndAnIdTypedWithoutDashesFindsIt()
	{
		// Seeds 1234 fish and level 3 so the uploaded record can be checked.
		OpenSettings(() => { Singleton.haveFishDictionary["fish"] = 1234; Singleton.playerLevelInt = 3; });
		var id = ObscuredPrefs.GetString("userId");
		var window = Setting.idWindowPanelGameObject;
		// The id window is opened by activating its panel directly.
		Run("call idWindowPanelGameObject.SetActive true");
		Assert.True(window.transform.Find("window/oldButton").gameObject.activeInHierarchy);

		// The old-phone button uploads the balance and level to the cloud record under this id,
		// then shows the id in a read-only field with the mail button in place of ok.
		Run("call UI_setting.cloudOldButtonCallback", "wait 1");
		var saved = JsonUtility.FromJson<Singleton.CloudClass>(File.ReadAllText(ServerFile("cloud", id)));
		Assert.Equal((1234, 3), (saved.money, saved.level));
		Assert.Equal(Term("ui/setting/cloud/old_info"), Text(window, "window/Text"));
		Assert.Equal(id, window.transform.Find("window/InputField").GetComponent<InputField>().text);
		Assert.False(window.transform.Find("window/InputField").GetComponent<InputField>().interactable);
		Assert.True(window.transform.Find("window/buttonPanel/mailButton").gameObject.activeInHierarchy);
		Assert.False(window.transform.Find("window/buttonPanel/okButton").gameObject.activeSelf);
		// The mail link carries the escaped id in its body.
		Run("call UI_setting.cloudMailButtonCallback");
		Assert.StartsWith("mailto:?subject=", Application.lastOpenedURL);
		Assert.Contains(WWW.EscapeURL(id), Application.lastOpenedURL);

		// a new phone: the id typed without its dashes finds the saved data
		Run("call UI_setting.cloudNewButtonCallback");
		Assert.Equal(Term("ui/setting/cloud/new_info"), Text(window, "window/Text"));
		Assert.True(window.transform.Find("window/InputField").GetComponent<InputField>().interactable);
		// Typed without dashes, the id still finds the record: the id window closes and the
		// message window shows the result text.
		Run("type UI_setting/idWindowPanelGameObject/window/InputField " + id.Replace("-", ""), "call UI_setting.cloudOkButtonCallback", "wait 1");
		Assert.False(window.activeSelf);
		Assert.Equal(Term("ui/error/open_bottle"), Text(Setting.windowPanelGameObject, "window/Text"));

		// An id with no saved record, written with full-width dash-like separators.
		Run("call idWindowPanelGameObject.SetActive true", "call UI_setting.cloudNewButtonCallback",
			"type UI_setting/idWindowPanelGameObject/window/InputField 000000ー0000ー0000", "call UI_setting.cloudOkButtonCallback", "wait 1");
		// The failure shows the same text with the HTTP status appended, and the loading panel is
		// cleared.
		Assert.Equal(Term("ui/error/open_bottle") + "\n[404 Not Found]", Text(Setting.windowPanelGameObject, "window/Text"));
		Assert.False(Setting.loadingPanelGameObject.activeSelf);
		NoExceptions();
	}
}
