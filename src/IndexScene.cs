using System;
using System.Text;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UI = UnityEngine.UI;
using UnityEngine.SceneManagement;
using UnityEngine.Analytics;
using I2.Loc;
using SVGImporter;
using TMPro;
using CodeStage.AntiCheat.ObscuredTypes;

/// <summary>
/// インデックスシーン
/// </summary>
public partial class IndexScene : MonoBehaviour
{
	public IndexScene indexScene = null;

	//釣果勘定の所持金
	private ObscuredInt collectedCoins = 100;
	private int getBottleMoneyInt = 50;
	private int rewardFishInt = 50;

	//グリッド
	private int gridTotalX = 5;
	private int gridTotalY = 5;
	private int gridSingleX = 8;
	private int gridSingleY = 8;

	/////bool/////
	private bool changeParkBool = false;

	//ロード
	public GameObject contentsLoadPanelGameObject;

	/*背景関連*/
	//スカイボックスの色
	public Color skybox_default_color;
	//スカイボックスのマテリアル
	public Material skybox_default;
	public Material skybox_cloudy;
	public Material skybox_sunset;
	public Material skybox_star;
	//海のマテリアル
	public Material nowSeaMaterial;
	public Material sea_normal;
	public Material sea_night;
	public Material sea_evening;
	//陸、山のマテリアル
	public GameObject seaNormalGameObject;
	public Material groundMaterial;
	public Material mountainMaterial;
	//陸にある乗り物
	public GameObject groundShipGameObject;
	public GameObject groundHikousenGameObject;
	public GameObject groundKamomeGameObject;
	public GameObject groundCloudGameObject;

	//ボタン類
	public GameObject helpButtonGameObject;
	public GameObject goodsPanelGameObject;
	public GameObject groundPanelGameObject;
	public GameObject loadingPanelGameObject;
	public GameObject windowPanelGameObject;
	public GameObject directionalLightGameObject;
	public GameObject cameraAxisGameObject;
	public GameObject mainCameraGameObject;
	public GameObject uiCameraGameObject;
	//UIパネル
	public GameObject objectSetPanelGameObject;
	public GameObject moneySetPanel;
	//魚類図鑑パネル
	public GameObject fishPanel;
	//猫図鑑パネル
	public GameObject characterPanel;
	//猫目線位置のキャラクター
	private GameObject characterMainGameObject;
	//猫の横にいるキャラクターたち
	private List<GameObject> characterSubGameObject;
	//猫図鑑パネルで選択中のキャラクター
	private GameObject selectCharacterGameObject;
	//タイトル画像
	public GameObject titleImageGameObject;
	//カメラ操作変更
	public GameObject cameraMoveRotateButtonGameObject;
	//カメラ静止動画
	public GameObject cameraStillVideoButtonGameObject;
	public GameObject mousePositionGameObject;
	public GameObject cameraMoveRotateButtonPosition;
	public GameObject shutterButtonPosition;
	//名前登録パネル
	public GameObject nameWindowPanelGameObject;
	public GameObject handCursorImageGameObject;
	//遊び方パネル
	public GameObject howtoTextPanelGameObject;
	//レベルUPパネル
	public GameObject levelUpPanelGameObject;
	//プレゼントパネル
	public GameObject presentWindowPanelGameObject;
	//タイマーパネル
	public GameObject timerWindowPanelGameObject;
	//海の魚
	private List<GameObject> fishGameObjectList;
	private List<string> fishKeyStringList;
	private List<int> fishPositionIntList;
	public List<Vector3> fishPositionList;
	private int nowCountInt;
	private float backDist;
	//猫のアイコンボタン類
	public GameObject catMenuButtonSetGameObject;
	public GameObject catMenuCloseButtonGameObject;
	public Canvas canvas;

	private bool cameraControllerBool = false;

	//スクリプト進行度
	private int totalScriptInt = 0;
	private int nowScriptIdInt = 0;
	private string nowScriptKeyString;
	private string nowScriptModeString;
	private string nowStoryIdString;

	//メニュー関連
	private Vector3 menuPanelDefaultPosition;
	private Vector3 cameraSubDefaultPosition;
	public GameObject menuPanelGameObject;
	public GameObject menuSubCloseButtonGameObject;
	public GameObject clockButtonGameObject;
	public GameObject menuButtonGameObject;
	public GameObject fishButtonGameObject;
	public GameObject catButtonGameObject;
	public GameObject shopButtonGameObject;
	public GameObject bottleButtonGameObject;
	public GameObject storyButtonGameObject;
	public GameObject cameraButtonGameObject;
	public GameObject cameraSubGameObject;
	public GameObject settingButtonGameObject;
	public GameObject bottleOpenButtonGameObject;
	public GameObject bottlePrevButtonGameObject;
	public GameObject levelUpButton;
	public List<int> expIntList;
	public GameObject shutterButtonGameObject;
	public GameObject shutterStopButtonGameObject;
	//パーティクル
	public ParticleSystem waterParticleSystem;
	public ParticleSystem boxParticleSystem;
	private int howtoFishNumber;
	public bool gotoLoadingBool;

	//カメラリセットの候補位置
	private string cameraModeString = string.Empty;
	private string seasonStr = "summer";
	private Vector3 goalVector3 = Vector3.zero;
	private Vector3 startMouseVector3 = Vector3.zero;
	private Vector3 startRotateVector3 = Vector3.zero;
	private Vector3 startCameraPositionVector3 = Vector3.zero;
	private Vector3 startMainCameraPositionVector3 = Vector3.zero;
	private string cameraMoveRotateString = "move";

	//タイマー関連
	public int timerNowTime = 0;
	public string clockModeString = "date";
	public string timerModeString = "work";
	public string timerStateString = "pause";
	private int timerWorkTotalTimeInt = 2700;
	private int timerBreakTotalTimeInt = 900;

	//プレゼント受け取りフラグ
	private string presentModeString = "box";

	/// <summary>
	/// MonoBehaviour.Awakeメソッド
	/// </summary>
	void Awake()
	{
		string eventName = "Scene";
		var parameters = new Dictionary<string, object>
		{
			{"scene","IndexScene"}
		};
		Analytics.CustomEvent(eventName, parameters);

		//初期化
		Singleton.indexScene = indexScene;
		Singleton.modeString = "default";
		Singleton.countDownFunction();
		Singleton.saveHaveShopBaitFunction();
		Singleton.saveHaveShopItemFunction();

		Singleton.indexBool = true;
		Singleton.nowSceneString = "IndexScene";

		//タイマー復元
		timerWorkTotalTimeInt = ObscuredPrefs.GetInt("timerWork");
		timerBreakTotalTimeInt = ObscuredPrefs.GetInt("timerBreak");
		clockModeString = ObscuredPrefs.GetString("clockModeString");

		//スカイボックス初期化
		skybox_default = RenderSettings.skybox;
		skybox_default_color = skybox_default.GetColor("_SkyTint");

		//ロード画面をフェードアウトさせる
		contentsLoadPanelGameObject.SetActive(true);
		contentsLoadPanelGameObject.GetComponent<AwaBackground>().fadeOutFunction();
	}

	void Start()
	{
		//カウントアップのチェックを開始
		StartCoroutine(countUpCoroutine());

		//シーン切替えのログを記録する
		SceneManager.activeSceneChanged += OnActiveSceneChanged;
		SceneManager.sceneLoaded += OnSceneLoaded;
		SceneManager.sceneUnloaded += OnSceneUnloaded;

		//削除事件のフラグ削除
		if (Singleton.getTimeFunction("bottleTime") > 7200)
		{
			ObscuredPrefs.SetBool("bottleOpenBool", false);
			ObscuredPrefs.Save();
		}

		if (Singleton.getTimeFunction("presentTime") > 600)
		{
			ObscuredPrefs.SetBool("presentOpenBool", false);
			ObscuredPrefs.Save();
		}

		if (Singleton.getTimeFunction("airshipTime") > 600)
		{
			ObscuredPrefs.SetBool("airshipOpenBool", false);
			ObscuredPrefs.Save();
		}

		//キャラクター配置初期化
		initCharacterFunction();
		//釣果のバックにいる魚を初期化
		initFishFunction();
		//レベルUIパネルの初期化
		initLevelFunction(false);
		//スマホUIアイコンアニメーション
		smartPhoneDisplayManager("icon");
		//陸地の初期化
		initGroundFunction();
		//季節と月日の初期化
		initSeasonFunction();
		//天気の初期化
		initWeatherFunction();
		//実世界の太陽の暗さの取得と空の明るさを変更
		changeSunFunction();
		//釣り場の初期化
		initParkFunction();
		//自宅か釣り場に出発する挨拶開始
		if (!Singleton.skipOpBool)
		{
			initOpFunction();
		}
		else
		{
			//起動の挨拶をスキップする時
			if (ObscuredPrefs.GetInt("notificationsWindow") == 1)
			{
				initClockFunction();
			}
			else
			{
				clockButtonGameObject.SetActive(false);
				clockModeString = ObscuredPrefs.GetString("clockModeString");

				windowPanelGameObject.SetActive(true);
				windowPanelGameObject.transform
					.Find("window").transform
					.Find("Text").GetComponent<UI.Text>().text = ScriptLocalization.Get("ui/notifications/alart_info");
				Singleton.openWindowAnimationFunction(windowPanelGameObject.transform.Find("window").gameObject);
			}

			//バナー広告
			SingletonMonoBehaviour<AdmobManager>.Instance.BannerShow(false);

			//レビュー用ポップアップを表示(通知のお知らせが先)
			if (Singleton.reviewBool && ObscuredPrefs.GetInt("notificationsWindow") == 1)
			{
				windowPanelGameObject.SetActive(true);
				windowPanelGameObject.transform
					.Find("window").transform
					.Find("Text").GetComponent<UI.Text>().text = ScriptLocalization.Get("ui/setting/review_info");
				windowPanelGameObject.transform
					.Find("window").transform
					.Find("buttonPanel")
					.gameObject.SetActive(true);
				windowPanelGameObject.transform
					.Find("window").transform
					.Find("okButton")
					.gameObject.SetActive(false);
				Singleton.openWindowAnimationFunction(windowPanelGameObject.transform.Find("window").gameObject);
				Singleton.reviewBool = false;
			}
		}
		if (Singleton.sendBottleBool)
		{
			initSendBottleFunction();
			Singleton.sendBottleBool = false;
		}
		//ボタンアニメーション初期化
		menuPanelDefaultPosition = menuPanelGameObject.transform.localPosition;
		iTween.ValueTo(clockButtonGameObject.transform.Find("timeColonTextMesh").gameObject, iTween.Hash(
			"from", new Color(1f, 1f, 1f, 1f),
			"to", new Color(1f, 1f, 1f, .4f),
			"easeType", "linear", 
			"delay", 0f, 
			"time", 1f,
			"loopType", "loop",
			"onupdate", "UpdateTimeColonTextColorHandler",
			"onupdatetarget", gameObject
		));


		//初期化終了
		Singleton.skipOpBool = true;

		bool isDev = false;
		#if UIDEV
		isDev = true;
		#endif
		if (isDev)
		{
			menuButtonGameObject.transform.Find("iconPanel")
				.Find("icon").Find("8").GetComponent<SVGImage>().enabled = false;
			menuPanelGameObject.transform.Find("menu")
				.Find("settingButton").transform.localPosition = menuPanelGameObject.transform.Find("menu")
				.Find("arButton").transform.localPosition;
			menuPanelGameObject.transform.Find("menu")
				.Find("arButton").gameObject.SetActive(false);
		}

		//デイリーアチーブククリア項目
		Singleton.checkAchieveFunction("meet_character=" + Singleton.storyCharacterString);
		Singleton.checkAchieveFunction("clear_character=" + Singleton.storyCharacterString);
		Singleton.checkAchieveFunction("total_login");
		Singleton.checkAchieveFunction("get_heart");
		Singleton.checkAchieveFunction("open_bottle");
		Singleton.checkAchieveFunction("make_bottle");
		Singleton.checkAchieveFunction("make_story");
		Singleton.checkAchieveFunction("open_box");
		Singleton.checkAchieveFunction("fish_type");
	}

	public void helpButtonCallback()
	{
		SingletonMonoBehaviour<AudioManager>.Instance.PlaySE("click_1", false, false);
		Application.OpenURL("http://faq.example/app/soc/");
	}

	public void reviewWindowYesButtonCallback()
	{
		windowPanelGameObject.SetActive(false);
		windowPanelGameObject.transform
			.Find("window").transform
			.Find("buttonPanel")
			.gameObject.SetActive(false);
		windowPanelGameObject.transform
			.Find("window").transform
			.Find("okButton")
			.gameObject.SetActive(true);
		SingletonMonoBehaviour<ReviewManager>.Instance.RequestReview();
	}

	public void reviewWindowNoButtonCallback()
	{
		windowPanelGameObject.SetActive(false);
		windowPanelGameObject.transform
			.Find("window").transform
			.Find("buttonPanel")
			.gameObject.SetActive(false);
		windowPanelGameObject.transform
			.Find("window").transform
			.Find("okButton")
			.gameObject.SetActive(true);
	}

	// シーンが動的に切り替わった時に呼ばれます
	void OnActiveSceneChanged(Scene i_preChangedScene, Scene i_postChangedScene)
	{
		Debug.LogFormat("OnActiveSceneChanged() preChangedScene:{0} postChangedScene:{1}",
			i_preChangedScene.name, i_postChangedScene.name);
	}

	// シーンが追加ロードされた時に呼ばれます
	void OnSceneLoaded(Scene i_loadedScene, LoadSceneMode i_mode)
	{
		Debug.LogFormat("OnSceneLoaded() current:{0} loadedScene:{1} mode:{2}",
			SceneManager.GetActiveScene().name, i_loadedScene.name, i_mode);
	}

	// シーンが閉じた時に呼ばれます
	void OnSceneUnloaded(Scene i_unloaded)
	{
		Debug.LogFormat("OnSceneUnloaded() current:{0} unloaded:{1}",
			SceneManager.GetActiveScene().name, i_unloaded.name);

		if (Singleton.openBottleBool)
		{
			Singleton.openBottleBool = false;
			Singleton.indexScene.mainCameraGameObject.GetComponent<UnityStandardAssets.ImageEffects.Blur>().enabled = false;
			Singleton.indexScene.prevBottleButtonCallback();
		}
	}

	void OnDestroy()
	{
		SceneManager.activeSceneChanged -= OnActiveSceneChanged;
		SceneManager.sceneLoaded -= OnSceneLoaded;
		SceneManager.sceneUnloaded -= OnSceneUnloaded;

		//バナーを非表示
		SingletonMonoBehaviour<AdmobManager>.Instance.BannerHide();
		SingletonMonoBehaviour<AdmobManager>.Instance.indexScene = null;

		if (!gotoLoadingBool)
		{
			Singleton.setTimeFunction("fishStartTime");
			ObscuredPrefs.SetString("clockModeString", clockModeString);
			ObscuredPrefs.SetString("timerModeString", timerModeString);
			ObscuredPrefs.SetString("timerStateString", timerStateString);
			ObscuredPrefs.SetInt("pauseTimerCount", timerNowTime);
			Singleton.setTimeFunction("pauseTimerTime");
			ObscuredPrefs.Save();
		}
		Singleton.indexScene = null;
		Singleton.indexBool = false;
	}

	//スマフォ電源UI関連
	//---------------------------------------------------
	public void smartPhoneDisplayManager(string mode = "icon")
	{
		//アイコンボタンについての初期化
		menuButtonGameObject.transform.Find("displayImage").gameObject.SetActive(false);
		menuButtonGameObject.transform.Find("iconPanel").gameObject.SetActive(false);
		menuButtonGameObject.transform.Find("newImage").gameObject.SetActive(false);
		menuButtonGameObject.transform.Find("closeImage").gameObject.SetActive(false);
		iTween.Stop(menuButtonGameObject, "scale", true);

		if (mode == "close")
		{
			iTween.Stop(menuButtonGameObject, "rotate");
			menuButtonGameObject.transform.localEulerAngles = new Vector3(0, 0, 0);
			menuButtonGameObject.transform.Find("closeImage").gameObject.SetActive(true);
			menuButtonGameObject.transform.Find("closeImage").transform.localScale = new Vector3(0, 0, 0);
			iTween.ScaleTo(menuButtonGameObject.transform.Find("closeImage").gameObject, iTween.Hash(
				"x", 1, "y", 1, "z", 1,
				"easeType", "easeOutBack", "delay", 0f, "time", .2f, "isLocal", true));
		}
		else if (mode == "icon")
		{
			menuButtonGameObject.transform.Find("iconPanel").gameObject.SetActive(true);
			int cnt = 0;
			foreach (Transform icon in menuButtonGameObject.transform.Find("iconPanel").Find("icon"))
			{
				icon.localScale = new Vector3(0, 0, 0);
				iTween.ScaleTo(icon.gameObject, iTween.Hash(
					"x", 1, "y", 1, "z", 1,
					"easeType", "easeOutQuad", "delay", 0f * cnt, "time", .2f, "isLocal", true));
				cnt++;
			}
			menuButtonGameObject.transform.Find("iconPanel").Find("icon").transform.localScale = new Vector3(8, 8, 8);
			iTween.ScaleTo(menuButtonGameObject.transform.Find("iconPanel").Find("icon").gameObject, iTween.Hash(
				"x", 1, "y", 1, "z", 1,
				"easeType", "easeOutQuint", "delay", 0f, "time", .35f, "isLocal", true));

			iTween.ScaleTo(menuButtonGameObject, iTween.Hash(
				"x", 1,
				"easeType", "linear", "delay", 3f, "time", 0f, "isLocal", true, 
				"oncompletetarget", gameObject, "oncomplete", "smartPhoneDisplayManager", "oncompleteparams", "level"));
		}
		else if (mode == "level")
		{
			menuButtonGameObject.transform.Find("displayImage").gameObject.SetActive(true);
			menuButtonGameObject.transform.Find("displayImage").Find("levelTextMesh").transform.localPosition = new Vector3(-34f, 10f, 0f);
			menuButtonGameObject.transform.Find("displayImage").Find("numTextMesh").transform.localPosition = new Vector3(34f, -7f, 0f);
			iTween.MoveTo(menuButtonGameObject.transform.Find("displayImage").Find("levelTextMesh").gameObject, iTween.Hash(
				"x", 0,
				"easeType", "easeOutBack", "delay", 0f, "time", .5f, "isLocal", true));
			iTween.MoveTo(menuButtonGameObject.transform.Find("displayImage").Find("numTextMesh").gameObject, iTween.Hash(
				"x", 0,
				"easeType", "easeOutBack", "delay", 0f, "time", .5f, "isLocal", true));
			menuButtonGameObject.transform.Find("displayImage").Find("Image").transform.localScale = new Vector3(1, 0, 1);

			int needExpInt = getExpFunction();
			float haveExpFloat = (float)Singleton.haveExpLong / (float)needExpInt;
			if (haveExpFloat > 1f)
			{
				haveExpFloat = 1f;
			}
			iTween.ScaleTo(menuButtonGameObject.transform.Find("displayImage").Find("Image").gameObject, iTween.Hash(
				"y", haveExpFloat, 
				"easeType", "linear", "delay", 0f, "time", .1f * (haveExpFloat * 10f), 
				"isLocal", true));
		}
		else if (mode == "new")
		{
			menuButtonGameObject.transform.Find("newImage").gameObject.SetActive(true);
			menuButtonGameObject.transform.Find("newImage").Find("Image").transform.localScale = new Vector3(0, 0, 0);
			iTween.ScaleTo(menuButtonGameObject.transform.Find("newImage").Find("Image").gameObject, iTween.Hash(
				"x", 1, "y", 1, "z", 1,
				"easeType", "easeOutElastic", "delay", 0f, "time", 1f, "isLocal", true));
			iTween.Stop(menuButtonGameObject, "rotate");
			menuButtonGameObject.transform.localEulerAngles = new Vector3(0, 0, 0);
			viveMenuButtonFunction();
		}
	}

	private void viveMenuButtonFunction()
	{
		iTween.RotateTo(menuButtonGameObject, iTween.Hash(
			"z", 8,
			"easeType", "easeOutQuad", "delay", 1.5f, "time", .05f, "isLocal", true));
		iTween.RotateTo(menuButtonGameObject, iTween.Hash(
			"z", -8,
			"easeType", "easeOutQuad", "delay", 1.55f, "time", .1f, "isLocal", true));
		iTween.RotateTo(menuButtonGameObject, iTween.Hash(
			"z", 8,
			"easeType", "easeOutQuad", "delay", 1.65f, "time", .1f, "isLocal", true));
		iTween.RotateTo(menuButtonGameObject, iTween.Hash(
			"z", 0,
			"easeType", "easeOutQuad", "delay", 1.75f, "time", .05f, "isLocal", true));
		
		iTween.RotateTo(menuButtonGameObject, iTween.Hash(
			"z", 8,
			"easeType", "easeOutQuad", "delay", 2f, "time", .05f, "isLocal", true));
		iTween.RotateTo(menuButtonGameObject, iTween.Hash(
			"z", -8,
			"easeType", "easeOutQuad", "delay", 2.05f, "time", .1f, "isLocal", true));
		iTween.RotateTo(menuButtonGameObject, iTween.Hash(
			"z", 8,
			"easeType", "easeOutQuad", "delay", 2.15f, "time", .1f, "isLocal", true));
		iTween.RotateTo(menuButtonGameObject, iTween.Hash(
			"z", 0,
			"easeType", "easeOutQuad", "delay", 2.25f, "time", .05f, "isLocal", true, 
			"oncompletetarget", gameObject, 
			"oncomplete", "viveMenuButtonFunction"
		));
	}

	public void initLevelFunction(bool btnAnim = true)
	{
		menuButtonGameObject.transform.Find("displayImage").Find("numTextMesh").GetComponent<TextMeshProUGUI>().text = (Singleton.playerLevelInt + 1).ToString();
		int needExpInt = getExpFunction();
		float haveExpFloat = (float)Singleton.haveExpLong / (float)needExpInt;
		if (haveExpFloat > 1f)
		{
			haveExpFloat = 1f;
		}
		iTween.Stop(menuButtonGameObject.transform.Find("displayImage").Find("Image").gameObject, "scale");
		menuButtonGameObject.transform.Find("displayImage").Find("Image").localScale = new Vector3(1, haveExpFloat, 1);

		levelUpButton.transform.Find("priceTextMesh").GetComponent<TextMeshProUGUI>().text = needExpInt.ToString();
		if (btnAnim)
		{
			if (haveExpFloat >= 1)
			{
				levelUpButtonCallback();
			}
			else
			{
				levelUpButton.GetComponent<UI.Button>().interactable = false;
				iTween.MoveTo(levelUpButton, iTween.Hash(
				"y", -192,
				"easeType", "easeOutQuad", "delay", 0f, "time", .2f, "isLocal", true));
			}
		}
	}

	private int getExpFunction()
	{
		int needExpInt = 0;
		if (Singleton.playerLevelInt == 0)
		{
			needExpInt = 50;
		}
		else
		{
			needExpInt = 200 * Singleton.playerLevelInt;
		}
		return needExpInt;
	}

	public void levelUpButtonCallback()
	{
		SingletonMonoBehaviour<AudioManager>.Instance.PlaySE("levelup", false, false);
		handCursorImageGameObject.SetActive(false);

		//レベルアップ
		Singleton.haveExpLong = 0;
		Singleton.saveHaveExpFunction();
		Singleton.playerLevelInt++;
		ObscuredPrefs.SetInt("playerLevelInt", Singleton.playerLevelInt);
		ObscuredPrefs.Save();
		initLevelFunction();
		
		levelUpPanelGameObject.SetActive(true);
		hideMainUIFunction();

		//ブラーをかける
		mainCameraGameObject.GetComponent<UnityStandardAssets.ImageEffects.Blur>().enabled = true;

		//新規にもらえる猫
		string[] catArray = ScriptLocalization.Get("info/cat_list").Split(',');
		if (Singleton.playerLevelInt <= catArray.Length - 2)
		{
			levelUpPanelGameObject.transform.Find("catImage").gameObject.SetActive(true);

			List<string> catList = new List<string>();
			List<string> haveCatList = new List<string>();
			haveCatList.AddRange(ObscuredPrefs.GetString("comeCatList").Split(','));
			for (int i = 0; i < catArray.Length; i++)
			{
				if (!haveCatList.Contains(catArray[i]))
				{
					catList.Add(catArray[i]);
				}
			}

			ObscuredPrefs.SetString("comeCatList", ObscuredPrefs.GetString("comeCatList") + "," + catList[UnityEngine.Random.Range(0, catList.Count)]);
			ObscuredPrefs.Save();
		}
		else
		{
			levelUpPanelGameObject.transform.Find("catImage").gameObject.SetActive(false);
		}

		//新規に購入可能になる商品
		List<string> shopKeyArray = I2.Loc.LocalizationManager.GetTermsList("shop_goods/name");
		int maxLevel = 0;
		for (int i = 0; i < shopKeyArray.Count; i++)
		{
			string termStr = shopKeyArray[i].Split('/').GetValue(2).ToString();
			string paramStr = I2.Loc.ScriptLocalization.Get("shop_goods/param/" + termStr);
			Singleton.GoodsClass goodsClass = UnityEngine.JsonUtility.FromJson<Singleton.GoodsClass>(paramStr);
			if(maxLevel < goodsClass.level){
				maxLevel = goodsClass.level;
			}
		}
		if (Singleton.playerLevelInt <= maxLevel)
		{
			levelUpPanelGameObject.transform.Find("shopImage").gameObject.SetActive(true);
		}
		else
		{
			levelUpPanelGameObject.transform.Find("shopImage").gameObject.SetActive(false);
		}

		//新規に獲得可能になる魚
		if (Singleton.playerLevelInt % 2 == 0 && Singleton.playerLevelInt <= 10)
		{
			levelUpPanelGameObject.transform.Find("fishImage").gameObject.SetActive(true);
			levelUpPanelGameObject.transform.Find("fishImage").Find("Text").GetComponent<UI.Text>().text = string.Format(ScriptLocalization.Get("ui/index/levelup/rare"), Mathf.FloorToInt(Singleton.playerLevelInt / 2) + 1);
		}
		else
		{
			levelUpPanelGameObject.transform.Find("fishImage").gameObject.SetActive(false);
		}

		if (Singleton.playerLevelInt > 10)
		{
			levelUpPanelGameObject.transform.Find("skillImage").gameObject.SetActive(true);
		}
		else
		{
			levelUpPanelGameObject.transform.Find("skillImage").gameObject.SetActive(false);
		}

		//新規に行ける釣り場
		if (Singleton.playerLevelInt % 3 == 0 && Singleton.playerLevelInt <= 15)
		{
			levelUpPanelGameObject.transform.Find("parkImage").gameObject.SetActive(true);
			levelUpPanelGameObject.transform.Find("parkImage").Find("Text").GetComponent<UI.Text>().text = string.Format(ScriptLocalization.Get("ui/index/levelup/park"), Mathf.FloorToInt(Singleton.playerLevelInt / 3) + 1);
		}
		else
		{
			levelUpPanelGameObject.transform.Find("parkImage").gameObject.SetActive(false);
		}

		//デイリーアチーブククリア項目
		Singleton.checkAchieveFunction("get_level");
	}

	public void levelUpCloseButtonCallback()
	{
		SingletonMonoBehaviour<AudioManager>.Instance.PlaySE("click_1", false, false);
		levelUpPanelGameObject.SetActive(false);
		showMainUIFunction();
		mainCameraGameObject.GetComponent<UnityStandardAssets.ImageEffects.Blur>().enabled = false;
	}
}
