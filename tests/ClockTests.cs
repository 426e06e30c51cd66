/*
 * Tests the home scene's clock and pomodoro timer, and the state that a later launch derives from
 * the clock. Home relaunches a named player with notices enabled and a work phase of the given
 * seconds, plus extra prefs set before the launch. Each test then presses the clock's buttons by
 * callback name and reads the clock text, the timer's mode and state strings, pending
 * notifications, weather, lighting and who sits in the park. Timer lengths are traced in minutes:
 * the default 2700 s shows as 00:45.
 */
using System;
using System.Globalization;
using System.Linq;
using Assets.SimpleAndroidNotifications;
using CodeStage.AntiCheat.ObscuredTypes;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class ClockTests : GameTest
{
	/// <summary>
	/// Looked up on every use, so it follows the scene that each relaunch creates.
	/// </summary>
	IndexScene Index => Find<IndexScene>();

	// a named player back on a later day, with a work phase of the given length
	void Home(int work = 2700, Action prefs = null) => LaterLaunch(() =>
	{
		ObscuredPrefs.SetInt("notificationsWindow", 1);
		ObscuredPrefs.SetInt("timerWork", work);
		prefs?.Invoke();
	});

	string ClockText(string path) => Index.clockButtonGameObject.transform.Find(path).GetComponent<TextMeshProUGUI>().text;
	/// <summary>
	/// The first audio source of the audio manager is taken to be the background music, which the
	/// work phase silences.
	/// </summary>
	bool BgmPlaying => SingletonMonoBehaviour<AudioManager>.Instance.GetComponents<AudioSource>()[0].isPlaying;

	[Fact]
	public void TheClockSwitchesBetweenTheDateAndTheTimer()
	{
		Home();
		Assert.True(Index.clockButtonGameObject.transform.Find("timerPanel").gameObject.activeSelf);
		Assert.Equal("00:45", ClockText("timeTextMesh"));

		Run("call IndexScene.clockButtonCallback");
		Assert.Equal("date", Index.clockModeString);
		Assert.True(Index.clockButtonGameObject.transform.Find("dateImage").gameObject.activeSelf);
		Assert.Equal(DateTime.Now.ToString("HH:mm"), ClockText("timeTextMesh"));
		// The date line begins with the three-letter weekday followed by ".,".
		Assert.StartsWith(DateTime.Now.DayOfWeek.ToString().Substring(0, 3) + ".,", ClockText("dateImage/dateTextMesh"));

		Run("call IndexScene.clockButtonCallback");
		Assert.Equal("timer", Index.clockModeString);
		Assert.Equal("00:45", ClockText("timeTextMesh"));
	}

	[Fact]
	public void AWorkPhaseCountsDownSilentlyAndEndsWithTheAlarmAndAPresent()
	{
		// A 1260 s work phase is 21 minutes.
		Home(1260);
		Run("call IndexScene.timerPlayPauseButtonCallback");
		Assert.True(Singleton.timerWorkingBool);
		Assert.False(BgmPlaying);

		// the timer runs on while the clock shows the date, and showing it again adds nothing
		Run("wait 300", "call IndexScene.clockButtonCallback", "wait 300", "call IndexScene.clockButtonCallback");
		// After 600 s, 660 s are left, which is 11 minutes; while the timer runs the separator
		// shows as a space rather than the colon of a stopped clock.
		Assert.Equal("00 11", ClockText("timeTextMesh"));
		Assert.InRange(Index.timerNowTime, 600, 602);

		// the phase ends while the clock shows the date, which stays
		var window = Index.timerWindowPanelGameObject;
		Run("call IndexScene.clockButtonCallback");
		// Waits up to 700 s for the end window, enough for the 660 s that remain.
		for (int i = 0; i < 700 && !window.activeSelf; i++) Run("wait 1");
		Assert.Equal(DateTime.Now.ToString("HH:mm"), ClockText("timeTextMesh"));
		Assert.Equal(1, Handheld.vibrations);
		Assert.True(window.activeSelf);
		Assert.Equal(I2.Loc.ScriptLocalization.Get("ui/timer/end_work"), window.transform.Find("window/Text").GetComponent<Text>().text);
		Assert.Equal(I2.Loc.ScriptLocalization.Get("ui/timer/start_break"), window.transform.Find("window/buttonPanel/startButton/Text").GetComponent<Text>().text);
		Assert.Contains(SingletonMonoBehaviour<AudioManager>.Instance.GetComponents<AudioSource>(), s => s.isPlaying && s.clip.name == "alarm_0");
		// At the end of a work phase the timer switches to break and pauses until the window's
		// start button is pressed. The music comes back on and the phone vibrates once.
		Assert.Equal("break", Index.timerModeString);
		Assert.Equal("pause", Index.timerStateString);
		Assert.True(BgmPlaying);

		Run("call IndexScene.timerWindowStartButtonCallback");
		Assert.Equal("start", Index.timerStateString);
		Assert.False(Singleton.timerWorkingBool);
		// Starting the break clears the working flag and opens the present window, which is given
		// only after a work phase.
		Assert.True(Index.presentWindowPanelGameObject.activeSelf);
		NoExceptions();
	}

	[Fact]
	public void TheTimerButtonsResetSwitchAndCancel()
	{
		Home();
		Run("call IndexScene.timerPlayPauseButtonCallback", "wait 120", "call IndexScene.timerPlayPauseButtonCallback");
		Assert.Equal("pause", Index.timerStateString);
		// 120 s run off 2700 leaves 2580 s, which shows as 43 minutes.
		Assert.Equal("00:43", ClockText("timeTextMesh"));
		Run("call IndexScene.timerResetButtonCallback");
		Assert.Equal("00:45", ClockText("timeTextMesh"));
		Run("call IndexScene.timerWorkBreakButtonCallback");
		Assert.Equal("break", Index.timerModeString);
		// The break phase here is 900 s, shown as 15 minutes.
		Assert.Equal("00:15", ClockText("timeTextMesh"));
		Run("call IndexScene.timerWorkButtonCallback");
		Assert.Equal("work", Index.timerModeString);
		// The break runs 901 s, one second past its 900, so it ends and the mode turns back to
		// work.
		Run("call IndexScene.timerBreakButtonCallback", "call IndexScene.timerPlayPauseButtonCallback", "wait 901");
		Assert.Equal("work", Index.timerModeString);
		Assert.Equal(I2.Loc.ScriptLocalization.Get("ui/timer/end_break"), Index.timerWindowPanelGameObject.transform.Find("window/Text").GetComponent<Text>().text);

		// Cancelling closes the window and leaves the timer paused; no present follows the end of
		// a break.
		Run("call IndexScene.timerWindowCancelButtonCallback");
		Assert.False(Index.timerWindowPanelGameObject.activeSelf);
		Assert.Equal("pause", Index.timerStateString);
		Assert.False(Index.presentWindowPanelGameObject.activeSelf);
	}

	[Fact]
	public void PausingTheAppKeepsARunningTimer()
	{
		Home();
		Run("call IndexScene.timerPlayPauseButtonCallback", "wait 100", "pause");
		Assert.Equal("start", ObscuredPrefs.GetString("timerStateString"));
		// Going to the background saves the running state and the seconds counted so far, about
		// 100.
		Assert.InRange(ObscuredPrefs.GetInt("pauseTimerCount"), 99, 101);
		Run("resume", "wait 5");

		Assert.Equal("IndexScene", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
		Assert.Equal("start", Index.timerStateString);
		Assert.Equal("work", Index.timerModeString);
		// After resuming, the count goes on from the saved 100 s, plus the 5 s waited.
		Assert.InRange(Index.timerNowTime, 100, 106);
		NoExceptions();
	}

	[Fact]
	public void StartingTheTimerBooksItsEndAndTheRemindersUnlessTheyAreOff()
	{
		Home();
		Run("call IndexScene.timerPlayPauseButtonCallback");
		var pending = NotificationManager.pending;
		Assert.Equal(I2.Loc.ScriptLocalization.Get("ui/notifications/work"), pending[0].title);
		// The timer's end is booked 2700 s ahead, minus the moment the test takes to read it.
		Assert.InRange((pending[0].at - DateTime.Now).TotalSeconds, 2690, 2700);
		// the reminders due after the timer's end: one, three, eight and twelve hours, then ten more
		Assert.Equal(15, pending.Count);

		Run("call IndexScene.timerPlayPauseButtonCallback");
		// Pausing removes the timer's end notice, yet 15 notices stay pending.
		Assert.DoesNotContain(pending, n => n.title == I2.Loc.ScriptLocalization.Get("ui/notifications/work"));
		Assert.Equal(15, pending.Count);

		Singleton.deleteNotificationsFunction();
		Assert.Empty(pending);

		// With this pref set, starting the timer books only its end notice and no reminders.
		ObscuredPrefs.SetInt("notifications", 1);
		Run("call IndexScene.timerPlayPauseButtonCallback");
		Assert.Single(pending);
	}

	[Fact]
	public void TheWeatherIsDrawnHourlyAndTheSkyFollowsTheClock()
	{
		// Rain that began 10 minutes ago is kept, and the seagull is hidden while it lasts.
		Home(prefs: () => { ObscuredPrefs.SetString("weatherString", "rainy"); ObscuredPrefs.SetString("weatherStartTime", DateTime.Now.AddMinutes(-10).ToString(CultureInfo.InvariantCulture)); });
		Assert.Equal("rainy", Singleton.nowWeatherString);
		Assert.True(Index.groundPanelGameObject.transform.Find("weather/rainy").gameObject.activeSelf);
		Assert.False(Index.groundKamomeGameObject.activeSelf);
		Assert.Equal("summer", Singleton.nowSeasonString);
		Assert.Equal(DateTime.Now.Hour, Singleton.nowTimeHourInt);
		var now = DateTime.Now.TimeOfDay.TotalSeconds;
		// The light turns one degree every 240 s, a full turn a day. At noon, 43200 / 240 = 180,
		// giving 450 degrees.
		Assert.True(Index.directionalLightGameObject.transform.localRotation == Quaternion.Euler(270 + (float)now / 240, 0, 0));
		// Before 6:00 and from 18:00 the sun light is off.
		var night = DateTime.Now.Hour < 6 || DateTime.Now.Hour >= 18;
		Assert.Equal(!night, Index.directionalLightGameObject.GetComponent<Light>().enabled);

		// Rain that began two hours ago is redrawn on launch: the start time is reset to now and
		// the current weather matches the saved one.
		Home(prefs: () => { ObscuredPrefs.SetString("weatherString", "rainy"); ObscuredPrefs.SetString("weatherStartTime", DateTime.Now.AddHours(-2).ToString(CultureInfo.InvariantCulture)); });
		Assert.InRange((DateTime.Now - DateTime.Parse(ObscuredPrefs.GetString("weatherStartTime"))).TotalSeconds, 0, 60);
		Assert.Equal(ObscuredPrefs.GetString("weatherString"), Singleton.nowWeatherString);
	}

	[Fact]
	public void TheParkSeatsItsVisitorsAndACalledCat()
	{
		Home(prefs: () => { ObscuredPrefs.SetInt("playerLevelInt", 3); ObscuredPrefs.SetString("parkCharacterTime", DateTime.Now.AddHours(-1).ToString(CultureInfo.InvariantCulture)); });
		// The park key holds one entry per visitor, separated by '@', each beginning with the
		// cat's name before '&'.
		var visitors = ObscuredPrefs.GetString("parkCharacterKey").Split('@');
		Assert.Equal(2, visitors.Length);
		// Both visitors share the goods object named "maruta=0", and its animators carry the cats'
		// names.
		var seated = Index.goodsPanelGameObject.transform.Find("maruta=0");
		Assert.Equal(visitors.Select(v => v.Split('&')[0]).OrderBy(n => n), seated.GetComponentsInChildren<Animator>().Select(a => a.name).OrderBy(n => n));

		// Picks a cat that may come, other than kurota, that is not already in the park.
		var caller = ObscuredPrefs.GetString("comeCatList").Split(',').First(c => c != "kurota" && !visitors.Any(v => v.StartsWith(c + "&")));
		Home(prefs: () =>
		{
			ObscuredPrefs.SetString("parkCharacterKey", visitors[0]);
			ObscuredPrefs.SetString("parkCharacterTime", DateTime.Now.AddMinutes(-1).ToString(CultureInfo.InvariantCulture));
			ObscuredPrefs.SetString("callCharacter", caller + "=10");
			ObscuredPrefs.SetString("callCharacterTime", DateTime.Now.AddSeconds(-60).ToString(CultureInfo.InvariantCulture));
		});
		// Once its 10 s wait has passed, the called cat is put first in the park and the pending
		// call is cleared.
		Assert.StartsWith(caller + "&", ObscuredPrefs.GetString("parkCharacterKey"));
		Assert.Equal("", ObscuredPrefs.GetString("callCharacter"));
		Assert.NotNull(Index.goodsPanelGameObject.transform.Find("maruta=0").GetComponentsInChildren<Animator>().FirstOrDefault(a => a.name == caller));
	}

	[Fact]
	public void InTheRainNobodySitsOnSunnyOnlyGoodsAndACalledCatWaitsAsTheMessageCat()
	{
		Home(prefs: () =>
		{
			// The only goods placed is the beach parasol, which this test treats as for sunny
			// weather only.
			ObscuredPrefs.SetString("goodsPositionDictionary", "beach_parasol=0,0:1,1:0");
			ObscuredPrefs.SetString("haveShopGoodsDictionary", "beach_parasol=1");
			ObscuredPrefs.SetString("weatherString", "rainy");
			ObscuredPrefs.SetString("weatherStartTime", DateTime.Now.AddMinutes(-10).ToString(CultureInfo.InvariantCulture));
			ObscuredPrefs.SetString("callCharacter", ObscuredPrefs.GetString("comeCatList").Split(',')[1] + "=10");
			ObscuredPrefs.SetString("callCharacterTime", DateTime.Now.AddSeconds(-60).ToString(CultureInfo.InvariantCulture));
		});
		var called = ObscuredPrefs.GetString("comeCatList").Split(',')[1];
		Assert.Equal("", ObscuredPrefs.GetString("parkCharacterKey"));
		Assert.Empty(Index.goodsPanelGameObject.GetComponentsInChildren<Animator>());
		// With the park empty in the rain, the cat whose call has run out becomes the message cat
		// and stands on the character panel.
		Assert.Equal(called, ObscuredPrefs.GetString("messageCharacterKey"));
		Assert.Contains(Index.characterPanel.GetComponentsInChildren<Animator>(), a => a.name == called);
	}
}
