/*
 * Runs a work/break countdown timer on the clock panel and sets the scene's time-of-day, season
 * and weather look. Timer state lives in timerModeString ("work" or "break"), timerStateString
 * (such as "start", "pause" or "reset") and timerNowTime, the seconds elapsed against
 * timerWorkTotalTimeInt or timerBreakTotalTimeInt. initClockFunction restores the saved timer.
 * countUpTimeFunction refreshes the display or calls endTimerFunction, which resets into the other
 * mode and opens the end window whose buttons restart it. timerManagerFunction makes the start,
 * pause and reset transitions, swapping icons, music and scheduled notifications.
 * changeSunFunction reads the weather that initWeatherFunction stores in
 * Singleton.nowWeatherString.
 */
#pragma warning disable


using UnityEngine;
using System.Collections.Generic;
using System;
using System.Linq;
using UnityEngine.UI;
using TMPro;
using SVGImporter;
using CodeStage.AntiCheat.ObscuredTypes;

public partial class IndexScene : MonoBehaviour
{


	//時計初期化
	void initClockFunction()
	{

		// The saved clock mode picks the display at the end of this method; anything other than
		// "date" falls back to the timer display.
		clockModeString = ObscuredPrefs.GetString("clockModeString");
		Debug.Log(clockModeString + "もーど");
		timerModeString = ObscuredPrefs.GetString("timerModeString");
		timerStateString = ObscuredPrefs.GetString("timerStateString");


		// Elapsed seconds are the count saved at the last pause plus what
		// Singleton.getTimeFunction reports for "pauseTimerTime". The second term only matters
		// while running, since the paused branch below reloads the bare count. Example: a work
		// total of 1500, a saved count of 600 and 1000 reported give 1600, which is at least 1500,
		// so the work period ends here.
		timerNowTime = ObscuredPrefs.GetInt("pauseTimerCount") + (int)Singleton.getTimeFunction("pauseTimerTime");
		if (timerStateString == "start")
		{
			// Set when the restored time has already run out, so the timer is ended rather than
			// resumed.
			bool loopBool = false;
			if (timerModeString == "work")
			{
				if (timerNowTime >= timerWorkTotalTimeInt)
				{
					loopBool = true;
					endTimerFunction();
				}
			}
			else
			{
				if (timerNowTime >= timerBreakTotalTimeInt)
				{
					loopBool = true;
					endTimerFunction();
				}
			}
			if (loopBool == false)
			{
				// An empty mode keeps the restored timerModeString and reschedules the
				// notifications for the time that remains.
				timerManagerFunction("start", string.Empty);
			}
		}
		else
		{
			// Any state other than "start", including the empty string of a first run, resumes as
			// paused, and the paused count ignores time spent away.
			timerNowTime = ObscuredPrefs.GetInt("pauseTimerCount");
			// The pause call also fills an empty mode with "work" before the mode check below
			// reads it.
			timerManagerFunction("pause", string.Empty);
			if (timerModeString == "work")
			{
				setTimerTimeFunction(timerWorkTotalTimeInt - timerNowTime);
			}
			else
			{
				setTimerTimeFunction(timerBreakTotalTimeInt - timerNowTime);
			}
		}



		// One refresh runs right away, so the display and a just-expired timer are handled without
		// waiting.
		countUpTimeFunction();

		if (clockModeString == "date")
		{
			changeClockModeFunction("date");
		}
		else
		{
			changeClockModeFunction("timer");
		}


		// A stored 0 shows the clock button; any other value hides it.
		if (ObscuredPrefs.GetInt("clock") == 0)
		{
			clockButtonGameObject.SetActive(true);
		}
		else
		{
			clockButtonGameObject.SetActive(false);
		}
	}



	//タイマー終了
	void endTimerFunction()
	{
		// Pending notifications are cleared first because they were scheduled for the period that
		// is now over.
		Singleton.deleteNotificationsFunction();
		string nextTimerMode = string.Empty;


		// Only "break" flips to "work"; any other mode, "work" included, leads into a break. The
		// window text and start-button color are set for the period that comes next.
		if (timerModeString == "break")
		{
			nextTimerMode = "work";
			timerWindowPanelGameObject.transform.Find("window").Find("Text").GetComponent<Text>().text = I2.Loc.ScriptLocalization.Get("ui/timer/end_break");
			timerWindowPanelGameObject.transform.Find("window").Find("buttonPanel").Find("startButton").Find("Text").GetComponent<Text>().text = I2.Loc.ScriptLocalization.Get("ui/timer/start_work");
			timerWindowPanelGameObject.transform.Find("window").Find("buttonPanel").Find("startButton").GetComponent<SVGImage>().color = new Color(255f / 255f, 129f / 255f, 90f / 255f);
		}
		else
		{
			nextTimerMode = "break";
			timerWindowPanelGameObject.transform.Find("window").Find("Text").GetComponent<Text>().text = I2.Loc.ScriptLocalization.Get("ui/timer/end_work");
			timerWindowPanelGameObject.transform.Find("window").Find("buttonPanel").Find("startButton").Find("Text").GetComponent<Text>().text = I2.Loc.ScriptLocalization.Get("ui/timer/start_break");
			timerWindowPanelGameObject.transform.Find("window").Find("buttonPanel").Find("startButton").GetComponent<SVGImage>().color = new Color(4f / 255f, 133f / 255f, 178f / 255f);

		}


		Debug.Log(timerModeString + "タイマーおわり！");
		// Reset switches timerModeString to the next mode, zeroes timerNowTime and ends paused, so
		// the window's start button resumes the new period.
		timerManagerFunction("reset", nextTimerMode);

		timerWindowPanelGameObject.SetActive(true);
		Singleton.openWindowAnimationFunction(timerWindowPanelGameObject.transform.Find("window").gameObject);
		Handheld.Vibrate();
		SingletonMonoBehaviour<AudioManager>.Instance.PlaySE("alarm_0", false, true);


	}


	/// <summary>
	/// By the time this runs, endTimerFunction has already switched the mode, so "break" here means
	/// a work period just ended. Work periods over 1200 seconds lead to the present with
	/// presentModeString "timer".
	/// </summary>
	public void timerWindowStartButtonCallback()
	{
		SingletonMonoBehaviour<AudioManager>.Instance.PlaySE("click_1", false, false);
		timerManagerFunction("start", string.Empty);

		timerWindowPanelGameObject.SetActive(false);

		if (timerModeString == "break")
		{

			if (timerWorkTotalTimeInt > 1200)
			{
				presentModeString = "timer";
				initPresentFunction();
			}
		}

	}


	/// <summary>
	/// Closes the window and leaves the timer paused. It still gives the same present as the start
	/// button when a work period over 1200 seconds has just finished.
	/// </summary>
	public void timerWindowCancelButtonCallback()
	{
		SingletonMonoBehaviour<AudioManager>.Instance.PlaySE("click_1", false, false);
		timerWindowPanelGameObject.SetActive(false);


		if (timerModeString == "break")
		{

			//任意ボーナス
			if (timerWorkTotalTimeInt > 1200)
			{
				presentModeString = "timer";
				initPresentFunction();
			}
		}


	}




	//タイマーマネージャー
	void timerManagerFunction(string state = "", string mode = "")
	{

		// An empty mode keeps the current one; endTimerFunction passes the next mode together with
		// "reset".
		string modeStr = string.Empty;
		if (mode == string.Empty)
		{
			modeStr = timerModeString;
		}
		else
		{
			modeStr = mode;
		}


		// The work/break highlight is drawn from the mode before this call changes it. For a
		// "reset" into a new mode, the nested "pause" call at the end redraws it with the new
		// mode.
		if (timerModeString == "break")
		{
			clockButtonGameObject.transform.Find("timerPanel").Find("workBreakButton").Find("workButton").GetComponent<Image>().enabled = false;
			clockButtonGameObject.transform.Find("timerPanel").Find("workBreakButton").Find("breakButton").GetComponent<Image>().enabled = true;
		}
		else
		{
			clockButtonGameObject.transform.Find("timerPanel").Find("workBreakButton").Find("workButton").GetComponent<Image>().enabled = true;
			clockButtonGameObject.transform.Find("timerPanel").Find("workBreakButton").Find("breakButton").GetComponent<Image>().enabled = false;
		}


		timerModeString = modeStr;
		timerStateString = state;

		// When both the current and the passed mode are empty, as on a first run, the mode
		// defaults to "work".
		if (timerModeString == string.Empty)
		{
			timerModeString = "work";
		}


		// Only a running work period sets timerWorkingBool and silences the music. A running
		// break, a pause or a reset all clear the flag and play the "sea" track.
		if (timerModeString == "work" && timerStateString == "start")
		{
			Singleton.timerWorkingBool = true;

			//スタートしたら音楽をオフにする

			SingletonMonoBehaviour<AudioManager>.Instance.StopBGM();

		}
		else
		{
			Singleton.timerWorkingBool = false;
			SingletonMonoBehaviour<AudioManager>.Instance.PlayBGM("sea");
		}



		// These branches test the passed state, which equals timerStateString after the assignment
		// above.
		if (state == "start")
		{
			clockButtonGameObject.transform.Find("timerPanel").Find("playPauseButton").Find("Image").GetComponent<SVGImage>().vectorGraphics = (SVGAsset)Resources.Load("SVG/IndexScene/timer_button_pause");
			// Every start reschedules from scratch: old notifications are cleared, then the
			// end-of-period one and the reminders are set from the remaining seconds.
			cancelNotificationsFunction();
			setNotificationsFunction();
		}
		else if (state == "pause")
		{
			clockButtonGameObject.transform.Find("timerPanel").Find("playPauseButton").Find("Image").GetComponent<SVGImage>().vectorGraphics = (SVGAsset)Resources.Load("SVG/IndexScene/timer_button_play");
			cancelNotificationsFunction();
			// Passing 0 schedules each conditional reminder in setOtherNotificationFunction that
			// has a positive delay, since no period end is pending.
			setOtherNotificationFunction(0);

			// Shows the remaining time, rounded up to whole minutes by setTimerTimeFunction.
			if (timerModeString == "break")
			{
				setTimerTimeFunction(timerBreakTotalTimeInt - timerNowTime);
			}
			else
			{
				setTimerTimeFunction(timerWorkTotalTimeInt - timerNowTime);
			}
		}
		else if (state == "reset")
		{

			// The full period is shown first. The nested pause call then redraws it from
			// timerNowTime, which is 0 by then, with the same result.
			if (timerModeString == "break")
			{
				setTimerTimeFunction(timerBreakTotalTimeInt);
			}
			else
			{
				setTimerTimeFunction(timerWorkTotalTimeInt);
			}


			// Must be zeroed before the nested call so that its remaining time and reminders start
			// from a full period.
			timerNowTime = 0;
			// The recursion ends here because the nested state is "pause", not "reset".
			timerManagerFunction("pause", string.Empty);


		}


	}


	//タイマー表示時間設定
	void setTimerTimeFunction(int nowTimerTime)
	{

		// Seconds become hours and minutes, rounded up to the next whole minute. Example: 90
		// seconds gives hour 0 and min 1 with a remainder of 30, so min becomes 2 and shows "00
		// 02" while running. 3599 gives 0 and 59, which rounds to 60 and carries to "01:00".
		int hour = Mathf.FloorToInt(nowTimerTime / 60f / 60f);
		int min = (Mathf.FloorToInt(nowTimerTime / 60f)) % 60;

		if (nowTimerTime % 60 != 0)
		{
			min++;
			if (min == 60)
			{
				min = 0;
				hour++;
			}
		}
		else if (hour == 0 && min == 0)
		{
			// An exact zero shows "00:01" unless the timer is running, so a paused or reset timer
			// never reads zero; a running timer at zero shows "00 00".
			if (timerStateString != "start")
			{
				min = 1;
			}
		}



		string nowHourStr = hour.ToString();
		string nowMinStr = min.ToString();


		if (hour < 10)
		{
			nowHourStr = "0" + hour;
		}
		if (min < 10)
		{
			nowMinStr = "0" + min;
		}


		// A running timer separates hours and minutes with a space, other states with a colon.
		// timeColonTextMesh always gets the colon form.
		string nowTimeStr = nowHourStr + " " + nowMinStr;
		string nowTimeColonStr = nowHourStr + ":" + nowMinStr;


		if (timerStateString != "start")
		{
			nowTimeStr = nowHourStr + ":" + nowMinStr;
		}


		clockButtonGameObject.transform.Find("timeTextMesh").GetComponent<TextMeshProUGUI>().text = nowTimeStr;
		clockButtonGameObject.transform.Find("timeColonTextMesh").GetComponent<TextMeshProUGUI>().text = nowTimeColonStr;
	}


	//タイマーの時間変更時の色
	void UpdateTimeColonTextColorHandler(Color c)
	{
		// Changes only the colon text's color; timeTextMesh keeps its own.
		clockButtonGameObject.transform.Find("timeColonTextMesh").GetComponent<TextMeshProUGUI>().color = c;
	}




	//通知
	void setNotificationsFunction()
	{

		Debug.Log("通知");

		// nowTime is the seconds left in the current period and is used as the delay of the end
		// notification.
		int nowTime = 0;
		string notTime_note = string.Empty;

		if (timerModeString == "break")
		{
			nowTime = timerBreakTotalTimeInt - timerNowTime;
			notTime_note = I2.Loc.ScriptLocalization.Get("ui/notifications/break");
		}
		else
		{
			nowTime = timerWorkTotalTimeInt - timerNowTime;
			notTime_note = I2.Loc.ScriptLocalization.Get("ui/notifications/work");
		}


		Singleton.setNotificationsFunction(nowTime, notTime_note);


		// The remaining time is passed on so that reminders due before the period ends are
		// skipped.
		setOtherNotificationFunction(nowTime);



	}


	void setOtherNotificationFunction(int nowTimerTime)
	{

		Debug.Log("そのほか通知");


		// A stored 1 turns off every reminder below; the end-of-period notification from
		// setNotificationsFunction does not check this value.
		if (ObscuredPrefs.GetInt("notifications") != 1)
		{

			// Delays are in seconds: one, three, eight and twelve hours.
			int nextH = 3600;
			int nextM = 60 * 60 * 3;
			int nextE = 60 * 60 * 8;
			int nextN = 60 * 60 * 12;

			// This delay is Singleton's needFishingTimeInt times maxFishInt, plus five minutes.
			int nextFreezer = Singleton.needFishingTimeInt * Singleton.maxFishInt + 60 * 5;


			// Each of these five is scheduled only when its delay is longer than the time left.
			// Example: with 7200 seconds left, the one-hour reminder is skipped, and the
			// three-hour one and the later ones are set.
			if (nowTimerTime < nextFreezer)
			{
				Singleton.setNotificationsFunction(nextFreezer, I2.Loc.ScriptLocalization.Get("ui/notifications/0"));
			}
			if (nowTimerTime < nextH)
			{
				Singleton.setNotificationsFunction(nextH, I2.Loc.ScriptLocalization.Get("ui/notifications/1"));
			}
			if (nowTimerTime < nextM)
			{
				Singleton.setNotificationsFunction(nextM, I2.Loc.ScriptLocalization.Get("ui/notifications/2"));
			}
			if (nowTimerTime < nextE)
			{
				Singleton.setNotificationsFunction(nextE, I2.Loc.ScriptLocalization.Get("ui/notifications/3"));
			}
			if (nowTimerTime < nextN)
			{
				Singleton.setNotificationsFunction(nextN, I2.Loc.ScriptLocalization.Get("ui/notifications/4"));
			}
			// These reminders, from 24 to 2400 hours, are scheduled whenever reminders are on; the
			// last seven share one text.
			Singleton.setNotificationsFunction(60 * 60 * 24, I2.Loc.ScriptLocalization.Get("ui/notifications/5"));
			Singleton.setNotificationsFunction(60 * 60 * 48, I2.Loc.ScriptLocalization.Get("ui/notifications/6"));
			Singleton.setNotificationsFunction(60 * 60 * 72, I2.Loc.ScriptLocalization.Get("ui/notifications/7"));
			Singleton.setNotificationsFunction(60 * 60 * 120, I2.Loc.ScriptLocalization.Get("ui/notifications/7"));
			Singleton.setNotificationsFunction(60 * 60 * 168, I2.Loc.ScriptLocalization.Get("ui/notifications/7"));
			Singleton.setNotificationsFunction(60 * 60 * 336, I2.Loc.ScriptLocalization.Get("ui/notifications/7"));
			Singleton.setNotificationsFunction(60 * 60 * 480, I2.Loc.ScriptLocalization.Get("ui/notifications/7"));
			Singleton.setNotificationsFunction(60 * 60 * 720, I2.Loc.ScriptLocalization.Get("ui/notifications/7"));
			Singleton.setNotificationsFunction(60 * 60 * 1440, I2.Loc.ScriptLocalization.Get("ui/notifications/7"));
			Singleton.setNotificationsFunction(60 * 60 * 2400, I2.Loc.ScriptLocalization.Get("ui/notifications/7"));
		}
	}



	void cancelNotificationsFunction()
	{
		Singleton.deleteNotificationsFunction();

	}


	//通常カウントアップ
	void countUpTimeFunction()
	{
			// The timer runs whichever display the clock shows; countUpCoroutine advances it.
			if (timerStateString == "start")
			{
				// While running, each refresh recomputes the seconds left from timerNowTime.
				int nowTime = 0;

				if (timerModeString == "break")
				{
					nowTime = timerBreakTotalTimeInt - timerNowTime;
				}
				else
				{
					nowTime = timerWorkTotalTimeInt - timerNowTime;
				}

				// At zero or below the period ends. In "date" mode the countdown still runs and
				// can end, but the display shows the wall clock instead.
				if (nowTime > 0)
				{
					if (clockModeString != "date") setTimerTimeFunction(nowTime);
				}
				else
				{
					endTimerFunction();
				}
			}

		if (clockModeString == "date")
		{
			// Hours and minutes are zero-padded to two digits, so 9:05 shows "09:05".
			string nowHourStr = DateTime.Now.Hour.ToString();
			string nowMinStr = DateTime.Now.Minute.ToString();
			if (nowHourStr.Length < 2)
			{
				nowHourStr = "0" + nowHourStr;
			}
			if (nowMinStr.Length < 2)
			{
				nowMinStr = "0" + nowMinStr;
			}


			string nowTimeStr = nowHourStr + ":" + nowMinStr;

			clockButtonGameObject.transform.Find("timeTextMesh").GetComponent<TextMeshProUGUI>().text = nowTimeStr;


			// Gives month/day and the first three letters of the English day name, for example
			// "3/5 (Tue)".
			string nowDateStr = DateTime.Now.Month + "/" + DateTime.Now.Day + " " + "(" + DateTime.Now.DayOfWeek.ToString().Substring(0, 3) + ")";

			clockButtonGameObject.transform.Find("dateImage").Find("dateTextMesh").GetComponent<TextMeshProUGUI>().text = nowDateStr;
		}






		//ローカライズがjaじゃなかったら、カレンダーローカライズ変更。
		if (Singleton.getLanguageFunction() != "ja")
		{
			// For any language but "ja", the date text is rewritten in English order, whatever the
			// clock mode. The switch replaces the numeric start value for every month from 1 to
			// 12.
			string nowMonthHeader = string.Empty + DateTime.Now.Month;
			switch (DateTime.Now.Month)
			{
				case 1:
					nowMonthHeader = "Jan.";
					break;
				case 2:
					nowMonthHeader = "Feb.";
					break;
				case 3:
					nowMonthHeader = "Mar.";
					break;
				case 4:
					nowMonthHeader = "Apr.";
					break;
				case 5:
					nowMonthHeader = "May";
					break;
				case 6:
					nowMonthHeader = "Jun.";
					break;
				case 7:
					nowMonthHeader = "Jul.";
					break;
				case 8:
					nowMonthHeader = "Aug.";
					break;
				case 9:
					nowMonthHeader = "Sep.";
					break;
				case 10:
					nowMonthHeader = "Oct.";
					break;
				case 11:
					nowMonthHeader = "Nov.";
					break;
				case 12:
					nowMonthHeader = "Dec.";
					break;
			}

			// Tuesday, March 5 gives "Tue., Mar. 5"; May has no period, so it reads "May 5".
			string nowDateStr = DateTime.Now.DayOfWeek.ToString().Substring(0, 3) + "., " + nowMonthHeader + " " + DateTime.Now.Day;
			clockButtonGameObject.transform.Find("dateImage").Find("dateTextMesh").GetComponent<TextMeshProUGUI>().text = nowDateStr;
		}



	}




	//太陽移動
	void changeSunFunction()
	{

		// now is the number of seconds since midnight, and the x angle is 270 plus now/240, so
		// midnight gives 270, 6:00 gives 360 and noon gives 450. The stars start only on clear
		// nights and stop in every other case.
		ParticleSystem starParticle = groundPanelGameObject.transform.Find("Particle Star").GetComponent<ParticleSystem>();

		//時計
		int now = DateTime.Now.Hour * 60 * 60 + DateTime.Now.Minute * 60 + DateTime.Now.Second;

		//1時間(時計)につき15度
		directionalLightGameObject.transform.localEulerAngles = new Vector3(270 + (15f / 60f / 60f) * now, 0, 0);

		//夜中
		if (directionalLightGameObject.transform.localEulerAngles.x > 180)
		{
			// Night turns off the sun light and flare. A reading of exactly 180 matches neither
			// branch and leaves the lighting unchanged.
			directionalLightGameObject.GetComponent<LensFlare>().enabled = false;
			directionalLightGameObject.GetComponent<Light>().enabled = false;

			// Cloudy, rainy and storm nights hide the stars and darken a copy of the default
			// skybox instead of using skybox_star.
			if (Singleton.nowWeatherString == "cloudy" || Singleton.nowWeatherString == "rainy" || Singleton.nowWeatherString == "storm")
			{
				//曇りか雨か豪雨の場合

				RenderSettings.skybox = skybox_default;
				starParticle.Stop();

				// Tinting a new copy leaves skybox_default's own _SkyTint untouched; a new copy is
				// made on every call.
				Material m = new Material(RenderSettings.skybox);
				RenderSettings.skybox = m;
				Color b = m.GetColor("_SkyTint");
				b.r = -1f;
				b.g = -1f;
				b.b = -1f;
				m.SetColor("_SkyTint", b);
			}
			else
			{
				//晴れだったら星を出す
				starParticle.Play();
				RenderSettings.skybox = skybox_star;
			}


			//海の色変更	
			seaNormalGameObject.GetComponent<LPWAsset.LowPolyWaterScript>().material = sea_night;

			//かもめ消し
			groundKamomeGameObject.SetActive(false);
		}
		else if (directionalLightGameObject.transform.localEulerAngles.x < 180)
		{
			directionalLightGameObject.GetComponent<LensFlare>().enabled = true;
			directionalLightGameObject.GetComponent<Light>().enabled = true;

			//星消す
			starParticle.Stop();


			// Daytime always starts from skybox_default. The weather check then decides whether to
			// darken a copy or to edit that material directly.
			RenderSettings.skybox = skybox_default;

			//曇りか雨か豪雨の場合
			if (Singleton.nowWeatherString == "cloudy" || Singleton.nowWeatherString == "rainy" || Singleton.nowWeatherString == "storm")
			{

				// Overcast days use a dim copy with no sun disc, the flare off, the light at 0.3
				// and the night sea.
				Material mm = new Material(RenderSettings.skybox);
				RenderSettings.skybox = mm;
				Color c = mm.GetColor("_SkyTint");
				c.r = -0.1f;
				c.g = -0.1f;
				c.b = -0.1f;
				mm.SetColor("_SkyTint", c);
				mm.SetFloat("_SunSize", 0f);
				directionalLightGameObject.GetComponent<LensFlare>().enabled = false;
				directionalLightGameObject.GetComponent<Light>().intensity = 0.3f;

				//海の色変更	
				seaNormalGameObject.GetComponent<LPWAsset.LowPolyWaterScript>().material = sea_night;
			}
			else
			{

				// This is skybox_default itself, not a copy, so the calls below change that
				// material. Resetting _SkyTint from skybox_default_color brings it back to a known
				// color each time.
				Material m = RenderSettings.skybox;
				m.SetColor("_SkyTint", skybox_default_color);
				m.SetFloat("_SunSize", 0.025f);
				directionalLightGameObject.GetComponent<LensFlare>().enabled = true;
				directionalLightGameObject.GetComponent<Light>().enabled = true;
				directionalLightGameObject.GetComponent<Light>().intensity = 0.5f;

				// Readings under 20 degrees put the sun near the horizon: 6:00 gives 0 and about
				// 7:20 gives 20. These get orange light, a thicker atmosphere and sea_evening.
				if (directionalLightGameObject.transform.localEulerAngles.x < 20)
				{
					m.SetFloat("_AtmosphereThickness", 1.8f);
					directionalLightGameObject.GetComponent<Light>().color = new Color(1f, 90f / 255f, 00 / 255f);
					seaNormalGameObject.GetComponent<LPWAsset.LowPolyWaterScript>().material = sea_evening;
				}
				else
				{
					m.SetFloat("_AtmosphereThickness", 1.06f);
					directionalLightGameObject.GetComponent<Light>().color = new Color(1f, 244f / 255f, 214f / 255f);
					seaNormalGameObject.GetComponent<LPWAsset.LowPolyWaterScript>().material = sea_normal;
				}
			}

		}


		// Publishes the current hour for other code.
		Singleton.nowTimeHourInt = DateTime.Now.Hour;




		// The water script's OnEnable is rerun only when the sea material has actually changed;
		// nowSeaMaterial holds the last material applied.
		if (nowSeaMaterial != seaNormalGameObject.GetComponent<LPWAsset.LowPolyWaterScript>().material)
		{
			seaNormalGameObject.GetComponent<LPWAsset.LowPolyWaterScript>().OnEnable();
			nowSeaMaterial = seaNormalGameObject.GetComponent<LPWAsset.LowPolyWaterScript>().material;
		}




	}




	//地面初期化
	void initGroundFunction()
	{


		//地面オブジェ追加
		groundHikousenGameObject.transform.localEulerAngles = new Vector3(0, UnityEngine.Random.Range(0, 360), 0);
		// Starting yaws run from 0 to 359 degrees because Random.Range with ints excludes the
		// upper bound.
		groundShipGameObject.transform.localEulerAngles = new Vector3(0, UnityEngine.Random.Range(0, 360), 0);
		groundKamomeGameObject.transform.localEulerAngles = new Vector3(0, UnityEngine.Random.Range(0, 360), 0);
		groundCloudGameObject.transform.localEulerAngles = new Vector3(0, UnityEngine.Random.Range(0, 360), 0);

		// iTween's RotateBy counts in full turns, so y of 1 or -1 is one turn per loop, and this
		// first object turns the opposite way to the other three. Example: 4 * 60 plus 0 to 59
		// gives one turn every 240 to 299 seconds.
		iTween.RotateBy(groundHikousenGameObject, iTween.Hash("y", 1, "easeType", "linear", "delay", 0f, "time", (4 * 60f) + UnityEngine.Random.Range(0, 60), "isLocal", true, "loopType", "loop"));
		iTween.RotateBy(groundShipGameObject, iTween.Hash("y", -1, "easeType", "linear", "delay", 0f, "time", (4 * 60f) + UnityEngine.Random.Range(0, 60), "isLocal", true, "loopType", "loop"));
		iTween.RotateBy(groundKamomeGameObject, iTween.Hash("y", -1, "easeType", "linear", "delay", 0f, "time", (50f) + UnityEngine.Random.Range(0, 5), "isLocal", true, "loopType", "loop"));
		iTween.RotateBy(groundCloudGameObject, iTween.Hash("y", -1, "easeType", "linear", "delay", 0f, "time", (8 * 60f) + UnityEngine.Random.Range(0, 60), "isLocal", true, "loopType", "loop"));



		//地面レンガ消す
		for (int i = 0; i < Singleton.haveLandList.Count; i++)
		{
			// Each name in haveLandList must match a child under "grid"; otherwise Find returns
			// null and reading gameObject throws.
			Destroy(groundPanelGameObject.transform.Find("grid").Find(Singleton.haveLandList[i]).gameObject);
		}




	}




	//季節初期設定
	void initSeasonFunction()
	{
		seasonStr = "summer";

		int nowMonth = DateTime.Now.Month;
		if (nowMonth == 3 || nowMonth == 4 || nowMonth == 5)
		{
			seasonStr = "spring";
		}
		else if (nowMonth == 6 || nowMonth == 7 || nowMonth == 8)
		{
			seasonStr = "summer";
		}
		else if (nowMonth == 9 || nowMonth == 10 || nowMonth == 11)
		{
			seasonStr = "autumn";
		}
		else if (nowMonth == 12 || nowMonth == 1 || nowMonth == 2)
		{
			seasonStr = "winter";
		}

		seasonStr = "summer";

		//オブジェ消す
		GameObject activeSeasonObj = groundPanelGameObject.transform.Find("season").Find(seasonStr).gameObject;
		// Only the child named after seasonStr stays active and every other child under "season"
		// is hidden. A missing child throws at the Find above.
		foreach (Transform child in groundPanelGameObject.transform.Find("season"))
		{
			if (child.gameObject == activeSeasonObj)
			{
				child.gameObject.SetActive(true);
			}
			else
			{
				child.gameObject.SetActive(false);
			}
		}


		//地面の色変更
		switch (seasonStr)
		{

			case "spring": //春
				groundMaterial.color = new Color(146f / 255f, 218f / 255f, 128f / 255f);
				mountainMaterial.color = new Color(255f / 255f, 176f / 255f, 240f / 255f);
				break;
			case "summer": //夏
				groundMaterial.color = new Color(131f / 255f, 227f / 255f, 107f / 255f);
				mountainMaterial.color = new Color(37 / 255f, 87 / 255f, 13 / 255f);
				break;
			case "autumn": //秋
				groundMaterial.color = new Color(167f / 255f, 199f / 255f, 115f / 255f);
				mountainMaterial.color = new Color(156f / 255f, 23f / 255f, 0f / 255f);
				break;
			case "winter": //冬
				groundMaterial.color = new Color(255f / 255f, 255f / 255f, 255f / 255f);
				mountainMaterial.color = new Color(255f / 255f, 255f / 255f, 255f / 255f);
				break;
		}



		// Publishes the season for other code.
		Singleton.nowSeasonString = seasonStr;





	}




	//天気を初期設定
	void initWeatherFunction()
	{
		// "sunny" is kept whenever the roll below misses, so the weather container needs a child
		// of that name.
		string weatherStr = "sunny";

		ulong weatherTime = Singleton.getTimeFunction("weatherStartTime");
		// A zero result or one above 3600 starts a new weather window and rolls again; otherwise
		// the stored weatherString is reused.
		if (weatherTime == 0 || weatherTime > 3600)
		{
			//セーブがあるならセーブを取得
			//セーブがないなら天気取得
			Singleton.setTimeFunction("weatherStartTime");


			List<string> weatherList = new List<string>();
			// One roll in eight (the value 1 out of 0 to 7) picks bad weather, chosen evenly from
			// rainy and the season's extra. In winter, rainy and snowy each come up 1 time in 16.
			if (UnityEngine.Random.Range(0, 8) == 1)
			{
				//１時間に１回ランダムで雨
				weatherList.Add("rainy");

				if (seasonStr == "winter")
				{
					weatherList.Add("snowy");
				}
				if (seasonStr == "spring")
				{
					weatherList.Add("cherry_blossoms");
				}
				if (seasonStr == "autumn")
				{
					weatherList.Add("autumn_leaves");
				}

				weatherStr = weatherList[UnityEngine.Random.Range(0, weatherList.Count)];
			}


			// Saved even when sunny, so later calls within the window reuse it.
			ObscuredPrefs.SetString("weatherString", weatherStr);
			ObscuredPrefs.Save();
		}
		else
		{
			weatherStr = ObscuredPrefs.GetString("weatherString");
		}


		//かもめ表示
		if (weatherStr == "rainy" || weatherStr == "storm" || weatherStr == "snowy")
		{
			// Only hidden here; changeSunFunction also hides it at night.
			groundKamomeGameObject.SetActive(false);
		}


		//オブジェ消す
		GameObject activeWeatherObj = groundPanelGameObject.transform.Find("weather").Find(weatherStr).gameObject;
		// Same pattern as the seasons: only the child named after weatherStr stays active.
		foreach (Transform child in groundPanelGameObject.transform.Find("weather"))
		{
			if (child.gameObject == activeWeatherObj)
			{
				child.gameObject.SetActive(true);
			}
			else
			{
				child.gameObject.SetActive(false);
			}
		}



		// changeSunFunction reads this to choose overcast skies for cloudy, rainy and storm.
		Singleton.nowWeatherString = weatherStr;


		//音楽開始
		SingletonMonoBehaviour<AudioManager>.Instance.PlayBGM("sea");

	}




}
