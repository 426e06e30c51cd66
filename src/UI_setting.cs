/*
 * Runs the settings screen. On start it reads stored preferences from ObscuredPrefs (volumes,
 * language, the clock and notification flags, work and break timer lengths) and applies them to
 * the audio manager, the localization manager and the button visuals; the setting callbacks then
 * write each change back and call ObscuredPrefs.Save. The work/break editor keeps hours and
 * minutes only as text in two TextMeshPro fields, which the step buttons parse, change and re-pad
 * and the OK button turns into seconds. The achievement list is rebuilt from localization terms
 * whenever a tab is picked. Server calls for compensation and cloud save/load run as coroutines
 * behind the loading panel and report through one shared message window.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Analytics;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using TMPro;
using I2.Loc;
using SocialConnector;

using CodeStage.AntiCheat.ObscuredTypes;



public class UI_setting : MonoBehaviour {

	/// <summary>
	/// Covers the screen while scenes change: Awake fades it out and prevButtonCallback fades it
	/// back in.
	/// </summary>
	public GameObject contentsLoadPanelGameObject;

	public GameObject settingPanelGameObject;
	public GameObject settingOtherPanelGameObject;

	public GameObject creditPanelGameObject;

	public Slider bgmSlider;
	public Slider seSlider;

	/// <summary>
	/// Its child buttons must be named after the stored language values ("auto" or a language
	/// name), because languageButtonCallback matches child.name against that value to disable the
	/// current choice.
	/// </summary>
	public GameObject languagePanelGameObject;
	public Button autoButton;
	public Button enButton;
	public Button jaButton;

	/// <summary>
	/// Its SVGImage colour shows the "clock" flag: orange when the flag is 0, fully transparent
	/// when it is 1.
	/// </summary>
	public Button onOffButton;

	public Button workButton;
	public Button breakButton;
	public GameObject workBreakWindowPanelGameObject;
	/// <summary>
	/// Holds which timer the work/break window is editing, "work" or anything else for break.
	/// workBreakButtonCallback sets it and workBreakWindowOkButtonCallback reads it to pick the
	/// prefs key.
	/// </summary>
	string setTimeModeString = "work";

	public Button notificationButton;

	public GameObject nameWindowPanelGameObject;

	public GameObject achievePanelGameObject;
	public GameObject achieveHeaderGameObject;
	public GameObject achieveFooterGameObject;
	public GameObject achieveContentsGameObject;

	/// <summary>
	/// One message window shared by the compensation result, the cloud load result and cloud
	/// errors.
	/// </summary>
	public GameObject windowPanelGameObject;

	public GameObject loadingPanelGameObject;

	public GameObject idWindowPanelGameObject;

	/// <summary>
	/// Sends the scene name to Unity Analytics, then shows the load panel and starts fading it out
	/// as the screen opens.
	/// </summary>
	void Awake () {
		
		Analytics.CustomEvent ("Scene" , new Dictionary<string, object>{ {"scene" , "UI_setting"} });

		contentsLoadPanelGameObject.SetActive (true);
		contentsLoadPanelGameObject.GetComponent<AwaBackground>().fadeOutFunction();
	}

	/// <summary>
	/// Each setup call below also plays the click sound, so StopSE at the end cuts off those
	/// clicks.
	/// </summary>
	void Start () {

		SingletonMonoBehaviour<AudioManager>.Instance.SetBGMVolume (ObscuredPrefs.GetFloat("volume_bgm"));
		SingletonMonoBehaviour<AudioManager>.Instance.SetSEVolume (ObscuredPrefs.GetFloat("volume_se"));

		// Slider values are set before the listeners are added, so these assignments do not call
		// the slider functions and re-save the same values.
		bgmSlider.value = ObscuredPrefs.GetFloat("volume_bgm");
		seSlider.value = ObscuredPrefs.GetFloat("volume_se");
		bgmSlider.onValueChanged.AddListener((float value) => {
			bgmSliderFunction(value);	
		});
		seSlider.onValueChanged.AddListener((float value) => {
			seSliderFunction(value);	
		});

		// languageButtonCallback also refreshes the notification label and the timer texts. The
		// two calls after it then repeat that work.
		Debug.Log (ObscuredPrefs.GetString ("language"));
		languageButtonCallback (ObscuredPrefs.GetString ("language"));

		// With true, both callbacks apply the stored flag again instead of toggling it.
		clockOnOffButtonCallback (true);
		notificationButtonCallback (true);

		setWorkBreakButtonTextFunction ();

		// Sends the current scores to the ranking service each time the screen opens.
		rankingReloadButtonCallback ();

		SingletonMonoBehaviour<AudioManager>.Instance.StopSE ();
	}

	void Update () {

	}

	/// <summary>
	/// Shows the load panel first so that it can fade in over the screen while IndexScene loads
	/// asynchronously through FadeManager.
	/// </summary>
	public void prevButtonCallback() {

		SingletonMonoBehaviour<AudioManager>.Instance.PlaySE("click_1");

		contentsLoadPanelGameObject.SetActive (true);

		SingletonMonoBehaviour<FadeManager>.Instance.LoadAsyncLevel("IndexScene");	

		contentsLoadPanelGameObject.GetComponent<AwaBackground>().fadeInFunction();
	}

	/// <summary>
	/// Runs on every slider change, so the volume is saved to prefs on each step of a drag.
	/// </summary>
	public void bgmSliderFunction(float val) {
		Debug.Log(val+"bgm");
		SingletonMonoBehaviour<AudioManager>.Instance.SetBGMVolume(val);
		ObscuredPrefs.SetFloat("volume_bgm" , val);
		ObscuredPrefs.Save ();
	}

	public void seSliderFunction(float val) {
		Debug.Log(val);
		SingletonMonoBehaviour<AudioManager>.Instance.SetSEVolume(val);
		ObscuredPrefs.SetFloat("volume_se" , val);
		ObscuredPrefs.Save ();
	}

	/// <summary>
	/// Starts the "main" BGM while the slider is held, so a BGM volume change can be heard;
	/// sliderUpCallback stops it on release.
	/// </summary>
	public void sliderBgmDownCallback(){
		SingletonMonoBehaviour<AudioManager>.Instance.PlaySE("click_1");
		SingletonMonoBehaviour<AudioManager>.Instance.PlayBGM("main");
	}

	public void sliderUpCallback() {
		SingletonMonoBehaviour<AudioManager>.Instance.StopBGM();
		SingletonMonoBehaviour<AudioManager>.Instance.PlaySE("click_1");
		ObscuredPrefs.Save ();
	}

	/// <summary>
	/// Handles both a button press and the startup restore. An empty stored value (nothing saved
	/// yet) is treated as "auto".
	/// </summary>
	public void languageButtonCallback(string str) {

		SingletonMonoBehaviour<AudioManager>.Instance.PlaySE("click_1");

		if (str == string.Empty) {
			str = "auto";
		}

		foreach (Transform child in languagePanelGameObject.transform) {
			if (str == child.name) {
				child.GetComponent<Button> ().interactable = false;
			} else {
				child.GetComponent<Button> ().interactable = true;
			}
		}	

		// "auto" uses the system language name (for example "Japanese") when the localization has
		// it, and falls back to "English" otherwise. The stored value stays "auto", so the check
		// is made again on every start.
		if (str == "auto") {
			if (LocalizationManager.HasLanguage (Application.systemLanguage.ToString())) {
				LocalizationManager.CurrentLanguage = Application.systemLanguage.ToString();
			} else {
				LocalizationManager.CurrentLanguage = "English";
			}
		} else {
			LocalizationManager.CurrentLanguage = str;
		}

		ObscuredPrefs.SetString ("language" , str);
		ObscuredPrefs.Save ();

		// Labels built from localized terms must be rebuilt after the language changes: the
		// notification label is refreshed with its current state, and the timer texts get the new
		// hour/min suffixes.
		notificationButtonCallback (true);
		setWorkBreakButtonTextFunction ();
	}

	/// <summary>
	/// resume=false toggles the "clock" flag: 1 becomes 0 and any other value becomes 1.
	/// resume=true compares with 0 instead, so 0 stays 0 and any other value is set to 1. The
	/// button colour follows the result either way.
	/// </summary>
	public void clockOnOffButtonCallback(bool resume = false) {

		SingletonMonoBehaviour<AudioManager>.Instance.PlaySE("click_1");

		int resumeInt = 1;
		if (resume) {
			resumeInt = 0;
		}

		if (ObscuredPrefs.GetInt ("clock") == (resumeInt)) {
			ObscuredPrefs.SetInt ("clock" , 0);
			onOffButton.GetComponent<SVGImporter.SVGImage> ().color = new Color (255.0f/255, 129.0f/255, 90.0f/255 , 1.0f);
		} else {
			ObscuredPrefs.SetInt ("clock" , 1);
			onOffButton.GetComponent<SVGImporter.SVGImage> ().color = new Color (0.0f, 0.0f, 0.0f , 0.0f);
		}

		ObscuredPrefs.Save ();
	}

	/// <summary>
	/// resume=false toggles the flag: 0 becomes 1 and any other value becomes 0. resume=true
	/// compares with 1, so 1 stays 1 and any other value becomes 0. Both the label and the flag
	/// take their text from the "ui/setting/notifications" format with ON or OFF.
	/// </summary>
	public void notificationButtonCallback(bool resume = false) {

		SingletonMonoBehaviour<AudioManager>.Instance.PlaySE("click_1");

		int resumeInt = 0;
		if (resume) {
			resumeInt = 1;
		}

		if (ObscuredPrefs.GetInt ("notifications") == (resumeInt)) {
			ObscuredPrefs.SetInt ("notifications" , 1);
			notificationButton.transform.Find ("Text").GetComponent<Text> ().text = string.Format (ScriptLocalization.Get ("ui/setting/notifications"),"ON");
			// Singleton.deleteNotificationsFunction is called only on the path that leaves the
			// flag at 1, including the resume at startup.
			Singleton.deleteNotificationsFunction ();
		} else {
			ObscuredPrefs.SetInt ("notifications" , 0);
			notificationButton.transform.Find ("Text").GetComponent<Text> ().text = string.Format (ScriptLocalization.Get ("ui/setting/notifications"),"OFF");
		}

		ObscuredPrefs.Save ();
	}

	void setWorkBreakButtonTextFunction() {
		workButton.transform.Find ("Text").GetComponent<Text> ().text = getTimeStringFunction (ObscuredPrefs.GetInt ("timerWork"));
		breakButton.transform.Find ("Text").GetComponent<Text> ().text = getTimeStringFunction (ObscuredPrefs.GetInt ("timerBreak"));
	}

	/// <summary>
	/// Turns a length in seconds into a localized "hours minutes" text and rounds any leftover
	/// seconds up to a whole minute. For example, 5400 gives hour 1 and min 30, shown as "1" + hour
	/// suffix + " 30" + min suffix. 1530 gives min 25 plus 1 for the leftover 30 s, so 26. 0 gives
	/// an empty string. 3599 gives min 59 + 1 = 60 and not 1 hour.
	/// </summary>
	string getTimeStringFunction(int nowTimerTime) {
		int hour = Mathf.FloorToInt(nowTimerTime/60f/60f);
		int min = Mathf.FloorToInt(nowTimerTime/60f)%60;
		if (nowTimerTime%60 != 0) {
			min++;
		}

		string returnString = string.Empty;
		if (hour > 0) {
			returnString += hour+ScriptLocalization.Get ("ui/setting/hour");
		}
		if (min > 0) {
			if (hour > 0) {
				returnString += " ";
			}
			returnString += min+ScriptLocalization.Get ("ui/setting/min");
		}

		return returnString;
	}

	/// <summary>
	/// Opens the editor for one timer. It splits the stored seconds into hours and minutes with the
	/// same round-up rule as getTimeStringFunction, and uses the mode as part of the localized
	/// title key.
	/// </summary>
	public void workBreakButtonCallback(string mode) {

		SingletonMonoBehaviour<AudioManager>.Instance.PlaySE("click_1");

		workBreakWindowPanelGameObject.SetActive (true);
		Singleton.openWindowAnimationFunction (workBreakWindowPanelGameObject.transform.Find ("window").gameObject);

		setTimeModeString = mode;

		int nowTimerTime = 0;
		if (setTimeModeString == "work") {
			nowTimerTime = ObscuredPrefs.GetInt ("timerWork");
		} else {
			nowTimerTime = ObscuredPrefs.GetInt ("timerBreak");
		}

		int hour = Mathf.FloorToInt(nowTimerTime/60f/60f);
		int min = Mathf.FloorToInt(nowTimerTime/60f)%60;
		if (nowTimerTime%60 != 0) {
			min++;
		}

		workBreakWindowPanelGameObject.transform.Find ("window").Find ("hTextMesh").GetComponent<TextMeshProUGUI> ().text = hour.ToString();
		workBreakWindowPanelGameObject.transform.Find ("window").Find ("mTextMesh").GetComponent<TextMeshProUGUI> ().text = min.ToString();
		workBreakWindowPanelGameObject.transform.Find ("window").Find ("Text").GetComponent<Text> ().text = ScriptLocalization.Get ("ui/setting/" + setTimeModeString);
		// Pads single digits so that the fields start as two-digit text such as "01" and "05".
		addZeroFunction ();
	}

	/// <summary>
	/// Reads the two text fields back. int.Parse accepts the zero padding, so "01" and "25" give
	/// 3600 + 1500 = 5100 seconds, which is then stored under the key picked by setTimeModeString.
	/// </summary>
	public void workBreakWindowOkButtonCallback() {

		SingletonMonoBehaviour<AudioManager>.Instance.PlaySE("click_1");

		workBreakWindowPanelGameObject.SetActive (false);

		int balueSec = int.Parse(workBreakWindowPanelGameObject.transform.Find ("window").Find ("hTextMesh").GetComponent<TextMeshProUGUI> ().text)*60*60;
		balueSec += int.Parse(workBreakWindowPanelGameObject.transform.Find ("window").Find ("mTextMesh").GetComponent<TextMeshProUGUI> ().text)*60;

		if (setTimeModeString == "work") {
			ObscuredPrefs.SetInt ("timerWork", balueSec);
		} else {
			ObscuredPrefs.SetInt ("timerBreak", balueSec);
		}

		ObscuredPrefs.Save ();

		setWorkBreakButtonTextFunction ();
	}

	/// <summary>
	/// Raises the chosen field by one. Hours wrap from 23 to 0 and minutes wrap from 59 to 1, so
	/// these buttons never set 0 minutes.
	/// </summary>
	public void workBreakWindowNegativeButtonCallback(string mode) {

		SingletonMonoBehaviour<AudioManager>.Instance.PlaySE("click_1");

		if (mode == "h") {
			int hour = int.Parse (workBreakWindowPanelGameObject.transform.Find ("window").Find ("hTextMesh").GetComponent<TextMeshProUGUI> ().text);
			hour++;
			if (hour > 23) {
				hour = 0;
			}
			workBreakWindowPanelGameObject.transform.Find ("window").Find ("hTextMesh").GetComponent<TextMeshProUGUI> ().text = hour.ToString();
		} else {
			int min = int.Parse (workBreakWindowPanelGameObject.transform.Find ("window").Find ("mTextMesh").GetComponent<TextMeshProUGUI> ().text);
			min++;
			if (min > 59) {
				min = 1;
			}
			workBreakWindowPanelGameObject.transform.Find ("window").Find ("mTextMesh").GetComponent<TextMeshProUGUI> ().text = min.ToString();
		}

		addZeroFunction ();
	}

	/// <summary>
	/// Lowers the chosen field by one. Hours wrap from 0 to 23 and minutes below 1 go to 59, which
	/// matches the 1–59 minute range of the raise button.
	/// </summary>
	public void workBreakWindowPlusButtonCallback(string mode) {

		SingletonMonoBehaviour<AudioManager>.Instance.PlaySE("click_1");

		if (mode == "h") {
			int hour = int.Parse (workBreakWindowPanelGameObject.transform.Find ("window").Find ("hTextMesh").GetComponent<TextMeshProUGUI> ().text);
			hour--;
			if (hour < 0) {
				hour = 23;
			}
			workBreakWindowPanelGameObject.transform.Find ("window").Find ("hTextMesh").GetComponent<TextMeshProUGUI> ().text = hour.ToString();
		} else {
			int min = int.Parse (workBreakWindowPanelGameObject.transform.Find ("window").Find ("mTextMesh").GetComponent<TextMeshProUGUI> ().text);
			min--;
			if (min < 1) {
				min = 59;
			}
			workBreakWindowPanelGameObject.transform.Find ("window").Find ("mTextMesh").GetComponent<TextMeshProUGUI> ().text = min.ToString();
		}

		addZeroFunction ();
	}

	/// <summary>
	/// Adds a leading "0" only when a field has exactly one character. The step buttons keep hours
	/// at 0–23 and minutes at 1–59, so each field stays two digits wide.
	/// </summary>
	void addZeroFunction() {
		GameObject hGameObject = workBreakWindowPanelGameObject.transform.Find ("window").Find ("hTextMesh").gameObject;
		GameObject mGameObject = workBreakWindowPanelGameObject.transform.Find ("window").Find ("mTextMesh").gameObject;
		if (hGameObject.GetComponent<TextMeshProUGUI> ().text.Length == 1) {
			hGameObject.GetComponent<TextMeshProUGUI> ().text = "0" + hGameObject.GetComponent<TextMeshProUGUI> ().text;
		}
		if (mGameObject.GetComponent<TextMeshProUGUI> ().text.Length == 1) {
			mGameObject.GetComponent<TextMeshProUGUI> ().text = "0" + mGameObject.GetComponent<TextMeshProUGUI> ().text;
		}
	}

	public void nameButtonCallback() {

		SingletonMonoBehaviour<AudioManager>.Instance.PlaySE("click_1");

		nameWindowPanelGameObject.SetActive (true);
		Singleton.openWindowAnimationFunction (nameWindowPanelGameObject.transform.Find ("window").gameObject);

		nameWindowPanelGameObject.transform.Find ("window").Find ("InputField").GetComponent<InputField> ().text = ObscuredPrefs.GetString ("playerNameString");
	}

	/// <summary>
	/// The typed name is saved to prefs and also put into Singleton.playerNameString, so other code
	/// reading the singleton sees it in the same session.
	/// </summary>
	public void nameOkButtonCallback() {

		SingletonMonoBehaviour<AudioManager>.Instance.PlaySE("click_1");

		nameWindowPanelGameObject.SetActive (false);

		ObscuredPrefs.SetString ("playerNameString", nameWindowPanelGameObject.transform.Find ("window").Find ("InputField").GetComponent<InputField> ().text);
		Singleton.playerNameString =  nameWindowPanelGameObject.transform.Find ("window").Find ("InputField").GetComponent<InputField> ().text;
		ObscuredPrefs.Save ();
	}

	public void nameRandomButtonCallback() {

		SingletonMonoBehaviour<AudioManager>.Instance.PlaySE("click_1");

		nameWindowPanelGameObject.transform.Find ("window").Find ("InputField").GetComponent<InputField> ().text = ScriptLocalization.Get ("ui/setting/player_name");
	}

	/// <summary>
	/// Disables OK only when the text is empty, a single half-width space or a single full-width
	/// space. Two spaces or more still enable it.
	/// </summary>
	public void inputFieldValueChange(string text) {

		if (text == string.Empty || text == " " || text == "　") {
			nameWindowPanelGameObject.transform.Find ("window").Find ("buttonPanel").Find ("okButton").GetComponent<Button> ().interactable = false;
		} else {
			nameWindowPanelGameObject.transform.Find ("window").Find ("buttonPanel").Find ("okButton").GetComponent<Button> ().interactable = true;
		}
	}

	public void reviewButtonCallback() {

		SingletonMonoBehaviour<AudioManager>.Instance.PlaySE("click_1");

		SingletonMonoBehaviour<ReviewManager>.Instance.RequestReview ();
	}

	public void bugButtonCallback() {

		SingletonMonoBehaviour<AudioManager>.Instance.PlaySE("click_1");

		// The app version, OS and device model are URL-escaped into the query, together with the
		// stored user ID.
		Application.OpenURL(string.Format("http://faq.catstudio.example/app/soc/?Story%20of%20Cats%20Support:&%20%3Cbr%3E%3Cbr%3EVersion:%20{0}%3Cbr%3EOS:%20{1}%3Cbr%3EDevice:%20{2}%3Cbr%3EID:%20{3}",WWW.EscapeURL(Application.version),WWW.EscapeURL(SystemInfo.operatingSystem),WWW.EscapeURL(SystemInfo.deviceModel) ,ObscuredPrefs.GetString("userId")));
	}

	public void howtoButtonCallback() {

		SingletonMonoBehaviour<AudioManager>.Instance.PlaySE("click_1");

		// Builds the same query as bugButtonCallback, so both buttons open the same support page.
		Application.OpenURL(string.Format("http://faq.catstudio.example/app/soc/?Story%20of%20Cats%20Support:&%20%3Cbr%3E%3Cbr%3EVersion:%20{0}%3Cbr%3EOS:%20{1}%3Cbr%3EDevice:%20{2}%3Cbr%3EID:%20{3}",WWW.EscapeURL(Application.version),WWW.EscapeURL(SystemInfo.operatingSystem),WWW.EscapeURL(SystemInfo.deviceModel),ObscuredPrefs.GetString("userId")));
	}

	public void twitterButtonCallback() {

		SingletonMonoBehaviour<AudioManager>.Instance.PlaySE("click_1");

		Application.OpenURL("https://twitter.com/catstudio_info");
	}

	public void otherButtonCallback() {

		SingletonMonoBehaviour<AudioManager>.Instance.PlaySE("click_1");

		Application.OpenURL("http://www.catstudio.example/");
	}

	public void creditButtonCallback() {

		SingletonMonoBehaviour<AudioManager>.Instance.PlaySE("click_1");

		// The credit panel replaces both settings panels. creditCloseButtonCallback restores all
		// three states.
		settingPanelGameObject.SetActive (false);
		settingOtherPanelGameObject.SetActive (false);
		creditPanelGameObject.SetActive (true);
	}

	public void creditCloseButtonCallback() {

		SingletonMonoBehaviour<AudioManager>.Instance.PlaySE("click_1");

		settingPanelGameObject.SetActive (true);
		settingOtherPanelGameObject.SetActive (true);
		creditPanelGameObject.SetActive (false);
	}

	public void rankingButtonCallback() {

		SingletonMonoBehaviour<AudioManager>.Instance.PlaySE("click_1");

		SingletonMonoBehaviour<RankingManager>.Instance.ShowLeaderboardUI();
	}

	/// <summary>
	/// Sends one score per entry in Singleton.characterHeartDictionary, through
	/// Config.RANKINGY_KEY_ORG_DICT keyed by "character_heart_" plus the character key. Each such
	/// key must exist there, or the lookup throws. The same loop adds up the values, which are then
	/// sent as total_heart.
	/// </summary>
	public void rankingReloadButtonCallback() {

		SingletonMonoBehaviour<AudioManager>.Instance.PlaySE("click_1");

		int totalHeart = 0;
		foreach (KeyValuePair<string, ObscuredInt>kvp in Singleton.characterHeartDictionary) {
			totalHeart += kvp.Value;
			SingletonMonoBehaviour<RankingManager>.Instance.ReportScore (Config.RANKINGY_KEY_ORG_DICT ["character_heart_" + kvp.Key], kvp.Value);
		}
		SingletonMonoBehaviour<RankingManager>.Instance.ReportScore (Config.RankingType.total_fish, Singleton.totalFishLong);
		SingletonMonoBehaviour<RankingManager>.Instance.ReportScore (Config.RankingType.total_heart, totalHeart);
	}

	public void achievementCloseButtonCallback() {

		SingletonMonoBehaviour<AudioManager>.Instance.PlaySE("click_1");

		achievePanelGameObject.SetActive (false);
		achieveHeaderGameObject.SetActive (false);
		achieveFooterGameObject.SetActive (false);
	}

	/// <summary>
	/// No click sound is played here; tabAchievementButtonCallback plays it while it builds the
	/// "all" tab.
	/// </summary>
	public void achievementButtonCallback() {

		achievePanelGameObject.SetActive (true);
		achieveHeaderGameObject.SetActive (true);
		achieveFooterGameObject.SetActive (true);

		tabAchievementButtonCallback ("all");
	}

	/// <summary>
	/// The loading panel stays up until getPointWindowFunction hides it with the result.
	/// </summary>
	public void compensationButtonCallback() {

		loadingPanelGameObject.SetActive (true);
		StartCoroutine (getPointRequest ());
	}

	/// <summary>
	/// Posts the stored user ID. A network error shows "error(&lt;message&gt;)". Otherwise a reply
	/// containing "ok:" is read as a dictionary with that marker removed, and any other reply is
	/// read with "ng:" removed.
	/// </summary>
	IEnumerator getPointRequest()
	{
		string url = "https://www.catstudio.example/api/soc/index.php";
		WWWForm form = new WWWForm();
		form.AddField("id", ObscuredPrefs.GetString("userId"));
		using (WWW www = new WWW(url, form))
		{
			yield return www;
			if (!string.IsNullOrEmpty(www.error))
			{
				getPointWindowFunction("error(" + www.error+")");
				yield break;
			}

			Dictionary<string, ObscuredString> subDict;
			if (www.text.IndexOf("ok:") > -1) {
				subDict = Singleton.readJsonDataToDictionaryStringFunction (www.text.Replace ("ok:", string.Empty));
				// Missing keys get null so that the next lookups do not throw; null, empty and the
				// text "null" are then all turned into "0" for the message.
				if (!subDict.ContainsKey ("amount")) subDict ["amount"] = null;
				if (!subDict.ContainsKey ("limit")) subDict ["limit"] = null;
				Debug.Log(subDict["amount"] == string.Empty);
				if (subDict["amount"] == "null" || subDict["amount"] == null || subDict["amount"] == string.Empty) {
					subDict["amount"] = "0";
				}
				if (subDict["limit"] == "null" || subDict["limit"] == null || subDict["limit"] == string.Empty) {
					subDict["limit"] = "0";
				}
				getPointWindowFunction (string.Format (ScriptLocalization.Get ("ui/setting/compensation/ok"), subDict ["amount"], subDict ["limit"]));
			} else {
				subDict = Singleton.readJsonDataToDictionaryStringFunction (www.text.Replace ("ng:", string.Empty));
				// A failure reply must contain a "data" entry, whose value picks the localized
				// message under "ui/setting/compensation/".
				getPointWindowFunction (ScriptLocalization.Get ("ui/setting/compensation/" + subDict ["data"]));
			}
		}
	}

	/// <summary>
	/// Swaps the loading panel for the shared message window and plays its opening animation.
	/// </summary>
	void getPointWindowFunction(string str = "") {
		windowPanelGameObject.SetActive (true);
		loadingPanelGameObject.SetActive (false);
		windowPanelGameObject.transform.Find ("window").Find ("Text").GetComponent<Text> ().text = str;
		Singleton.openWindowAnimationFunction (windowPanelGameObject.transform.Find ("window").gameObject);
	}

	public void getPointWindowOkButtonCallback() {
		windowPanelGameObject.SetActive (false);
	}

	/// <summary>
	/// Rebuilds the achievement list for one tab: "all", "clear" (cleared only) or "notClear" (not
	/// cleared only). The tab buttons under tabButtonPanel must be named after these modes. The
	/// clicked tab is made non-interactive and blue, and the others return to grey.
	/// </summary>
	public void tabAchievementButtonCallback(string mode) {

		SingletonMonoBehaviour<AudioManager>.Instance.PlaySE("click_1");

		foreach (Transform child in achieveFooterGameObject.transform.Find("tabButtonPanel")) {
			child.GetComponent<Button>().interactable = true;
			child.Find("Text").GetComponent<Text>().color = new Color(146.0f/255,146.0f/255, 146.0f/255);
		}

		Button selectButton = achieveFooterGameObject.transform.Find("tabButtonPanel").Find(mode).GetComponent<Button>();
		selectButton.interactable = false;
		selectButton.transform.Find("Text").GetComponent<Text>().color = new Color(52.0f/255, 120.0f/255, 246.0f/255);

		// Destroy only takes effect at the end of the frame, so old rows are still children while
		// the new ones are added.
		foreach (Transform child in achieveContentsGameObject.transform) {
			Destroy (child.gameObject);
		}

		int lineCount = 0;
		int clearCount = 0;
		// Each term's fourth path segment (index 3) holds the achievement id, either "name" or
		// "name=threshold". The comma-separated cat list comes from the "info/cat_list" term.
		List<string> keyList = LocalizationManager.GetTermsList("ui/achievement/name");
		string[] catList = ScriptLocalization.Get ("info/cat_list").Split(","[0]);
		for (int i = 0; i < (keyList.Count); i++) {

			if (keyList [i].IndexOf ("meet_character") > -1
			    || keyList [i].IndexOf ("clear_character") > -1 
			    || keyList [i].IndexOf ("fish_character") > -1
				|| keyList [i].IndexOf ("bowl_character") > -1
				|| keyList [i].IndexOf ("exchange_character") > -1) {

				// Per-character terms get one row for each cat in the list.
				for (int j = 0; j < (catList.Length); j++) {

					GameObject prefab = Instantiate(Resources.Load("Prefabs/UI/thumbnailAchievementButton")) as GameObject ;
					prefab.name = keyList[i];
					prefab.transform.parent = achieveContentsGameObject.transform;
					prefab.transform.localScale = new Vector3(1.0f,1.0f, 1.0f);
					prefab.transform.localPosition = new Vector3(0.0f, 0.0f, 0.0f);

					prefab.transform.Find ("nameText").GetComponent<Text>().text = string.Format(ScriptLocalization.Get (keyList[i]),ScriptLocalization.Get ("cat_"+catList[j]+"/name"));

					string id = string.Empty;
					string iconType = "0";
					// These four kinds are one-off: the row shows "0/1" and its id is the name
					// plus "=" and the cat, for example meet_character=<cat>. Each kind has a
					// fixed icon number.
					if (keyList [i].IndexOf ("meet_character") > -1
						|| keyList [i].IndexOf ("clear_character") > -1
						|| keyList [i].IndexOf ("bowl_character") > -1
						|| keyList [i].IndexOf ("exchange_character") > -1
						) {

						if (keyList [i].IndexOf ("meet_character") > -1) {
							iconType = "0";
						} else if (keyList [i].IndexOf ("clear_character") > -1) {
							iconType = "2";
						} else if (keyList [i].IndexOf ("bowl_character") > -1) {
							iconType = "3";
						} else if (keyList [i].IndexOf ("exchange_character") > -1) {
							iconType = "4";
						}

						prefab.transform.Find ("nameSubText").GetComponent<Text>().text = string.Format(ScriptLocalization.Get (keyList[i]),ScriptLocalization.Get ("cat_"+catList[j]+"/name"));
						prefab.transform.Find ("moreText").GetComponent<Text>().text = "0/1";

						id = keyList [i].Split ("/"[0]) [3].Split ("="[0]) [0] + "=" + catList [j];
					} else {
						// Counted per-cat achievements read the count from checkAchieveFunction, show
						// the icon of the row's own tier and use the id "name=cat=threshold".
						string[] data = Singleton.checkAchieveFunction (keyList [i].Split ("/" [0]) [3].Split ("=" [0]) [0] + "=" + catList [j]).GetDecrypted ().Split (","[0]);
						// The icon tier is the number after the first "=" in the whole key, halved
						// with integer division: 3 gives 1 and 4 gives 2.
						iconType = (int.Parse (keyList [i].Split ("=" [0]) [1]) / 2).ToString ();
						prefab.transform.Find ("nameSubText").GetComponent<Text> ().text = string.Format (ScriptLocalization.Get ("ui/achievement/list/" + keyList [i].Split ("/" [0]) [3].Split ("=" [0]) [0]), ScriptLocalization.Get ("cat_" + catList [j] + "/name"), Singleton.ACHIEVE_CONDITION_DICT [keyList [i].Split ("/" [0]) [3]]);
						prefab.transform.Find ("moreText").GetComponent<Text> ().text = data [0] + "/" + Singleton.ACHIEVE_CONDITION_DICT [keyList [i].Split ("/" [0]) [3]];
					
						id = keyList [i].Split ("/" [0]) [3].Split ("=" [0]) [0] + "=" + catList [j] + "=" + keyList [i].Split ("/" [0]) [3].Split ("=" [0]) [1];
					}

					// Only a stored value of exactly 1 counts as cleared. Cleared rows get the
					// tier icon and a share button; rows not cleared show "???" and the empty
					// icon.
					if (ObscuredPrefs.GetInt (id) == 1) {
						prefab.transform.Find("maskImage").Find("Image").GetComponent<SVGImporter.SVGImage>().vectorGraphics = Resources.Load("SVG/ui/ui_achieve_icon_"+iconType) as SVGImporter.SVGAsset;
						prefab.transform.Find("friendImage").gameObject.SetActive (true);
						prefab.transform.Find("moreText").gameObject.SetActive (false);
						// The listener captures the row and reads its nameText when clicked, which
						// on a cleared row is the formatted achievement name.
						prefab.transform.Find("friendImage").GetComponent<Button>().onClick.AddListener(() => shareButtonCallback(prefab.transform.Find ("nameText").GetComponent<Text>().text));
						clearCount++;

						// A filtered-out row is still built, counted in clearCount and then
						// destroyed. The decrement here cancels the lineCount++ below, so
						// lineCount counts only the rows kept.
						if (mode == "notClear") {
							Destroy (prefab);
							lineCount--;
						}
					} else {
						prefab.transform.Find ("nameText").GetComponent<Text>().text = "???";
						prefab.transform.Find("maskImage").Find("Image").GetComponent<SVGImporter.SVGImage>().vectorGraphics = Resources.Load("SVG/ui/ui_achieve_icon_empty") as SVGImporter.SVGAsset;
						prefab.transform.Find("friendImage").gameObject.SetActive (false);
						prefab.transform.Find("moreText").gameObject.SetActive (true);

						if (mode == "clear") {
							Destroy (prefab);
							lineCount--;
						}
					}

					lineCount++;
				}
			} else if (Singleton.ACHIEVE_CONDITION_DICT.ContainsKey (keyList [i].Split ("/" [0]) [3])) {
				// Per-user counters are counted under their plain name. The row is stored
				// under the plain "name=threshold" id.
				string[] data = Singleton.checkAchieveFunction (keyList [i].Split ("/" [0]) [3].Split ("=" [0]) [0]).GetDecrypted().Split(","[0]);
				// The threshold sets the icon tier: 1 or less gives 0, 2 gives 1, and 3 or more
				// gives 2.
				int iconType = int.Parse(keyList [i].Split("="[0])[1]);
				if (iconType <= 1) {
					iconType = 0;
				} else if (iconType <= 2) {
					iconType = 1;
				} else {
					iconType = 2;
				}

				GameObject prefab = Instantiate(Resources.Load("Prefabs/UI/thumbnailAchievementButton")) as GameObject ;
				prefab.name = keyList[i];
				prefab.transform.parent = achieveContentsGameObject.transform;
				prefab.transform.localScale = new Vector3(1.0f,1.0f, 1.0f);
				prefab.transform.localPosition = new Vector3(0.0f, 0.0f, 0.0f);
				prefab.transform.Find("maskImage").Find("Image").GetComponent<SVGImporter.SVGImage>().vectorGraphics = Resources.Load("SVG/ui/ui_achieve_icon_empty") as SVGImporter.SVGAsset;
				prefab.transform.Find ("nameText").GetComponent<Text>().text = ScriptLocalization.Get (keyList[i]);
				prefab.transform.Find ("nameSubText").GetComponent<Text>().text = string.Format(ScriptLocalization.Get ("ui/achievement/list/"+keyList[i].Split("/"[0])[3].Split("="[0])[0]),Singleton.ACHIEVE_CONDITION_DICT[keyList[i].Split("/"[0])[3]]);
				prefab.transform.Find ("moreText").GetComponent<Text>().text = data[0] + "/" + Singleton.ACHIEVE_CONDITION_DICT[keyList[i].Split("/"[0])[3]];
				// Cleared state is read from the id segment itself, for example "name=threshold".
				if (ObscuredPrefs.GetInt(keyList[i].Split("/"[0])[3]) == 1) {
					prefab.transform.Find("maskImage").Find("Image").GetComponent<SVGImporter.SVGImage>().vectorGraphics = Resources.Load("SVG/ui/ui_achieve_icon_"+iconType) as SVGImporter.SVGAsset;
					prefab.transform.Find("friendImage").gameObject.SetActive (true);
					prefab.transform.Find("moreText").gameObject.SetActive (false);
					prefab.transform.Find("friendImage").GetComponent<Button>().onClick.AddListener(() => shareButtonCallback(prefab.transform.Find ("nameText").GetComponent<Text>().text));
					clearCount++;

					if (mode == "notClear") {
						Destroy (prefab);
						lineCount--;
					}
				} else {
					prefab.transform.Find ("nameText").GetComponent<Text>().text = "???";
					prefab.transform.Find("maskImage").Find("Image").GetComponent<SVGImporter.SVGImage>().vectorGraphics = Resources.Load("SVG/ui/ui_achieve_icon_empty") as SVGImporter.SVGAsset;
					prefab.transform.Find("friendImage").gameObject.SetActive (false);
					prefab.transform.Find("moreText").gameObject.SetActive (true);

					if (mode == "clear") {
						Destroy (prefab);
						lineCount--;
					}
				}
				lineCount++;
			}

		}

		// Each kept row adds 41 units of content height, so 12 rows give 492.
		achieveContentsGameObject.GetComponent<RectTransform>().sizeDelta = new Vector2 ( achieveContentsGameObject.GetComponent<RectTransform>().sizeDelta.x ,41*lineCount);

		// clearCount counts cleared rows in every mode, but the percentage is only shown on the
		// "all" tab, where lineCount is the total. For example, 9 of 40 gives floor(22.5) = 22%.
		int clearPercentage = (int)Mathf.Floor ((float)clearCount / (float)lineCount * 100.0f);
		achieveHeaderGameObject.transform.Find ("subText").GetComponent<Text>().text = clearPercentage.ToString() + "%";
		if (mode != "all") {
			achieveHeaderGameObject.transform.Find ("subText").GetComponent<Text>().text = string.Empty;
		}

		// Resets the scroll content to the top so that a newly picked tab starts at its first row.
		achieveContentsGameObject.transform.localPosition = new Vector2(achieveContentsGameObject.transform.localPosition.x, 0);

		if (lineCount > 0) {
			achievePanelGameObject.transform.Find ("emptyText").gameObject.SetActive (false);
		} else {
			achievePanelGameObject.transform.Find ("emptyText").gameObject.SetActive (true);
		}
	}

	public void shareButtonCallback(string str) {

		SingletonMonoBehaviour<AudioManager>.Instance.PlaySE("click_1");

		// The localized "ui/achievement/sns" format takes the achievement name, the hashtag and
		// the share link. The message is then passed to the native share sheet.
		string message = string.Format (ScriptLocalization.Get ("ui/achievement/sns"), str , ScriptLocalization.Get ("ui/common/hashtag"), ScriptLocalization.Get ("info/share_url"));
		SocialConnector.SocialConnector.Share(message);
	}

	public void cloudCancelButtonCallback() {
		idWindowPanelGameObject.SetActive (false);
	}

	/// <summary>
	/// Loads using whatever ID is in the field; the ID window prepared by cloudNewButtonCallback
	/// has an editable field and an OK button.
	/// </summary>
	public void cloudOkButtonCallback() {
		loadingPanelGameObject.SetActive (true);
		StartCoroutine (loadCloudDataFunction ());
	}

	public void cloudMailButtonCallback() {
		// Both the subject and the body are URL-escaped with spaces as %20, which mail apps read
		// (a form's + would show as is), and the body includes the user ID for the transfer.
		Application.OpenURL ("mailto:?subject=" + WWW.EscapeURL (string.Format(ScriptLocalization.Get ("ui/setting/cloud/mail_title"),ScriptLocalization.Get ("info/app_name_full"))).Replace ("+", "%20") + "&body=" + WWW.EscapeURL (string.Format(ScriptLocalization.Get ("ui/setting/cloud/mail_script"), ScriptLocalization.Get ("info/app_name_full"),ObscuredPrefs.GetString("userId"))).Replace ("+", "%20"));
	}

	/// <summary>
	/// Sets the ID window up for typing an ID to load from: the field is empty and editable, only
	/// the OK button of the panel is shown, and the choice buttons are hidden.
	/// </summary>
	public void cloudNewButtonCallback() {
		idWindowPanelGameObject.transform.Find ("window").Find ("Text").GetComponent<Text>().text = ScriptLocalization.Get ("ui/setting/cloud/new_info");
		idWindowPanelGameObject.transform.Find ("window").Find ("InputField").GetComponent<InputField>().text = string.Empty;
		idWindowPanelGameObject.transform.Find ("window").Find ("InputField").GetComponent<InputField>().interactable = true;
		idWindowPanelGameObject.transform.Find ("window").Find ("InputField").gameObject.SetActive (true);
		idWindowPanelGameObject.transform.Find ("window").Find ("buttonPanel").gameObject.SetActive (true);
		idWindowPanelGameObject.transform.Find ("window").Find ("cancelButton").gameObject.SetActive (false);
		idWindowPanelGameObject.transform.Find ("window").Find ("oldButton").gameObject.SetActive (false);
		idWindowPanelGameObject.transform.Find ("window").Find ("newButton").gameObject.SetActive (false);
		idWindowPanelGameObject.transform.Find ("window").Find ("buttonPanel").Find ("okButton").gameObject.SetActive (true);
		idWindowPanelGameObject.transform.Find ("window").Find ("buttonPanel").Find ("mailButton").gameObject.SetActive (false);
	}

	/// <summary>
	/// Saves current data first; only after the server answers "OK" does the ID window show the ID
	/// to note down.
	/// </summary>
	public void cloudOldButtonCallback() {
		loadingPanelGameObject.SetActive (true);
		StartCoroutine (saveCloudDataFunction ());
	}

	/// <summary>
	/// Serializes Singleton.getCloudClassFunction() with JsonUtility and posts it with mode "save"
	/// and key "soc" under the stored user ID. Any reply other than exactly "OK" goes to
	/// setCloudError as an error.
	/// </summary>
	IEnumerator saveCloudDataFunction() {

		Singleton.CloudClass cloudClass = Singleton.getCloudClassFunction ();

		Debug.Log (JsonUtility.ToJson (cloudClass));

		string url = "https://www.catstudio.example/api/cloud/index.php";
		WWWForm form = new WWWForm();
		form.AddField("mode" , "save");
		form.AddField("key" , "soc");
		form.AddField("id", ObscuredPrefs.GetString("userId"));
		form.AddField("json", JsonUtility.ToJson (cloudClass));
		using (WWW www = new WWW(url, form))
		{
			yield return www;
			if (!string.IsNullOrEmpty(www.error))
			{
				setCloudError(www.error);
				yield break;
			}
			if (www.text != "OK"){
				setCloudError(www.text);
				yield break;
			}
			loadingPanelGameObject.SetActive (false);

			// On success the window shows the user's own ID read-only, with the mail button in
			// place of OK so that the ID can be sent by mail.
			idWindowPanelGameObject.transform.Find ("window").Find ("Text").GetComponent<Text>().text = ScriptLocalization.Get ("ui/setting/cloud/old_info");
			idWindowPanelGameObject.transform.Find ("window").Find ("InputField").GetComponent<InputField>().text = ObscuredPrefs.GetString("userId");
			idWindowPanelGameObject.transform.Find ("window").Find ("InputField").GetComponent<InputField>().interactable = false;
			idWindowPanelGameObject.transform.Find ("window").Find ("InputField").gameObject.SetActive (true);
			idWindowPanelGameObject.transform.Find ("window").Find ("buttonPanel").gameObject.SetActive (true);
			idWindowPanelGameObject.transform.Find ("window").Find ("cancelButton").gameObject.SetActive (false);
			idWindowPanelGameObject.transform.Find ("window").Find ("oldButton").gameObject.SetActive (false);
			idWindowPanelGameObject.transform.Find ("window").Find ("newButton").gameObject.SetActive (false);
			idWindowPanelGameObject.transform.Find ("window").Find ("buttonPanel").Find ("okButton").gameObject.SetActive (false);
			idWindowPanelGameObject.transform.Find ("window").Find ("buttonPanel").Find ("mailButton").gameObject.SetActive (true);
		}
	}

	/// <summary>
	/// Normalizes the typed ID before posting: ASCII hyphens and "ー" marks are removed, then
	/// hyphens are put back after the 6th and 10th characters. For example, 15 characters
	/// "abcdefghijklmno" become "abcdef-ghij-klmno"; fewer than 6 characters are left as typed.
	/// </summary>
	IEnumerator loadCloudDataFunction() {

		string loadUserId = idWindowPanelGameObject.transform.Find ("window").Find ("InputField").GetComponent<InputField>().text;
		loadUserId = loadUserId.Replace ("-", string.Empty).Replace ("ー", string.Empty);

		Debug.Log (loadUserId.Length);

		if (loadUserId.Length >= 6) {
			loadUserId = loadUserId.Insert (6, "-");
		}
		// The first insert has already made the string one longer, so position 11 is after the
		// 10th original character.
		if (loadUserId.Length >= 11) {
			loadUserId = loadUserId.Insert (11, "-");
		}

		Debug.Log (loadUserId);

		string url = "https://www.catstudio.example/api/cloud/index.php";
		WWWForm form = new WWWForm();
		form.AddField ("mode", "load");
		form.AddField ("key", "soc");
		form.AddField ("id", loadUserId);
		using (WWW www = new WWW(url, form))
		{
			yield return www;
			if (!string.IsNullOrEmpty(www.error))
			{
				setCloudError(www.error);
				yield break;
			}
			// As with saving, only an exact "OK" reply counts as success.
			if (www.text != "OK"){
				setCloudError(www.text);
				yield break;
			}

			// On success the ID window closes, and the shared window shows the message stored
			// under "ui/error/open_bottle".
			loadingPanelGameObject.SetActive (false);
			idWindowPanelGameObject.SetActive (false);
			windowPanelGameObject.SetActive (true);
			windowPanelGameObject.transform.Find ("window").Find ("Text").GetComponent<Text>().text = ScriptLocalization.Get ("ui/error/open_bottle");
			Singleton.openWindowAnimationFunction (windowPanelGameObject.transform.Find ("window").gameObject);
		}
	}

	/// <summary>
	/// Picks the message: "not found" or any text containing "404 Not Found" shows the open_bottle
	/// term, and any other error is used as the term suffix under "ui/error/". The raw error is
	/// added in brackets in both cases. It also hides the loading and ID windows, so one failure
	/// cleans up both cloud flows.
	/// </summary>
	void setCloudError(string error = "") {
		windowPanelGameObject.SetActive (true);
		if (error == "not found" || error.IndexOf ("404 Not Found") > -1) {
			windowPanelGameObject.transform.Find ("window").Find ("Text").GetComponent<Text> ().text = ScriptLocalization.Get ("ui/error/open_bottle") + "\n[" + error+"]";
		} else {
			windowPanelGameObject.transform.Find ("window").Find ("Text").GetComponent<Text> ().text = ScriptLocalization.Get ("ui/error/" + error) + "\n[" + error + "]";
		}
		loadingPanelGameObject.SetActive (false);
		idWindowPanelGameObject.SetActive (false);
		Singleton.openWindowAnimationFunction (windowPanelGameObject.transform.Find ("window").gameObject);
	}
}
