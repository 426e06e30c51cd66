/*
 * Runs the main screen's slide-up menu and its buttons: opening and closing the menu, loading
 * other scenes behind a fading panel, the camera sub-panel for still shots and video recording,
 * and buying and opening a bottle. Opening the menu hides the main controls through
 * hideMainUIFunction and refreshes the new-item badges by counting entries in the shared Singleton
 * lists. Closing it restores controls through showMainUIFunction. A still shot runs a screenshot
 * coroutine, then after two seconds shares the image and raises usage counters stored in
 * ObscuredPrefs. Opening a bottle checks the "fish" balance and starts getBottleRequest, which
 * saves the reply with saveBottleFileFunction, charges the price, adds the fish and loads
 * UI_bottle additively; each failure path ends in getBottleError.
 */
using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using SocialConnector;
using UnityEngine.SceneManagement; 

using I2.Loc;

using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine.EventSystems;

using TMPro;


public partial class IndexScene : MonoBehaviour
{
	/// <summary>
	/// Toggles the menu. While the camera sub-panel is open, the button only closes that panel,
	/// because cameraButtonCallback toggles it.
	/// </summary>
	public void menuButtonCallback(){

		if(cameraSubGameObject.activeSelf){
			cameraButtonCallback();

		} else {

		// The active state of the button's closeImage child is read as the menu's open state, so
		// this branch closes the menu.
		if(menuButtonGameObject.transform.Find("closeImage").gameObject.activeSelf){

			menuSubCloseButtonGameObject.SetActive(false);
			showMainUIFunction();

			// Slides the panel down to local y -384 over 0.4 s. The open branch resets to this
			// same y before sliding up, so the two values must stay equal.
			iTween.MoveTo(menuPanelGameObject, iTween.Hash("y", -384, "easeType", "easeOutQuint", "delay", 0f, "time", 0.4f, "isLocal", true));

			smartPhoneDisplayManager("icon");

			mainCameraGameObject.GetComponent<UnityStandardAssets.ImageEffects.Blur>().enabled = false;

			helpButtonGameObject.SetActive(false);

		}else{
			SingletonMonoBehaviour<AudioManager>.Instance.PlaySE("click_2");

            // Badges are recounted on every open, so they match the Singleton lists at the moment
            // the menu appears.
            showNewIconFunction();


			// hideMainUIFunction deactivates menuPanelGameObject and the help button, so the lines
			// below must run after it to bring them back; reversing the order would leave the menu
			// hidden.
			hideMainUIFunction();

			menuSubCloseButtonGameObject.SetActive(true);
			menuPanelGameObject.SetActive(true);
			helpButtonGameObject.SetActive(true);

			// Starting from the closed y each time makes the slide to -65 look the same, wherever
			// an earlier tween stopped.
			menuPanelGameObject.transform.localPosition = new Vector2(0, -384);
			iTween.MoveTo(menuPanelGameObject, iTween.Hash("y", -65, "easeType", "easeOutQuint", "delay", 0f, "time", 0.4f, "isLocal", true));

			smartPhoneDisplayManager("close");

			// The level-up button stops taking clicks and moves down to local y -192 while the
			// menu is open.
			levelUpButton.GetComponent<UnityEngine.UI.Button>().interactable = false;
			iTween.MoveTo(levelUpButton, iTween.Hash("y", -192, "easeType", "easeOutQuad", "delay", 0f, "time", 0.2f, "isLocal", true));

			mainCameraGameObject.GetComponent<UnityStandardAssets.ImageEffects.Blur>().enabled = true;
		}
		}

	}

	/// <summary>
	/// Each scene button follows the same pattern: click sound, show the content loading panel, ask
	/// FadeManager to load the named scene asynchronously, then fade the panel in. The scene name
	/// string must match a scene in the build.
	/// </summary>
	public void fishButtonCallback() {
		SingletonMonoBehaviour<AudioManager>.Instance.PlaySE("click_1");

		contentsLoadPanelGameObject.SetActive(true);
		SingletonMonoBehaviour<FadeManager>.Instance.LoadAsyncLevel ("UI_fish");

		contentsLoadPanelGameObject.GetComponent<AwaBackground>().fadeInFunction();

	}

	public void catButtonCallback() {
		SingletonMonoBehaviour<AudioManager>.Instance.PlaySE("click_1");

		contentsLoadPanelGameObject.SetActive(true);
		SingletonMonoBehaviour<FadeManager>.Instance.LoadAsyncLevel ("UI_cat");

		contentsLoadPanelGameObject.GetComponent<AwaBackground>().fadeInFunction();

	}

	public void shopButtonCallback() {
		SingletonMonoBehaviour<AudioManager>.Instance.PlaySE("click_1");

		// Clears the shared shop mode so a value left by an earlier caller is not carried into
		// UI_shop.
		Singleton.shopModeString = "";

		contentsLoadPanelGameObject.SetActive(true);
		SingletonMonoBehaviour<FadeManager>.Instance.LoadAsyncLevel ("UI_shop");

		contentsLoadPanelGameObject.GetComponent<AwaBackground>().fadeInFunction();

	}

	public void goodsButtonCallback() {
		SingletonMonoBehaviour<AudioManager>.Instance.PlaySE("click_1");

		// The mode goes through the shared Singleton because the scene load takes only a scene
		// name.
		Singleton.goodsModeString = "goods";

		contentsLoadPanelGameObject.SetActive(true);
		SingletonMonoBehaviour<FadeManager>.Instance.LoadAsyncLevel ("GoodsScene");

		contentsLoadPanelGameObject.GetComponent<AwaBackground>().fadeInFunction();

	}

	public void bottleButtonCallback() {
		SingletonMonoBehaviour<AudioManager>.Instance.PlaySE("click_1");

		contentsLoadPanelGameObject.SetActive(true);
		SingletonMonoBehaviour<FadeManager>.Instance.LoadAsyncLevel ("UI_bottle");

		contentsLoadPanelGameObject.GetComponent<AwaBackground>().fadeInFunction();

	}

	public void userStoryButtonCallback() {
		SingletonMonoBehaviour<AudioManager>.Instance.PlaySE("click_1");

		contentsLoadPanelGameObject.SetActive(true);
		SingletonMonoBehaviour<FadeManager>.Instance.LoadAsyncLevel ("UI_story");

		contentsLoadPanelGameObject.GetComponent<AwaBackground>().fadeInFunction();

	}

	public void settingButtonCallback() {
		SingletonMonoBehaviour<AudioManager>.Instance.PlaySE("click_1");

		contentsLoadPanelGameObject.SetActive(true);
		SingletonMonoBehaviour<FadeManager>.Instance.LoadAsyncLevel ("UI_setting");

		contentsLoadPanelGameObject.GetComponent<AwaBackground>().fadeInFunction();


	}

	/// <summary>
	/// Toggles the camera sub-panel. Opening hides the menu's "menu" child and grows the panel in
	/// 0.15 s from scale 0.2873563 at (-62, -44) to scale 1 at (0, 8). Closing runs the same tweens
	/// in reverse.
	/// </summary>
	public void cameraButtonCallback(){

		SingletonMonoBehaviour<AudioManager>.Instance.PlaySE("click_1");

		if(cameraSubGameObject.activeSelf){
			menuPanelGameObject.transform.Find("menu").gameObject.SetActive(true);

			cameraSubGameObject.transform.localScale = new Vector3(1f, 1f, 1f);
			cameraSubGameObject.transform.localPosition = new Vector3(0f, 8f, 0f);
			// iTween sends the oncomplete message by name to this gameObject, so
			// endCameraSubFunction deactivates the panel only after the shrink finishes; renaming
			// that method stops the panel from being hidden.
			iTween.ScaleTo(cameraSubGameObject, iTween.Hash("x", 0.2873563f, "y", 0.2873563f, "z", 0.2873563f, "easeType", "easeOutQuad", "delay", 0f, "time", 0.15f, "isLocal", true, "oncomplete", "endCameraSubFunction", "oncompletetarget", this.gameObject));
			iTween.MoveTo(cameraSubGameObject, iTween.Hash("x", -62, "y", -44, "easeType", "easeOutQuad", "delay", 0f, "time", 0.15f, "isLocal", true));

		} else {

			cameraSubGameObject.SetActive(true);
			menuPanelGameObject.transform.Find("menu").gameObject.SetActive(false);

			cameraSubGameObject.transform.localScale = new Vector3(0.2873563f, 0.2873563f, 0.2873563f);
			cameraSubGameObject.transform.localPosition = new Vector3(-62f, -44f, 0f);
			iTween.ScaleTo(cameraSubGameObject, iTween.Hash("x", 1, "y", 1, "z", 1, "easeType", "easeOutQuad", "delay", 0f, "time", 0.15f, "isLocal", true));
			iTween.MoveTo(cameraSubGameObject, iTween.Hash("x", 0, "y", 8, "easeType", "easeOutQuad", "delay", 0f, "time", 0.15f, "isLocal", true));
		}

	}

	/// <summary>
	/// Sets the tint of the camera sub-panel's Image component to the given color.
	/// </summary>
	private void UpdateCameraSubColorHandler(Color color) {
		cameraSubGameObject.GetComponent<UnityEngine.UI.Image>().color = color;
	}

	private void endCameraSubFunction(){
		cameraSubGameObject.SetActive(false);
	}

	/// <summary>
	/// Hides the banner ad and deactivates every main screen control, the menu panel and the camera
	/// move/rotate button included.
	/// </summary>
	private void hideMainUIFunction() {
		SingletonMonoBehaviour<AdmobManager>.Instance.BannerHide();

		menuButtonGameObject.SetActive(false);
		menuPanelGameObject.SetActive(false);
		helpButtonGameObject.SetActive(false);
		clockButtonGameObject.SetActive(false);
		moneySetPanel.SetActive(false);
		levelUpButton.SetActive(false);
		bottleOpenButtonGameObject.SetActive(false);
		cameraMoveRotateButtonGameObject.SetActive(false);
	}

	/// <summary>
	/// Brings back the menu button, money panel, level-up button and bottle-open button. It does
	/// not activate the menu panel, help button or camera move/rotate button.
	/// </summary>
	private void showMainUIFunction() {
		SingletonMonoBehaviour<AdmobManager>.Instance.BannerShow(false);
		menuButtonGameObject.SetActive(true);

		// A stored "clock" value of 0 shows the clock button; any other value hides it.
		if(ObscuredPrefs.GetInt("clock") == 0){
			clockButtonGameObject.SetActive(true);
		}else{
			clockButtonGameObject.SetActive(false);
		}

		moneySetPanel.SetActive(true);

		levelUpButton.SetActive(true);

		bottleOpenButtonGameObject.SetActive(true);
	}

	/// <summary>
	/// For fish, cat and shop in turn, a count above zero shows that button's badge with the number
	/// (3 new fish shows "3"); zero hides it. Every path menu/&lt;button&gt;/Image/TextMesh must
	/// exist, or Find returns null and the call throws.
	/// </summary>
	private void showNewIconFunction() {

		int localNewFishCount = getNewNumberFishFunction();
		if(localNewFishCount > 0){

			Debug.Log(localNewFishCount);
			menuPanelGameObject.transform.Find("menu").Find("fishButton").Find("Image").gameObject.SetActive(true);
			menuPanelGameObject.transform.Find("menu").Find("fishButton").Find("Image").Find("TextMesh").GetComponent<TextMeshProUGUI>().text = localNewFishCount.ToString();

		}else{
			menuPanelGameObject.transform.Find("menu").Find("fishButton").Find("Image").gameObject.SetActive(false);
		}


		int localNewCatCount = getNewNumberCatFunction();
		if(localNewCatCount > 0){

			Debug.Log(localNewCatCount);
			menuPanelGameObject.transform.Find("menu").Find("catButton").Find("Image").gameObject.SetActive(true);
			menuPanelGameObject.transform.Find("menu").Find("catButton").Find("Image").Find("TextMesh").GetComponent<TextMeshProUGUI>().text = localNewCatCount.ToString();

		}else{
			menuPanelGameObject.transform.Find("menu").Find("catButton").Find("Image").gameObject.SetActive(false);
		}


		int localNewShopCount = getNewNumberGoodsFunction();
		if(localNewShopCount > 0){

			Debug.Log(localNewShopCount);
			menuPanelGameObject.transform.Find("menu").Find("shopButton").Find("Image").gameObject.SetActive(true);
			menuPanelGameObject.transform.Find("menu").Find("shopButton").Find("Image").Find("TextMesh").GetComponent<TextMeshProUGUI>().text = localNewShopCount.ToString();

		}else{
			menuPanelGameObject.transform.Find("menu").Find("shopButton").Find("Image").gameObject.SetActive(false);
		}

	}

	/// <summary>
	/// Walks every localization term under "fish/name" and takes the third path segment as the key,
	/// so "fish/name/a" gives "a". Each term counts once when its key is in haveNewFishList. List
	/// entries with no matching term are not counted, and a term with fewer than three segments
	/// throws IndexOutOfRangeException.
	/// </summary>
	private int getNewNumberFishFunction() {
		int localNewFishCount = 0;

		List<string> termsList = LocalizationManager.GetTermsList("fish/name");

		for (int i = 0; i < termsList.Count; i++) { 

			string fishKeyString = termsList[i].Split('/')[2];

			if(Singleton.haveNewFishList.Contains(fishKeyString)){
				localNewFishCount++;
			}

		}



		return localNewFishCount;
	}

	/// <summary>
	/// Counts the character keys that are also in haveNewCatList. Names in the list with no entry
	/// in characterHeartDictionary are ignored.
	/// </summary>
	private int getNewNumberCatFunction() {
		int localNewCatCount = 0;

		//キャラ
		foreach(KeyValuePair<string, ObscuredInt> kvp in Singleton.characterHeartDictionary) {

			if(Singleton.haveNewCatList.Contains(kvp.Key)){
				localNewCatCount++;
			}

		}

		return localNewCatCount;
	}

	/// <summary>
	/// Counts shop goods whose required level equals the player's level and whose key is not yet in
	/// haveShopGoodsDictionary, and tracks the highest required level. Example: goods at levels 1,
	/// 2 and 3 with player level 2, two level-2 items and one of them owned, returns 1. At player
	/// level 4 the highest level, 3, is below 4, so the result is 0.
	/// </summary>
	private int getNewNumberGoodsFunction() {
		bool finishPlayerLevelBool = true;
		bool hasPlayerLevelBool = false;

		int maxLevelInt = 0;
		int newItemInt = 0;

		//ショップ全部への参照
		List<string> termsList = LocalizationManager.GetTermsList("shop_goods/param");

		for (int i = 0; i < termsList.Count; i++) { 

			Singleton.GoodsClass _GoodsClass;
			int needPlayerLevel = 0;

			// Each term's translation for the current language must be JSON that JsonUtility can
			// read into GoodsClass.
			_GoodsClass = JsonUtility.FromJson<Singleton.GoodsClass>(ScriptLocalization.Get(termsList[i]));

			needPlayerLevel = _GoodsClass.level;

			if(maxLevelInt < needPlayerLevel){
				maxLevelInt = needPlayerLevel;
			}


			if(needPlayerLevel == (int)Singleton.playerLevelInt){
				// The owned-goods key is the third segment of the term path, the same scheme used
				// for fish terms.
				if(!Singleton.haveShopGoodsDictionary.ContainsKey(termsList[i].Split('/')[2])){
					hasPlayerLevelBool = true;
					newItemInt++;
				}
			}

		}
		if(maxLevelInt <  (int)Singleton.playerLevelInt || !hasPlayerLevelBool){
			finishPlayerLevelBool = false;
			newItemInt = 0;
		}



		return newItemInt;
	}


	//-----動画・静止画
	public void stillButtonCallback(){
		// Still mode sets the mode string that shutterButtonCallback reads, then resets the
		// shutter to a white icon at scale 1 and position (0, -127). A video recording leaves the
		// shutter at scale 0.64, so this reset is needed.
		SingletonMonoBehaviour<AudioManager>.Instance.PlaySE("click_1");

		cameraModeString = "still";

		hideMainUIFunction();

		shutterButtonGameObject.SetActive(true);
		shutterButtonGameObject.transform.Find("shootImage").GetComponent<SVGImporter.SVGImage>().color = new Color32(255, 255, 255, 255);
		shutterButtonGameObject.transform.localScale = new Vector3(1f, 1f, 1f);
		shutterButtonGameObject.transform.localPosition = new Vector3(0f, -127f, 0f);
		bottlePrevButtonGameObject.SetActive(true);

		menuSubCloseButtonGameObject.SetActive(false);

		mainCameraGameObject.GetComponent<UnityStandardAssets.ImageEffects.Blur>().enabled = false;
		cameraStillVideoButtonGameObject.SetActive(true);

		cameraStillVideoButtonCallback("still");
	}
	public void videoButtonCallback(){
		SingletonMonoBehaviour<AudioManager>.Instance.PlaySE("click_1");

		cameraModeString = "video";

		hideMainUIFunction();

		shutterButtonGameObject.SetActive(true);

		// Only the icon color and the mode string differ from still mode.
		shutterButtonGameObject.transform.Find("shootImage").GetComponent<SVGImporter.SVGImage>().color = new Color32(252, 81, 29, 255);
		shutterButtonGameObject.transform.localScale = new Vector3(1f, 1f, 1f);
		shutterButtonGameObject.transform.localPosition = new Vector3(0f, -127f, 0f);
		bottlePrevButtonGameObject.SetActive(true);

		menuSubCloseButtonGameObject.SetActive(false);

		mainCameraGameObject.GetComponent<UnityStandardAssets.ImageEffects.Blur>().enabled = false;
		cameraStillVideoButtonGameObject.SetActive(true);

		cameraStillVideoButtonCallback("video");
	}

	public void arButtonCallback(){
		SingletonMonoBehaviour<AudioManager>.Instance.PlaySE("click_1");

		contentsLoadPanelGameObject.SetActive(true);
		SingletonMonoBehaviour<FadeManager>.Instance.LoadAsyncLevel ("ARScene");

		contentsLoadPanelGameObject.GetComponent<AwaBackground>().fadeInFunction();

	}

	/// <summary>
	/// In video mode the shootImage child's active state tracks recording. While it is visible a
	/// press starts recording, swaps in the stop icon, hides the mode and back buttons, and shrinks
	/// the shutter to 0.64. Otherwise the press stops the recording, plays it back and restores the
	/// controls. Any mode string other than "video" takes the still path.
	/// </summary>
	public void shutterButtonCallback(){

		if(cameraModeString == "video") {

			SingletonMonoBehaviour<AudioManager>.Instance.PlaySE("click_2");
			if(shutterButtonGameObject.transform.Find("shootImage").gameObject.activeSelf){
				//動画
				Everyplay.StartRecording();

				shutterButtonGameObject.transform.Find("shootImage").gameObject.SetActive(false);
				shutterButtonGameObject.transform.Find("stopImage").gameObject.SetActive(true);

				cameraStillVideoButtonGameObject.SetActive(false);
				bottlePrevButtonGameObject.SetActive(false);

				shutterButtonGameObject.transform.localScale = new Vector3(0.64f, 0.64f, 0.64f);
				// Copies the local position of the shutterButtonPosition object, so the recording
				// layout is set in the scene and not in code.
				shutterButtonGameObject.transform.localPosition = shutterButtonPosition.transform.localPosition;

			}else{
				Everyplay.StopRecording();
				Everyplay.PlayLastRecording();

				shutterButtonGameObject.transform.Find("shootImage").gameObject.SetActive(true);
				shutterButtonGameObject.transform.Find("stopImage").gameObject.SetActive(false);

				cameraStillVideoButtonGameObject.SetActive(true);
				bottlePrevButtonGameObject.SetActive(true);

				shutterButtonGameObject.transform.localScale = new Vector3(1f, 1f, 1f);
				shutterButtonGameObject.transform.localPosition = new Vector3(0f, -127f, 0f);


                // Reads, adds one and writes the stored count, then saves at once so the count
                // survives if the app closes.
                ObscuredPrefs.SetInt("useVideoInt", ObscuredPrefs.GetInt("useVideoInt") + 1);
                ObscuredPrefs.Save();

                Singleton.checkAchieveFunction("use_video");
			}

		}else{
			// Mode, shutter, back and camera-move buttons are hidden before the capture so they do
			// not appear in the screenshot. The coroutine calls endCaptureFunction when it is
			// done.
			SingletonMonoBehaviour<AudioManager>.Instance.PlaySE("camera");

			cameraStillVideoButtonGameObject.SetActive(false);
			shutterButtonGameObject.SetActive(false);
			bottlePrevButtonGameObject.SetActive(false);
			// The title image is shown only while the screenshot is taken, so it appears in the
			// shared picture. sharePhotoFunction hides it again.
			titleImageGameObject.SetActive(true);

			cameraMoveRotateButtonGameObject.SetActive(false);

			// The file name "ss.png" must match the name sharePhotoFunction reads from GetImgPath.
			StartCoroutine(ScreenshotCaptor.Capture("ss.png", endCaptureFunction));

		}


	}
	void endCaptureFunction(){
		loadingPanelGameObject.SetActive(true);
		// Invoke finds sharePhotoFunction by name, so renaming it breaks sharing without a compile
		// error.
		Invoke("sharePhotoFunction", 2f);
	}
	/// <summary>
	/// Fills the share_photo text with the app name, share URL and hashtag as format arguments 0, 1
	/// and 2, then shares ss.png from GetImgPath. It then restores the shutter controls, hides the
	/// title image, raises useStillInt and sharePhotoInt with an achievement check for each, and
	/// finally calls UnityiOS.RequestPermissions.
	/// </summary>
	void sharePhotoFunction(){
		loadingPanelGameObject.SetActive(false);
		SocialConnector.SocialConnector.Share(String.Format(ScriptLocalization.Get("ui/common/share_photo"), ScriptLocalization.Get("info/app_name_full"), ScriptLocalization.Get("info/share_url"), ScriptLocalization.Get("ui/common/hashtag")), string.Empty, Path.Combine(GetImgPath, "ss.png"));

		cameraStillVideoButtonGameObject.SetActive(true);
		shutterButtonGameObject.SetActive(true);
		bottlePrevButtonGameObject.SetActive(true);
		titleImageGameObject.SetActive(false);

		ObscuredPrefs.SetInt("useStillInt", ObscuredPrefs.GetInt("useStillInt") + 1);
		ObscuredPrefs.Save();

		Singleton.checkAchieveFunction("use_still");

		ObscuredPrefs.SetInt("sharePhotoInt", ObscuredPrefs.GetInt("sharePhotoInt") + 1);
		ObscuredPrefs.Save();

		Singleton.checkAchieveFunction("share_photo");

		UnityiOS.RequestPermissions();
	}
	/// <summary>
	/// saveBottleFileFunction builds its bottle folder path from the same persistentDataPath root,
	/// not from this property.
	/// </summary>
	string GetImgPath
	{
		get { return Application.persistentDataPath; }
	}

	public void stickerButtonCallback() {
		SingletonMonoBehaviour<AudioManager>.Instance.PlaySE("click_1");

		contentsLoadPanelGameObject.SetActive(true);
		SingletonMonoBehaviour<FadeManager>.Instance.LoadAsyncLevel ("MakeScene");

		contentsLoadPanelGameObject.GetComponent<AwaBackground>().fadeInFunction();
	}


	/// <summary>
	/// Posts mode=load and key=bottle. A transport error or a body containing "ERROR_" goes to
	/// getBottleError. The error body is passed as the error key, so it becomes part of the
	/// localization term looked up there.
	/// </summary>
	IEnumerator getBottleRequest(){
		string url = "https://www.api-server.example/api/soc/index.php";
		WWWForm form = new WWWForm();
		form.AddField("mode", "load");
		form.AddField("key", "bottle");

		using (WWW www = new WWW (url, form)) {
			yield return www;

			if (!string.IsNullOrEmpty(www.error)) {
				Debug.LogError ("www Error:" + www.error);

				getBottleError(www.error);
				yield break;
			}

			if(www.text.IndexOf("ERROR_") != -1){
				Debug.LogError ("www Error:" + www.error);

				getBottleError(www.text);

				yield break;
			}



			// The reply is JSON, then "[id]", then an id; for {"fish":"a"}[id]42 this keeps
			// {"fish":"a"}. saveBottleFileFunction splits the full text the same way.
			string bottleJsonString = www.text.Split(new[]{"[id]"}, StringSplitOptions.None)[0];
			if(saveBottleFileFunction(www.text)){//返り値がbool型

				loadingPanelGameObject.SetActive(false);




				// The price is charged only after the file save succeeds, so a failed save costs
				// nothing. The balance was checked before the request was sent and is not checked
				// again here.
				Singleton.haveFishDictionary["fish"] = Singleton.haveFishDictionary["fish"] - getBottleMoneyInt;
				moneySetPanel.GetComponent<Money>().setMoneyFunction();
				initLevelFunction(true);


				//--bottle
				Singleton.BottleClass _bottleClass;
				_bottleClass = JsonUtility.FromJson<Singleton.BottleClass>(bottleJsonString);


				// A fish with no localized name falls back to "fish". That is also the balance
				// key, so an unknown fish adds 1 to the balance instead of a new entry.
				if(ScriptLocalization.Get("fish/name/" + _bottleClass.fish) == string.Empty){
					_bottleClass.fish = "fish";
				}


				// A fish owned for the first time is added with count 1 and also marked new, so
				// the next menu open counts it in the fish badge.
				if(Singleton.haveFishDictionary.ContainsKey(_bottleClass.fish)){
					Singleton.haveFishDictionary[_bottleClass.fish] = Singleton.haveFishDictionary[_bottleClass.fish] + 1;
				}else{
					Singleton.haveFishDictionary.Add(_bottleClass.fish, 1);

                    Singleton.haveNewFishList.Add(_bottleClass.fish);
                    Singleton.saveHaveNewFishFunction();

				}
				Singleton.saveHaveFishFunction();


				moneySetPanel.GetComponent<Money>().setMoneyFunction();
				// The money display and level are refreshed a second time so they include the fish
				// just added.
				initLevelFunction(true);




				//ボトルを閉じて魚開いて終了
				bottlePrevButtonGameObject.SetActive(false);

				bottleOpenButtonGameObject.GetComponent<UnityEngine.UI.Button>().interactable = false;
				iTween.MoveTo(bottleOpenButtonGameObject, iTween.Hash("y", -192, "easeType", "easeOutQuad", "delay", 0f, "time", 0.2f, "isLocal", true));

				// Moves the open button and money panel to y -192 and -208, below the -100 and
				// -144 used by initBottleFunction.
				iTween.MoveTo(moneySetPanel, iTween.Hash("y", -208, "easeType", "easeOutQuad", "delay", 0f, "time", 0.2f, "isLocal", true));

				// The flag is set before the additive load starts. The additive mode keeps this
				// scene loaded under UI_bottle.
				Singleton.openBottleBool = true;

				SceneManager.LoadSceneAsync("UI_bottle", LoadSceneMode.Additive);
				mainCameraGameObject.GetComponent<UnityStandardAssets.ImageEffects.Blur>().enabled = true;

                // Find returns null when fishPanel has no "bottle" child, and reading .gameObject
                // then throws.
                Destroy(fishPanel.transform.Find("bottle").gameObject);

				Singleton.setTimeFunction("bottleTime");





				// Marks the bottle as opened, clears the stored bottlePositionInt string, and
				// saves before the open count is raised.
				ObscuredPrefs.SetBool("bottleOpenBool", true);
				ObscuredPrefs.SetString("bottlePositionInt", "");

				ObscuredPrefs.Save();



                ObscuredPrefs.SetInt("openBottleInt", ObscuredPrefs.GetInt("openBottleInt") + 1);
				ObscuredPrefs.Save();

				}else{
					getBottleError("ERROR_SaveFile");
				}
		}
	}

	/// <summary>
	/// Shows the error window and hides the loading panel. "not found", or any text containing "404
	/// Not Found", shows the open_bottle message. Any other value is looked up as "ui/error/" plus
	/// the value, so "ERROR_SaveFile" reads "ui/error/ERROR_SaveFile". The raw value is then added
	/// in brackets on a new line.
	/// </summary>
	private void getBottleError(string error = ""){

		windowPanelGameObject.SetActive(true);
		loadingPanelGameObject.SetActive(false);

		if(error == "not found" || error.IndexOf("404 Not Found") > -1){
			windowPanelGameObject.transform.Find("window").Find("Text").GetComponent<Text>().text = ScriptLocalization.Get("ui/error/open_bottle") + "\n[" + error + "]";
		}else{
			windowPanelGameObject.transform.Find("window").Find("Text").GetComponent<Text>().text = ScriptLocalization.Get("ui/error/" + error) + "\n[" + error + "]";
		}

		Singleton.openWindowAnimationFunction(windowPanelGameObject.transform.Find("window").gameObject);
	}



	/// <summary>
	/// The first close while notificationsWindow is not 1 stores 1 and calls initClockFunction, so
	/// that call happens once for as long as the stored value stays 1.
	/// </summary>
	public void getBottleErrorCloseButtonCallback(){
		SingletonMonoBehaviour<AudioManager>.Instance.PlaySE("click_1");

		windowPanelGameObject.SetActive(false);

		if(ObscuredPrefs.GetInt("notificationsWindow") != 1){
			ObscuredPrefs.SetInt("notificationsWindow", 1);
			ObscuredPrefs.Save();

			initClockFunction();
		}
	}

	/// <summary>
	/// Writes the bottle JSON to persistentDataPath/bottle under a name made from local time and
	/// the reply id, as M-D-YYYY_H-m-s=id without zero padding. When that file exists it tries the
	/// same stamp with _1, _2 and so on before "=". A reply without "[id]" uses "null" as the id.
	/// It returns false on a caught storage or IO error.
	/// </summary>
	private bool saveBottleFileFunction(string jsonText = ""){

		string[] localizationID = jsonText.Split(new[]{"[id]"}, StringSplitOptions.None);


		string saveFileName;

		try
		{
			string dirPath = Application.persistentDataPath + "/bottle";
			if(!Directory.Exists(dirPath)){
				Directory.CreateDirectory(dirPath);
			}


			string fileName;
			int i = 0;
			// The clock is read again on each pass, so the time part can also change while the
			// counter keeps rising.
			do{
				System.DateTime now = System.DateTime.Now;

				if(i == 0){
					if(localizationID.Length >= 2){
						saveFileName = now.Month + "-" + now.Day + "-" + now.Year + "_" + now.Hour + "-" + now.Minute  + "-" + now.Second + "=" + localizationID[1];
					}else{
						saveFileName = now.Month + "-" + now.Day + "-" + now.Year + "_" + now.Hour + "-" + now.Minute  + "-" + now.Second + "=" + "null";
					}
				}else{
					if(localizationID.Length >= 2){
						saveFileName = now.Month + "-" + now.Day + "-" + now.Year + "_" + now.Hour + "-" + now.Minute  + "-" + now.Second + "_" + i + "=" + localizationID[1];
					}else{
						saveFileName = now.Month + "-" + now.Day + "-" + now.Year + "_" + now.Hour + "-" + now.Minute  + "-" + now.Second + "_" + i + "=" + "null";
					}
				}

				fileName = Application.persistentDataPath + "/bottle/" + saveFileName + ".json";
				i++;
			}while(File.Exists(fileName));




			Singleton.BottleClass _bottleClass;
			// Parses the JSON again and applies the same unknown-fish fallback, so the saved file
			// holds the replaced name and only the fields that BottleClass serializes.
			_bottleClass = JsonUtility.FromJson<Singleton.BottleClass>(localizationID[0]);


			if(ScriptLocalization.Get("fish/name/" + _bottleClass.fish) == string.Empty){
				_bottleClass.fish = "fish";
			}

			string latestJson = JsonUtility.ToJson(_bottleClass);


			StreamWriter sw;
			FileInfo fi = new FileInfo(fileName);
			sw = fi.CreateText();
			sw.WriteLine(latestJson);
			sw.Flush();
			sw.Close();
		}
		catch(System.IO.IsolatedStorage.IsolatedStorageException)
		{
			print ("ReadFile was not found!!");
			return false;
		}
		catch(System.IO.IOException)
		{
			print ("ReadFile Error!!");
			return false;
		}

		// The name is stored without ".json" at index 0, so bottleList stays newest first, and the
		// list is saved at once.
		Singleton.bottleList.Insert(0, saveFileName);
		Singleton.saveBottleFunction();


		return true;
	}

	/// <summary>
	/// Sets up the bottle view: hides the main controls, shows the open and back buttons with the
	/// price, and slides the button to y -100 and the money panel to -144. Over 0.6 s it moves the
	/// camera axis to go's world position with zero rotation and the camera to local (0, 2, -9).
	/// </summary>
	private void initBottleFunction(GameObject go){
		Debug.Log("bottle");

		hideMainUIFunction();

		bottleOpenButtonGameObject.SetActive(true);
		bottlePrevButtonGameObject.SetActive(true);

		bottleOpenButtonGameObject.transform.Find("priceTextMesh").GetComponent<TextMeshProUGUI>().text = getBottleMoneyInt.ToString();

		bottleOpenButtonGameObject.GetComponent<UnityEngine.UI.Button>().interactable = true;
		iTween.MoveTo(bottleOpenButtonGameObject, iTween.Hash("y", -100, "easeType", "easeOutQuad", "delay", 0f, "time", 0.2f, "isLocal", true));

		moneySetPanel.SetActive(true);
		iTween.MoveTo(moneySetPanel, iTween.Hash("y", -144, "easeType", "easeOutQuad", "delay", 0f, "time", 0.2f, "isLocal", true));

		iTween.MoveTo(cameraAxisGameObject, iTween.Hash("x", go.transform.position.x, "y", go.transform.position.y, "z", go.transform.position.z, "easeType", "easeOutQuad", "delay", 0f, "time", 0.6f, "isLocal", false));

		iTween.RotateTo(cameraAxisGameObject, iTween.Hash("x", 0, "y", 0, "z", 0, "easeType", "easeOutQuad", "delay", 0f, "time", 0.6f, "isLocal", true));

		iTween.MoveTo(mainCameraGameObject, iTween.Hash("x", 0, "y", 2f, "z", -9f, "easeType", "easeOutQuad", "delay", 0f, "time", 0.6f, "isLocal", true));
		iTween.RotateTo(mainCameraGameObject, iTween.Hash("x", 0, "y", 0, "z", 0, "easeType", "easeOutQuad", "delay", 0f, "time", 0.6f, "isLocal", true));
	}

	/// <summary>
	/// With enough balance it plays the coin sound, shows the loading panel and starts the request.
	/// Otherwise the button and money panel pulse their x scale 1.1, 1, 1.1, 1 at delays 0, 0.1,
	/// 0.2 and 0.3 s, each step lasting 0.1 s.
	/// </summary>
	public void openBottleButtonCallback(){

		if(Singleton.haveFishDictionary["fish"] >= getBottleMoneyInt){


			SingletonMonoBehaviour<AudioManager>.Instance.PlaySE("coin");

			loadingPanelGameObject.SetActive(true);
			StartCoroutine(getBottleRequest());



		}else{
			SingletonMonoBehaviour<AudioManager>.Instance.PlaySE("bad");

			iTween.ScaleTo(bottleOpenButtonGameObject, iTween.Hash("x", 1.1f, "easeType", "easeOutQuad", "delay", 0f, "time", 0.1f, "isLocal", true));
			iTween.ScaleTo(bottleOpenButtonGameObject, iTween.Hash("x", 1, "easeType", "easeOutQuad", "delay", 0.1f, "time", 0.1f, "isLocal", true));
			iTween.ScaleTo(bottleOpenButtonGameObject, iTween.Hash("x", 1.1f, "easeType", "easeOutQuad", "delay", 0.2f, "time", 0.1f, "isLocal", true));
			// Only the button's last step carries the callback, so errorShakeEndFunction runs
			// once, after about 0.4 s.
			iTween.ScaleTo(bottleOpenButtonGameObject, iTween.Hash("x", 1, "easeType", "easeOutQuad", "delay", 0.3f, "time", 0.1f, "isLocal", true, "oncomplete", "errorShakeEndFunction", "oncompletetarget", this.gameObject));

			iTween.ScaleTo(moneySetPanel, iTween.Hash("x", 1.1f, "easeType", "easeOutQuad", "delay", 0f, "time", 0.1f, "isLocal", true));
			iTween.ScaleTo(moneySetPanel, iTween.Hash("x", 1, "easeType", "easeOutQuad", "delay", 0.1f, "time", 0.1f, "isLocal", true));
			iTween.ScaleTo(moneySetPanel, iTween.Hash("x", 1.1f, "easeType", "easeOutQuad", "delay", 0.2f, "time", 0.1f, "isLocal", true));
			iTween.ScaleTo(moneySetPanel, iTween.Hash("x", 1, "easeType", "easeOutQuad", "delay", 0.3f, "time", 0.1f, "isLocal", true));

		}
	}

}
