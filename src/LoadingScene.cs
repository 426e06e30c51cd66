/*
 * Runs the startup loading scene. On a first launch it seeds default preferences and picks a
 * companion cat, then tops up the companion list to match the player level. After a short delay it
 * decides where to go next: a pending story id loads or downloads that story and opens StoryScene;
 * otherwise it goes to IndexScene, first showing the 28-day daily bonus panel when the calendar
 * day has advanced. On the bonus path the IndexScene load starts with activation withheld and is
 * only released when the bonus button's exit animation finishes. Errors open a window whose OK
 * button returns to IndexScene.
 */
using UnityEngine;
using System;
using System.Collections;
using System.IO;
using System.IO.IsolatedStorage;
using CodeStage.AntiCheat.ObscuredTypes;
using System.Linq;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine.SceneManagement;



using I2.Loc;
using UnityEngine.UI;
using TMPro;
using SVGImporter;



public class LoadingScene : MonoBehaviour {
	
	public GameObject contentsLoadPanelGameObject;
	public GameObject bonusPanelGameObject;
	public GameObject windowPanelGameObject;

	bool urlSchemeBool = false;

	public GameObject todayBonusGameObject;

	// パスワード文字の定義
	private const string PASSWORD_CHARS = "0123456789";

	/// <summary>
	/// Clears the flag that Awake raised, so loadingBool is true only while this scene object
	/// exists.
	/// </summary>
	void OnDestroy() {
		Singleton.loadingBool = false;
	}

	void Awake () {
		
		Application.targetFrameRate = 30;		
		Singleton.shopModeString = "";
		
		Singleton.loadingBool = true;

		// スキップ使用
		Singleton.skipOpBool = false;
		
		// Comma-separated cat ids from localization, used both for the first-run companion pick
		// and for the level-based top-up below.
		string[] comeCatList = ScriptLocalization.Get ("info/cat_list").Split(',');

		// firstRun is only set to 1 later, in startLoadingFunction, so these defaults are written
		// on every launch until that method has run once.
		if (ObscuredPrefs.GetInt("firstRun") != 1) {

			// 最初の起動だった場合は、OSの言語設定から言語を選択する
			if(LocalizationManager.HasLanguage(Application.systemLanguage.ToString()) == true) {
				// Uses the OS language when localization has a language of that exact name,
				// otherwise falls back to English.
				LocalizationManager.CurrentLanguage = Application.systemLanguage.ToString();
			} else {
				LocalizationManager.CurrentLanguage = "English";
			}
			ObscuredPrefs.SetString("language", "auto");
			ObscuredPrefs.Save();

			ObscuredPrefs.SetString("clockModeString", "timer");

			ObscuredPrefs.SetInt("bonusDateInt", 1);

			ObscuredPrefs.SetString("mainCharacterKey", "kurota");


			ObscuredPrefs.SetString("fishKeyStringList", "sardine,saury,fish,fish,fish,fish,fish,fish");


			// ユーザーID(教育支援事業向け)
			ObscuredPrefs.SetString("userId", DateTime.Now.ToString("yyMMdd-HHmm-") + GeneratePassword(4));


			// 仲間の猫
			string tempCatString = string.Empty;
			// Redraws until the pick differs from "kurota", which already heads the list; the list
			// must hold at least one other id or this loop cannot end.
			do {
				tempCatString = comeCatList[UnityEngine.Random.Range(0, comeCatList.Length)];
			} while (tempCatString == "kurota");

			ObscuredPrefs.SetString("comeCatList", "kurota," + tempCatString);

			// タイマー初期値(45:00)
			ObscuredPrefs.SetInt("timerWork", 45*60);
			ObscuredPrefs.SetInt("timerBreak", 15*60);

			ObscuredPrefs.Save();
		}
		
		// 図鑑辞書の初期化は最初だけ行う
		if (Singleton.initDictionaryBool == false) {
			Singleton.initDictionaryFunction();
			Singleton.initDictionaryBool = true;
		}


		// レベルに応じた仲間を入手
		List<string> subList = new List<string>();
		subList.AddRange(ObscuredPrefs.GetString("comeCatList").Split(','));
		// The list starts as kurota plus one cat, so Count - 2 is the number gained since then.
		// For example, at level 3 with "kurota,mike" the loop runs 3 - 0 = 3 times and the list
		// grows to five, unless no unowned cats remain.
		if (Singleton.playerLevelInt > subList.Count - 2 && subList.Count < comeCatList.Length) {
			// 500円不具合対応
			// 1回だけやればOKだが、レベルが足りない場合には複数回やる

			for (int i = 0; i < Singleton.playerLevelInt - (subList.Count - 2) ; i++) {
				List<string> dataList = new List<string>();
				List<string> getCatList = new List<string>();
				// Re-reads the stored list on each pass because the previous pass appended to it,
				// so later picks never repeat an owned cat.
				getCatList.AddRange(ObscuredPrefs.GetString("comeCatList").Split(','));
				for (int j = 0; j < comeCatList.Length; j++) {
					if (!getCatList.Contains(comeCatList[j])) {
						dataList.Add(comeCatList[j]);
					}
				}
				// When every listed cat is already owned, the pass adds nothing.
				if (dataList.Count > 0) {

					ObscuredPrefs.SetString("comeCatList", ObscuredPrefs.GetString("comeCatList") + "," + dataList [UnityEngine.Random.Range (0, dataList.Count)]);
				}
			}


			ObscuredPrefs.Save();
		}
		
			
	}
	


	/****************************************
	 * 
	 * 
	 * 
	 * Daily Bonus
	 */


	void endBonusAnimationFunction() {
		// Runs from the iTween oncomplete of the get button's rise in initDailyBonusFunction;
		// todayBonusGameObject is the current day's cell, which then pulses indefinitely.
		bonusPanelGameObject.transform.Find ("getFullButton").gameObject.SetActive(true);

		iTween.ScaleTo(todayBonusGameObject, iTween.Hash("x", 1.1f, "y", 1.1f, "z", 1.1f, "easeType",  "easeInOutQuad", "delay", 0f, "time", 0.4f, "isLocal", true, "loopType", "pingPong"));
	}

	void gotoIndexFunction() {
		// Releases the IndexScene load that startLoadingFunction began without activation on the
		// bonus path.
		SingletonMonoBehaviour<FadeManager>.Instance.async.allowSceneActivation = true;
	}

	void endDailyBonusFunction() {
		contentsLoadPanelGameObject.transform.Find("titleImage").gameObject.SetActive(true);
		contentsLoadPanelGameObject.transform.Find ("titleImage").localScale = new Vector3(0,0,0);
		iTween.ScaleTo(contentsLoadPanelGameObject.transform.Find("titleImage").gameObject, iTween.Hash("x", 1, "y", 1, "z", 1, "easeType",  "easeOutQuad", "delay", 0.6f, "time", 0.4f, "isLocal", true));

		// Both buttons are disabled first so a second press cannot restart the exit animation.
		bonusPanelGameObject.transform.Find ("getButton").GetComponent<Button>().interactable = false;
		bonusPanelGameObject.transform.Find ("getFullButton").GetComponent<Button>().interactable = false;

		iTween.MoveTo(bonusPanelGameObject.transform.Find("getButton").gameObject, iTween.Hash("y", -162, "easeType",  "easeOutQuad", "delay", 0f, "time", 0.6f, "isLocal", true));
		iTween.MoveTo(bonusPanelGameObject.transform.Find("fishImage").gameObject, iTween.Hash("y", bonusPanelGameObject.transform.Find("fishImage").localPosition.y+98, "easeType",  "easeInCubic", "delay", 0f, "time", 1f, "isLocal", true));
		// The title's 1 s rise is the longest tween here, so its completion is what finally lets
		// the scene switch.
		iTween.MoveTo(bonusPanelGameObject.transform.Find("titleImage").gameObject, iTween.Hash("y", bonusPanelGameObject.transform.Find("titleImage").localPosition.y+98, "easeType",  "easeInQuad", "delay", 0f, "time", 1f, "isLocal", true, "oncompletetarget", gameObject, "oncomplete", "gotoIndexFunction"));


		foreach(Transform childTransform in bonusPanelGameObject.transform.Find("datePanel")) {
			iTween.ScaleTo(childTransform.gameObject, iTween.Hash("x", 0, "y", 0, "z", 0, "easeType",  "easeInBack", "delay", 0f, "time", 0.6f, "isLocal", true));
		}


	}

	
	void initDailyBonusFunction() {

		// Each title child gets an integer offset from -6 to 5 and ping-pongs to its mirror, e.g.
		// y = 4 oscillates between 4 and -4.
		foreach(Transform childTransform in bonusPanelGameObject.transform.Find("titleImage")) {
			childTransform.transform.localPosition = new Vector3(0, UnityEngine.Random.Range(-6, 6), 0);			
			iTween.MoveTo(childTransform.gameObject, iTween.Hash("y", childTransform.transform.localPosition.y * -1, "easeType",  "easeInOutQuad", "delay", 0f, "time", UnityEngine.Random.Range(2.5f, 4f), "isLocal", true, "loopType", "pingPong"));		
		}
		
		
		
		// The button rises 32 units only after the 1.4 s fish and title drops finish, then calls
		// endBonusAnimationFunction.
		iTween.MoveTo(bonusPanelGameObject.transform.Find("getButton").gameObject, iTween.Hash("y", -162+32, "easeType",  "easeOutQuad", "delay", 1.4f, "time", 0.2f, "isLocal", true, "oncompletetarget", gameObject, "oncomplete", "endBonusAnimationFunction"));


		
		// fish
		bonusPanelGameObject.transform.Find ("fishImage").localPosition = new Vector3(0,
		                                                                              bonusPanelGameObject.transform.Find ("fishImage").localPosition.y + 98,
		                                                                              0);
		// The fish starts 98 units above its place and slides down to y = 82;
		// endDailyBonusFunction later lifts it by 98 again.
		iTween.MoveTo(bonusPanelGameObject.transform.Find("fishImage").gameObject, iTween.Hash("y", 82, "easeType",  "easeOutCubic", "delay", 0f, "time", 1.4f, "isLocal", true));

		
		
		// title
		bonusPanelGameObject.transform.Find ("titleImage").localPosition = new Vector3(0,
		                                                                               bonusPanelGameObject.transform.Find ("titleImage").localPosition.y + 98,
		                                                                               0);
		iTween.MoveTo(bonusPanelGameObject.transform.Find("titleImage").gameObject, iTween.Hash("y", 82+60, "easeType",  "easeOutQuad", "delay", 0f, "time", 1.4f, "isLocal", true));
		
		
		
		// Hidden while the bonus panel is shown; endDailyBonusFunction scales it back in.
		contentsLoadPanelGameObject.transform.Find("titleImage").gameObject.SetActive(false);
		
		
		
		
		
		
		// Day within the 28-day cycle, seeded to 1 on first run and advanced at the end of this
		// method.
		int doDateInt = ObscuredPrefs.GetInt ("bonusDateInt");
		
		
		
		
		
		
		bonusPanelGameObject.SetActive(true);
		
		
		
		
		
		
		// The four fish ids written by setFishKeyListFunction, consumed in order by days 7, 14, 21
		// and 28.
		string[] fishList = ObscuredPrefs.GetString ("bonusFishListString").Split (',');
		
		
		
		
		
		
		int fIndexInt = 0;
		
		// Cells are named by day and scale in staggered by 0.05 s per day, so day 28 starts after
		// 1.4 s.
		for(int i = 1; i <= 28; i++) {
			
			GameObject canvasCell =  Instantiate(Resources.Load ("Prefabs/UI/bonusImage")) as GameObject;
			
			
			canvasCell.name = i.ToString();
			canvasCell.transform.parent = bonusPanelGameObject.transform.Find("datePanel");
			canvasCell.transform.localScale = new Vector3(0,0,0);
			canvasCell.transform.localPosition = new Vector3(0,0,0);
			
			
			// アニメーションをかっこよく
			iTween.ScaleTo(canvasCell.gameObject, iTween.Hash("x", 1, "y", 1, "z", 1, "easeType",  "easeOutBack", "delay", 0.05f*i, "time", 0.4f, "isLocal", true));
						
			
			
			
			
			canvasCell.transform.Find ("dateTextMesh").GetComponent<TextMeshProUGUI> ().text = i.ToString ();
			
			string fishKeyString = "fish";
			
			
			
			// Weekly cells hide the amount and award one special fish; fIndexInt walks fishList
			// from 0 to 3. Other days give 50 of the plain "fish" key on days 1 to 14 and 100 from
			// day 15.
			if( i == 7 || i == 14 || i == 21 || i == 28) {
				
				canvasCell.transform.Find("numberTextMesh").gameObject.SetActive(false);
				canvasCell.transform.Find("lineImage").gameObject.SetActive(true);
				
				canvasCell.transform.Find("lineImage").GetComponent<SVGImage>().color = new Color32(
					(byte)255, 
					(byte)255,
					(byte)255,
					(byte)255);
				
				canvasCell.transform.Find("dateTextMesh").GetComponent<TextMeshProUGUI> ().color = new Color32(
					(byte)255, 
					(byte)255,
					(byte)255,
					(byte)255);
				
				canvasCell.GetComponent<SVGImage>().color = new Color32(
					(byte)202, 
					(byte)233,
					(byte)237,
					(byte)130);
				
				canvasCell.transform.Find("numberTextMesh").GetComponent<TextMeshProUGUI> ().text = "1";
				
				fishKeyString = fishList[fIndexInt];
				fIndexInt++;

				canvasCell.transform.Find("fishImage").GetComponent<SVGImporter.SVGImage>().vectorGraphics = Resources.Load("SVG/fish/" + fishKeyString) as SVGAsset;
				
				
				
				
				
			} else if( i <= 14) {
				
				canvasCell.transform.Find("numberTextMesh").GetComponent<TextMeshProUGUI> ().text = "50";

				
			} else {
				
				canvasCell.transform.Find("numberTextMesh").GetComponent<TextMeshProUGUI> ().text = "100"; 
			}
			
			
			
			
			
			// Earlier days show a check mark; only the current day is highlighted and credited.
			if(i < doDateInt) {

				canvasCell.transform.Find("fishImage").gameObject.SetActive(false);
				canvasCell.transform.Find("numberTextMesh").gameObject.SetActive(false);
				canvasCell.transform.Find("checkImage").gameObject.SetActive(true);
				
			} else if(i == doDateInt) {
				
				// ボーナス付与アニメーション

				
				todayBonusGameObject = canvasCell;
				
				canvasCell.transform.Find("lineImage").gameObject.SetActive(true);
				
				canvasCell.transform.Find("lineImage").GetComponent<SVGImage>().color = new Color32(
					(byte)88, 
					(byte)183,
					(byte)207,
					(byte)255);
				
				
				// The reward amount is read back from the cell text, e.g. day 10 gives "50" of
				// "fish", and day 14 gives "1" of fishList[1].
				string number = canvasCell.transform.Find ("numberTextMesh").GetComponent<TextMeshProUGUI> ().text;
				
				bonusPanelGameObject.transform.Find("fishImage").Find("TextMesh").GetComponent<TextMeshProUGUI> ().text = number;
				bonusPanelGameObject.transform.Find("fishImage").Find("Image").GetComponent<SVGImage>().vectorGraphics = Resources.Load("SVG/fish/" + fishKeyString) as SVGAsset;
				
				
				// Special fish are shown centred without the count text.
				if(fishKeyString != "fish") {
					bonusPanelGameObject.transform.Find("fishImage").Find("Image").transform.localPosition = new Vector2(
						0, 
						bonusPanelGameObject.transform.Find("fishImage").Find("Image").transform.localPosition.y);
					
					bonusPanelGameObject.transform.Find("fishImage").Find("TextMesh").gameObject.SetActive(false);
				}
				
				
				
				// 図鑑に魚を追加する
				if(Singleton.haveFishDictionary.ContainsKey(fishKeyString)) {
					Singleton.haveFishDictionary[fishKeyString] = Singleton.haveFishDictionary[fishKeyString] + int.Parse(number);
				} else { 
					Singleton.haveFishDictionary.Add(fishKeyString, int.Parse(number));
					Singleton.haveNewFishList.Add(fishKeyString);
				}
				Singleton.saveHaveFishFunction();
				Singleton.saveHaveNewFishFunction();
				
			}
		}
		
		
		
		
		// dateの更新を行う（28日を過ぎた場合には、魚リストを更新する）
		doDateInt ++;

		if (doDateInt > 28) {
			doDateInt = 1;
			
			// 魚リストを更新する
			setFishKeyListFunction();
		}
		
		
		ObscuredPrefs.SetInt ("bonusDateInt", doDateInt);
		ObscuredPrefs.Save();
		
		
		
		// Counts each launch on which the bonus panel was shown.
		ObscuredPrefs.SetInt ("totalLoginInt", ObscuredPrefs.GetInt ("totalLoginInt") + 1);
		ObscuredPrefs.Save ();
	}
	





	/// <summary>
	/// Collects sale-able rarity 4 and 5 fish, excluding the "present" and "himono" types, and
	/// stores two of each, shuffled, as rarity 4, rarity 4, rarity 5, rarity 5. Days 7 and 14
	/// therefore get rarity 4 and days 21 and 28 get rarity 5. Fewer than two fish of either rarity
	/// makes the indexing below throw.
	/// </summary>
	private void setFishKeyListFunction() {

		List<string> fishTermList = LocalizationManager.GetTermsList ("fish/name");


		List<string> rare4FishList = new List<string>();
		List<string> rare5FishList = new List<string>();


		for(int i = 0; i < fishTermList.Count; i++) {
			// The fish id is the third '/'-separated segment of the term name.
			string fishID = fishTermList[i].Split('/')[2];


			// 魚付与情報取得
			Singleton.FishClass fishClass = JsonUtility.FromJson<Singleton.FishClass> 
			(ScriptLocalization.Get("fish/param/" + fishID));


			//データコードを取得
			int rare = fishClass.rare;

			if( fishClass.type != "present" && fishClass.notForSale == 0 && fishClass.type != "himono"  ) {
				switch(rare) {
				case 4:
					rare4FishList.Add (fishID);
					break;
				case 5:
					rare5FishList.Add (fishID);
					break;
				}
			}

		}



		rare4FishList.Shuffle ();
		rare5FishList.Shuffle ();


		ObscuredPrefs.SetString ("bonusFishListString", rare4FishList [0] + "," + rare4FishList [1] + "," + rare5FishList [0] + "," + rare5FishList [1]);
		ObscuredPrefs.Save();
	}

	
	/// <summary>
	/// Button handler that plays the click sound and starts the exit animation.
	/// </summary>
	public void getBonusButtonCallback() {
		SingletonMonoBehaviour<AudioManager>.Instance.PlaySE("click_1", false, false);
		endDailyBonusFunction();
	}



	void Start () {
		
		// The 0.1 s delay defers the scene decision until after this frame's setup.
		Invoke("startLoadingFunction", 0.1f);

		//アイテムの時間とバックグラウンドを見るマネージャーを開始
		CountManager countManager = SingletonMonoBehaviour<CountManager>.Instance;


		SingletonMonoBehaviour<AdmobManager>.Instance.BannerHide();

		
	}
	
	
	


	void Update () {
		
	}
	
	
	
	// パスワードの自動生成
	
	
	// パスワードの自動生成(引数は文字数を指定)
	public static string GeneratePassword(
		int length
		){
		
		// Each character is drawn uniformly from the ten digits with a fresh System.Random;
		// leading zeros are kept, so length 4 can give "0042".
		System.Text.StringBuilder resultPassword = new System.Text.StringBuilder(length);
		System.Random random = new System.Random();
		
		// 指定文字数分ループ
		for(int i = 0; i < length; i++){
			
			// 生成した乱数をパスワード文字リストから参照し連結していく
			int randomAt = random.Next(PASSWORD_CHARS.Length);
			
			char resultChar = PASSWORD_CHARS[randomAt];
			
			resultPassword.Append(resultChar);
		}
		
		// 生成したパスワードを返す
		return resultPassword.ToString();
	}
	































	/// <summary>
	/// Opens story id from persistentDataPath/story/&lt;storyModeString&gt;/&lt;id&gt;.json if
	/// cached. Otherwise it downloads the file, checks that it parses, saves it, records the id in
	/// the user's story list, and only then allows StoryScene to activate. Any failure opens the
	/// error window instead.
	/// </summary>
	IEnumerator getUserStoryRequest(string id) {
		
		string storyDirectoryPath = Application.persistentDataPath + "/story/" + Singleton.storyModeString;
		string storyFilePath = storyDirectoryPath + "/" + id + ".json";
		
		// The id comes from outside the app, so an id whose resolved path leaves the story
		// directory, such as one containing "..", is refused before any file access.
		if (!isInsideDirectoryFunction(storyDirectoryPath, storyFilePath)) {
			errorWindowFunction("ERROR_LoadFile");
			yield break;
		}
		
		if (File.Exists (storyFilePath)) {
			
			Singleton.storyFileNameString = id;
			
			
			SingletonMonoBehaviour<FadeManager>.Instance.LoadAsyncLevel("StoryScene");
			SingletonMonoBehaviour<FadeManager>.Instance.async.allowSceneActivation = true;
			
			
			
			print ("既存ファイル読み込み成功");
			
		} else {
			
			SingletonMonoBehaviour<FadeManager>.Instance.LoadAsyncLevel("StoryScene");
			
			
			string url = "https://www.story-host.example/o/soc_story_" + Singleton.storyModeString + "/"+ id +".json";
			
			using (WWW www = new WWW(url)) {
				yield return www;
				if (!string.IsNullOrEmpty(www.error)) {
					
					Debug.LogError("www Error:" + www.error);
					
					errorWindowFunction("ERROR_LoadFile");
					
					yield break;
				}
				
				// JSONパースエラーの確認
				try {
					// The parsed result is discarded; this only confirms the download is valid
					// story JSON before it is saved.
					Singleton.StoryClass storyClass = JsonUtility.FromJson<Singleton.StoryClass>(www.text);
				} catch {
					errorWindowFunction("ERROR_JsonParse");
					yield break;
				}
				
				try {
					
					string directoryPath = Application.persistentDataPath + "/story/" + Singleton.storyModeString;
					
					if (!Directory.Exists (directoryPath)) {
						Directory.CreateDirectory (directoryPath);
					}
					
					File.WriteAllBytes(storyFilePath, www.bytes);
					
					
					
					
					
					
					
				} catch (IsolatedStorageException) {
					MonoBehaviour.print("ReadFile was not found!!");
					
					errorWindowFunction("ERROR_SaveFile");
					yield break;
				}
				catch (IOException) {
					MonoBehaviour.print("ReadFile Error!!");
					
					errorWindowFunction("ERROR_SaveFile");
					yield break;
				}
				
				
				
				
				if(Singleton.storyModeString == "master") {
					// Master-mode ids are stored with an "m" prefix; inserting at index 0 keeps
					// the newest story first.
					Singleton.userStoryList.Insert(0, "m"+id);
				} else {
					Singleton.userStoryList.Insert(0, id);
				}
				
				Singleton.saveUserStoryFunction();
				
				
				
				Singleton.storyFileNameString = id;

				SingletonMonoBehaviour<FadeManager>.Instance.async.allowSceneActivation = true;
				
				
				print ("ファイル保存成功");
			}
		}
	}







	private static bool isInsideDirectoryFunction(string directoryPath, string filePath) {
		try {
			// The base path is normalised to end in exactly one separator, so ".../master" does
			// not also accept files in ".../master2". Any exception from resolving either path
			// yields false.
			string basePath = Path.GetFullPath(directoryPath).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
			return Path.GetFullPath(filePath).StartsWith(basePath, StringComparison.Ordinal);
		} catch (Exception) {
			return false;
		}
	}

	private void errorWindowFunction(string error) {
		
		Debug.Log(error);
		
		
		windowPanelGameObject.SetActive(true);
		
		// Shows the localized text for "ui/error/<code>" with the raw code in brackets on the next
		// line.
		windowPanelGameObject.transform.Find("window").Find ("Text").GetComponent<Text> ().text
		= ScriptLocalization.Get("ui/error/" + error) + "\n" + "[" + error + "]";
		
		
		Singleton.openWindowAnimationFunction(windowPanelGameObject.transform.Find("window").gameObject);
		
	}
	
	public void errorWindowOkButtonCallback() {
		
		SingletonMonoBehaviour<AudioManager>.Instance.PlaySE ("click_1", false, false);
		
		windowPanelGameObject.SetActive (false);
		
		// Loads IndexScene directly through SceneManager rather than through FadeManager.
		SceneManager.LoadScene("IndexScene");
	}











	/// <summary>
	/// Decides in priority order: a pending story id, then first run, then the daily bonus check.
	/// On first run no bonus is shown, so the bonus first appears on the next launch, when
	/// dailyBonusTimeString is still empty.
	/// </summary>
	void startLoadingFunction() {
		
		
		
		
		
		
		
		
		if (Singleton.urlSchemeString != "") {
			
			StartCoroutine(getUserStoryRequest(Singleton.urlSchemeString));
			// Cleared so the story request is consumed once.
			Singleton.urlSchemeString = "";
			
			return;
		}
		
		
		
		if (ObscuredPrefs.GetInt ("firstRun") != 1) {
			ObscuredPrefs.SetInt ("firstRun", 1);
			
			ObscuredPrefs.Save ();
			
			SingletonMonoBehaviour<FadeManager>.Instance.LoadAsyncLevel("IndexScene");
			
			SingletonMonoBehaviour<FadeManager>.Instance.async.allowSceneActivation = true;
			
			
			return;
		}
		
		
		
		
		// デイリーボーナスの判定
		if(ObscuredPrefs.GetString("dailyBonusTimeString") == "") {
			
			// 始めての場合には日にちをセットしてボーナス
			
			setFishKeyListFunction();
			
			// setFishKeyListFunction must run first here because initDailyBonusFunction reads the
			// fish list it stores.
			initDailyBonusFunction();
			
			ObscuredPrefs.SetString("dailyBonusTimeString", DateTime.Now.ToString(CultureInfo.InvariantCulture));
			ObscuredPrefs.Save();
			
			// Activation is left off; gotoIndexFunction enables it once the player takes the
			// bonus.
			SingletonMonoBehaviour<FadeManager>.Instance.LoadAsyncLevel("IndexScene");
			
			
		} else {
			
			// The stored value is written and read back in the invariant culture, so a change of
			// the device's region or language between launches reads the same time.
			DateTime past = DateTime.Parse(ObscuredPrefs.GetString("dailyBonusTimeString"), CultureInfo.InvariantCulture);
			DateTime now = DateTime.Now;
			
			
			
			
			// 直接DateTime型を比較しても時間も比較してしまうので、年月日に分けて数字で比較する
			string pastYmd = past.Year.ToString();
			// Builds a yyyyMMdd number, e.g. month 3 and day 7 become "0307" after the year, so
			// any later calendar day compares larger regardless of the hours elapsed. If the clock
			// moves backwards, no bonus is given.
			if(past.Month < 10) {
				pastYmd = pastYmd + "0" + past.Month;
			} else {
				pastYmd = pastYmd + past.Month;
			}
			
			if(past.Day < 10) {
				pastYmd = pastYmd + "0" + past.Day;
			} else {
				pastYmd = pastYmd + past.Day;
			}
			
			
			string nowYmd = now.Year.ToString();
			if(now.Month < 10) {
				nowYmd = nowYmd + "0" + now.Month;
			} else {
				nowYmd = nowYmd + now.Month;
			}
			
			if(now.Day < 10) {
				nowYmd = nowYmd + "0" + now.Day;
			} else {
				nowYmd = nowYmd + now.Day;
			}
			
			
			
			
			
			
			if(int.Parse(pastYmd) < int.Parse(nowYmd) && ObscuredPrefs.GetInt ("firstRun") == 1) {
				
				
				initDailyBonusFunction();
				
				
				// 最終起動日時を更新
				ObscuredPrefs.SetString("dailyBonusTimeString", DateTime.Now.ToString(CultureInfo.InvariantCulture));
				ObscuredPrefs.Save();
				
				// Activation again waits for the bonus button sequence to finish.
				SingletonMonoBehaviour<FadeManager>.Instance.LoadAsyncLevel("IndexScene");
				
				
			} else {
				

				// このままロードを継続する
				SingletonMonoBehaviour<FadeManager>.Instance.LoadAsyncLevel("IndexScene");
				// No bonus is due today, so the index scene is allowed to activate as soon as it
				// loads.
				SingletonMonoBehaviour<FadeManager>.Instance.async.allowSceneActivation = true;
				
				
			}
			
		}
		
		
	}





	
	
}
