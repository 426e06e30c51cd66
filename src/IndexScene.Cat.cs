/*
 * Drives the cat menu of the index scene and the park roster kept in ObscuredPrefs.
 * catMenuFunction opens the menu over a tapped cat and records the cat's grandparent object as
 * selectCharacterGameObject. While Singleton.modeString is "catMenu",
 * changeFukidashiPositionFunction keeps the menu over that cat and eases the camera toward it on
 * each call. The story and change callbacks act on that selection: one loads StoryScene with a
 * file name built from the cat's story progress, and the other removes the cat from the park
 * roster, makes it the main character and reloads IndexScene. The remaining methods spawn cat
 * models, attach hand props and rebuild the roster from placed goods and the list of arriving
 * cats.
 */
using UnityEngine;
using UnityEngine.UI;
using CodeStage.AntiCheat.ObscuredTypes;
using System.Collections.Generic;
using System;
using I2.Loc;

public partial class IndexScene : MonoBehaviour {

	/// <summary>
	/// Opens the button set over the tapped object and stores its grandparent, the cat root, as the
	/// selection that changeFukidashiPositionFunction and both button callbacks later read.
	/// </summary>
	void catMenuFunction(GameObject go){
		Vector2 canvasSize = Vector2.zero;
		var uiCamera = uiCameraGameObject.GetComponent<Camera>();
		var mainCamera = mainCameraGameObject.GetComponent<Camera>();
		var canvasRect = canvas.GetComponent<RectTransform>();
		// The cat is drawn by the main camera but the canvas uses the UI camera, so the world
		// point is first projected to the screen and then mapped into canvas-local coordinates.
		Vector2 canvasSizePosition = RectTransformUtility.WorldToScreenPoint(mainCamera,go.transform.position);
		RectTransformUtility.ScreenPointToLocalPointInRectangle(canvasRect,canvasSizePosition,uiCamera,out canvasSize);
		float posX = canvasSize.x;
		// The menu sits 48 units above the projected point, then each axis is clamped, y to ±135
		// and x to ±159. For example, a local point of (200, 100) becomes (200, 148) and then
		// (159, 135).
		float posY = canvasSize.y + 48;
		if(posY > 135){
			posY = 135;
		} else if(posY < -135){
			posY = -135;
		}
		if(posX > 159){
			posX = 159;
		} else if(posX < -159){
			posX = -159;
		}
		catMenuButtonSetGameObject.SetActive(true);
		catMenuCloseButtonGameObject.SetActive(true);
		catMenuButtonSetGameObject.GetComponent<RectTransform>().localPosition = new Vector2(posX,posY);
		// The change button is hidden when the tapped cat is already the main character or has no
		// entry in characterHeartDictionary. The story button is then centred, with an unrotated
		// image and a bottom-centre pivot. Otherwise both buttons show, and the story button
		// shifts 16 units left, its image turns 45 degrees and its pivot moves to bottom-right.
		if(go.transform.parent.parent.gameObject == characterMainGameObject || !Singleton.characterHeartDictionary.ContainsKey(go.transform.parent.parent.gameObject.name)){
			catMenuButtonSetGameObject.transform.Find("changeButton").gameObject.SetActive(false);
			catMenuButtonSetGameObject.transform.Find("storyButton").transform.localPosition = new Vector2(0,0);
			catMenuButtonSetGameObject.transform.Find("storyButton").Find("Image").transform.localEulerAngles = new Vector3(0,0,0);
			catMenuButtonSetGameObject.transform.Find("storyButton").GetComponent<RectTransform>().pivot = new Vector2(0.5f,0f);
		} else {
			catMenuButtonSetGameObject.transform.Find("changeButton").gameObject.SetActive(true);
			catMenuButtonSetGameObject.transform.Find("storyButton").transform.localPosition = new Vector2(-16,0);
			catMenuButtonSetGameObject.transform.Find("storyButton").Find("Image").transform.localEulerAngles = new Vector3(0,0,45);
			catMenuButtonSetGameObject.transform.Find("storyButton").GetComponent<RectTransform>().pivot = new Vector2(1f,0f);
		}
		selectCharacterGameObject = go.transform.parent.parent.gameObject;
		// Both scales are zeroed before tweening so the buttons grow from nothing. The change
		// button starts 0.1 s after the story button.
		catMenuButtonSetGameObject.transform.Find("changeButton").localScale = new Vector3(0,0,0);
		catMenuButtonSetGameObject.transform.Find("storyButton").localScale = new Vector3(0,0,0);
		iTween.ScaleTo(catMenuButtonSetGameObject.transform.Find("changeButton").gameObject,iTween.Hash("x",1,"y",1,"z",1, "easeType", "easeOutBack", "delay", 0.1f, "time", 0.2f,"isLocal",true));
		iTween.ScaleTo(catMenuButtonSetGameObject.transform.Find("storyButton").gameObject,iTween.Hash("x",1,"y",1,"z",1, "easeType", "easeOutBack", "delay", 0, "time", 0.2f,"isLocal",true));
		// The camera always tilts to 15 degrees. Only for the main character are the axis and
		// camera tweened here: the axis moves to the cat's position raised by 0.15, and the camera
		// moves to local (0, 3, -17). Other cats are framed by changeFukidashiPositionFunction.
		iTween.RotateTo(mainCameraGameObject,iTween.Hash("x",15,"y",0,"z",0, "easeType", "easeOutQuad", "delay", 0, "time", 1,"isLocal",true));
		if(characterMainGameObject == selectCharacterGameObject){
			iTween.MoveTo(cameraAxisGameObject,iTween.Hash("x",selectCharacterGameObject.transform.position.x,"y",selectCharacterGameObject.transform.position.y + 0.15f,"z",selectCharacterGameObject.transform.position.z, "easeType", "easeOutQuad", "delay", 0, "time", 1,"isLocal",false));
			iTween.MoveTo(mainCameraGameObject,iTween.Hash("x",0,"y",3,"z",-17, "easeType", "easeOutQuad", "delay", 0, "time", 1,"isLocal",true));
			iTween.RotateTo(cameraAxisGameObject,iTween.Hash("x",0,"y",0,"z",0, "easeType", "easeOutQuad", "delay", 0, "time", 1,"isLocal",true));
		}
	}

	/// <summary>
	/// Each call re-projects the selected cat's hips bone and places the menu 76 units above it, or
	/// 48 units above it for the main character. For any other cat, each call also closes one
	/// eighth of the remaining gap to the target camera pose, which gives an easing that slows as
	/// it arrives. For example, a camera at local z -17 moves to -17 + (-8.6 + 17) / 8 = -15.95.
	/// </summary>
	void changeFukidashiPositionFunction(){
		if(Singleton.modeString == "catMenu"){
			GameObject selectCharacterObject = selectCharacterGameObject;
			if(selectCharacterObject != null){
				Vector2 canvasSize = Vector2.zero;
				var uiCamera = uiCameraGameObject.GetComponent<Camera>();
				var mainCamera = mainCameraGameObject.GetComponent<Camera>();
				var canvasRect = canvas.GetComponent<RectTransform>();
				Vector2 canvasSizePosition = RectTransformUtility.WorldToScreenPoint(mainCamera, selectCharacterObject.transform.Find("metarig").Find("hips").position);
				RectTransformUtility.ScreenPointToLocalPointInRectangle(canvasRect, canvasSizePosition, uiCamera ,out canvasSize);
				float posX = canvasSize.x;
				float posY = canvasSize.y + 76;
				if(selectCharacterGameObject == characterMainGameObject){
					posY = canvasSize.y + 48;
				}
				catMenuButtonSetGameObject.transform.localPosition = new Vector2(posX,posY);
				if(selectCharacterGameObject != characterMainGameObject){
					// The target rotation is found by briefly setting the axis's world yaw to the
					// hips yaw plus 180 and reading back its local angles. The original rotation
					// is then restored, so only the eased step below actually turns the axis.
					Vector3 cameraEulerAngles = cameraAxisGameObject.transform.eulerAngles;
					cameraAxisGameObject.transform.eulerAngles = new Vector3(0f,180 + selectCharacterObject.transform.Find("metarig").Find("hips").eulerAngles.y,0f);
					Vector3 nowCharacterEulerAngles = cameraAxisGameObject.transform.localEulerAngles;
					cameraAxisGameObject.transform.eulerAngles = cameraEulerAngles;
					float listValue = 8f;
					mainCameraGameObject.transform.localPosition = new Vector3(mainCameraGameObject.transform.localPosition.x + (0 - mainCameraGameObject.transform.localPosition.x)/listValue,mainCameraGameObject.transform.localPosition.y + (3f - mainCameraGameObject.transform.localPosition.y)/listValue,mainCameraGameObject.transform.localPosition.z +((-8.6f) - mainCameraGameObject.transform.localPosition.z)/listValue);
					cameraAxisGameObject.transform.position = new Vector3(cameraAxisGameObject.transform.position.x + ((selectCharacterObject.transform.Find("metarig").Find("hips").position.x - cameraAxisGameObject.transform.position.x)/listValue),cameraAxisGameObject.transform.position.y + (selectCharacterObject.transform.Find("metarig").Find("hips").position.y - cameraAxisGameObject.transform.position.y)/listValue,cameraAxisGameObject.transform.position.z + (selectCharacterObject.transform.Find("metarig").Find("hips").position.z - cameraAxisGameObject.transform.position.z)/listValue);
					// Each Euler component is blended separately toward the captured angles, using
					// the same 1/8 step as the position.
					cameraAxisGameObject.transform.localEulerAngles = new Vector3(cameraAxisGameObject.transform.localEulerAngles.x + (nowCharacterEulerAngles.x - cameraAxisGameObject.transform.localEulerAngles.x)/listValue,cameraAxisGameObject.transform.localEulerAngles.y + (nowCharacterEulerAngles.y - cameraAxisGameObject.transform.localEulerAngles.y)/listValue,cameraAxisGameObject.transform.localEulerAngles.z + (nowCharacterEulerAngles.z - cameraAxisGameObject.transform.localEulerAngles.z)/listValue);
				}
			}
		}
	}

	/// <summary>
	/// Picks the story file from the cat's progress. A cat with no entry in
	/// characterStoryDictionary uses "0". A cat with stage n uses n if the resource
	/// JSON/story/&lt;name&gt;_n exists, and "loop" otherwise. For example, a cat named "mike" at
	/// stage 3 with no mike_3 resource gets storyFileNameString "mike_loop".
	/// </summary>
	public void storyButtonCallback(){
		SingletonMonoBehaviour<AudioManager>.Instance.PlaySE("click_1");
		nowStoryIdString = "0";
		if(Singleton.characterStoryDictionary.ContainsKey(selectCharacterGameObject.name)){
			int storyInt = (int)Singleton.characterStoryDictionary[selectCharacterGameObject.name];
			string storyPath = "JSON/story/" + selectCharacterGameObject.name + "_" + storyInt;
			if(Resources.Load(storyPath) != null){
				nowStoryIdString = storyInt.ToString();
			} else {
				nowStoryIdString = "loop";
			}
		} else {
			nowStoryIdString = "0";
		}
		// The Singleton story fields are filled in before the scene load starts.
		Singleton.storyModeString = "story";
		Singleton.storyCharacterString = selectCharacterGameObject.name;
		Singleton.storyFileNameString = selectCharacterGameObject.name + "_" + nowStoryIdString;
		// The banner is hidden and the load panel is shown and faded in while StoryScene loads
		// asynchronously.
		SingletonMonoBehaviour<AdmobManager>.Instance.BannerHide();
		contentsLoadPanelGameObject.SetActive(true);
		SingletonMonoBehaviour<FadeManager>.Instance.LoadAsyncLevel("StoryScene");
		contentsLoadPanelGameObject.GetComponent<AwaBackground>().fadeInFunction();

	}

	/// <summary>
	/// If "messageCharacterKey" names the selected cat, it is cleared first. The roster in
	/// "parkCharacterKey" is a list of "@"-joined entries, each starting with a cat name before
	/// "&amp;". Every entry for the selected cat is dropped and the rest are re-joined. For
	/// example, "a&amp;x@b&amp;y@c&amp;z" with b selected becomes "a&amp;x@c&amp;z".
	/// </summary>
	public void changeButtonCallback(){
		SingletonMonoBehaviour<AudioManager>.Instance.PlaySE("click_1");
		if(ObscuredPrefs.GetString("messageCharacterKey") == selectCharacterGameObject.name){
			ObscuredPrefs.SetString("messageCharacterKey",string.Empty);
			ObscuredPrefs.Save();
		}
		List<string> parkCharacterList = new List<string>();
		parkCharacterList.AddRange (ObscuredPrefs.GetString("parkCharacterKey").Split ("@" [0]));
		List<string> returnList = new List<string>();
		for (int a = 0; a < parkCharacterList.Count; a++) {
			if (parkCharacterList [a].Split ("&" [0]) [0] != selectCharacterGameObject.name) {
				returnList.Add (parkCharacterList [a]);
			}
		}
		string returnString = string.Empty;
		for (int i = 0; i < returnList.Count; i++) {
			returnString += returnList[i];
			// "@" goes only between entries, so a single survivor is stored with no separator.
			if (i != returnList.Count - 1 && returnList.Count != 1) {
				returnString += "@";
			}
		}
		ObscuredPrefs.SetString("parkCharacterKey",returnString);
		// The selected cat becomes the main character, and IndexScene is reloaded so the new
		// roster and main character take effect.
		ObscuredPrefs.SetString("mainCharacterKey",selectCharacterGameObject.name);
		ObscuredPrefs.Save();
		SingletonMonoBehaviour<FadeManager>.Instance.LoadLevel("IndexScene",1f);
	}

	/// <summary>
	/// Draws a random name from the comma-separated "comeCatList", and a non-empty chara overrides
	/// it. The model path comes from the localization key "cat_&lt;name&gt;/model" and falls back
	/// to "custom/&lt;name&gt;" when that key is empty or null.
	/// </summary>
	GameObject getRandomCharacterFunction(string chara = ""){
		string[] charaArray = ObscuredPrefs.GetString("comeCatList").Split(","[0]);
		string nowCharaString =	charaArray[UnityEngine.Random.Range(0,charaArray.Length)];
		if(chara != string.Empty){
			nowCharaString = chara;
		}
		string catModel = ScriptLocalization.Get("cat_" + nowCharaString + "/model");
		if (catModel == string.Empty || catModel == null) {
			catModel = "custom/" + nowCharaString;
		}
		GameObject charaObject = Instantiate (Resources.Load ("Prefabs/cat/" + catModel)) as GameObject;
		charaObject.transform.localScale = new Vector3 (1f, 1f, 1f);
		// The instance is named after the cat because other methods use the object name as the
		// dictionary and prefs key.
		charaObject.name =  nowCharaString;
		charaObject.transform.localPosition = new Vector3 (0f, 0f, 0f);
		changeCharacterTextureFunction(charaObject,nowCharaString,"default");
		return charaObject;
	}	

	/// <summary>
	/// Parents a props prefab to the right-hand bone with zero local offset and rotation. Unlike
	/// initParkCharacterPropsFunction, it activates no child prop.
	/// </summary>
	void initMainCharacterPropsFunction(GameObject go){
		Transform spline = go.transform.Find("metarig").Find("hips").Find("spine").Find("chest").Find("shoulder_R").Find("upper_arm_R").Find("forearm_R").Find("hand_R");
		GameObject propsObject = Instantiate (Resources.Load ("Prefabs/props/props")) as GameObject;
		propsObject.name =  "props";
		propsObject.transform.parent = spline;
		propsObject.transform.localScale = new Vector3 (1f, 1f, 1f);
		propsObject.transform.localPosition = new Vector3 (0f, 0f, 0f);
		propsObject.transform.localEulerAngles = new Vector3 (0f, 0f, 0f);
	}		
	/// <summary>
	/// Picks a random animation from the list and picks again while a winter season draws the fan
	/// loop. A non-empty move overrides the pick. The chosen Animator bool is set, and the
	/// animation name is then mapped to a prop child name, with some animations choosing a random
	/// variant. Animations with no mapping get no prop.
	/// </summary>
	void initParkCharacterPropsFunction(GameObject go,string move = ""){
		string[] bingoArray = {"u+talk_upper_phone","u+talk_upper_phone_use","u+props_upper_cup_loop","u+props_upper_glass_loop","u+props_upper_ice_loop","u+props_upper_icetriple_loop","u+props_upper_kushi_loop","u+props_upper_uchiwa_loop"};
		string moveString = bingoArray[UnityEngine.Random.Range(0,bingoArray.Length)];
		do{
			moveString = bingoArray[UnityEngine.Random.Range(0,bingoArray.Length)];
		}while (moveString == "u+props_upper_uchiwa_loop" && seasonStr == "winter");
		if(move != string.Empty){
			moveString = move;
		}
		go.GetComponent<Animator>().SetBool(moveString,true);
		string propsLocalization = string.Empty;
		if(moveString == "u+props_upper_uchiwa_loop" || moveString == "shichirin"){
			string[] uchiwaArray = {"uchiwa_mint","uchiwa_pink","uchiwa_red","uchiwa_yellow"};
			propsLocalization = uchiwaArray[UnityEngine.Random.Range(0,uchiwaArray.Length)];
		} else if(moveString == "upper_kasa_loop" || moveString == "u+upper_kasa_loop"){
			string[] kasaArray = {"kasa_b","kasa_b_shima","kasa_r","kasa_r_shima","kasa_y","kasa_y_shima"};
			propsLocalization = kasaArray[UnityEngine.Random.Range(0,kasaArray.Length)];
		} else if(moveString == "stage+r0" || moveString == "stage+r2"){
			string[] charpenArray = {"penlight_pink","penlight_orange","penlight_mint","penlight_green"};
			propsLocalization = charpenArray[UnityEngine.Random.Range(0,charpenArray.Length)];
		} else if(moveString == "stage_0+r1" || moveString == "stage_0+r2"){
			propsLocalization = "microphone";
		} else if(moveString == "stage+r3"){
			propsLocalization = "penlight_set";
		} else if(moveString == "u+talk_upper_phone" || moveString == "u+talk_upper_phone_use"){
			propsLocalization = "smartphone";
		} else if(moveString == "bbq+r0"){
			propsLocalization = "sara";
		} else if(moveString == "bbq+r1"){
			propsLocalization = "tongu";
		} else if(moveString == "u+props_upper_cup_loop"){
			propsLocalization = "cup";
		} else if(moveString == "u+props_upper_glass_loop"){
			string[] bomiArray = {"glass2_orange","glass_blue","glass_orange"};
			propsLocalization = bomiArray[UnityEngine.Random.Range(0,bomiArray.Length)];
		} else if(moveString == "u+props_upper_ice_loop"){
			string[] iceArray = {"ice_choko","ice_ichigo","ice_maccya","ice_vanira"};
			propsLocalization = iceArray[UnityEngine.Random.Range(0,iceArray.Length)];
		} else if(moveString == "u+props_upper_icetriple_loop"){
			propsLocalization = "ice_triple";
		} else if(moveString == "u+props_upper_kushi_loop"){
			propsLocalization = "kushi_fish";
		} else if(moveString == "u+props_upper_uchiwa_loop"){
			string[] uchiwaArray = {"uchiwa_mint","uchiwa_pink","uchiwa_red","uchiwa_yellow"};
			propsLocalization = uchiwaArray[UnityEngine.Random.Range(0,uchiwaArray.Length)];
		}
		// When a prop name was chosen, a props prefab is parented to the right hand, and the one
		// child matching that name is found and activated.
		if(propsLocalization != string.Empty){
			Transform spline = go.transform.Find("metarig").Find("hips").Find("spine").Find("chest").Find("shoulder_R").Find("upper_arm_R").Find("forearm_R").Find("hand_R");
			GameObject propsObject = Instantiate (Resources.Load ("Prefabs/props/props")) as GameObject;
			propsObject.name =  "props";
			propsObject.transform.parent = spline;
			propsObject.transform.localScale = new Vector3 (1f, 1f, 1f);
			propsObject.transform.localPosition = new Vector3 (0f, 0f, 0f);
			propsObject.transform.localEulerAngles = new Vector3 (0f, 0f, 0f);
			spline.Find("props").Find(propsLocalization).gameObject.SetActive(true);
			// For "stage+r0", the active prop is duplicated into the left hand. The copy gets a
			// fixed offset, the original's scale and a -90 degree x rotation.
			if(moveString == "stage+r0"){
				Transform spline2 = go.transform.Find("metarig").Find("hips").Find("spine").Find("chest").Find("shoulder_L").Find("upper_arm_L").Find("forearm_L").Find("hand_L");
				GameObject cloneObject = Instantiate(spline.Find("props").Find(propsLocalization).gameObject);
				cloneObject.transform.parent = spline2;
				cloneObject.transform.localPosition = new Vector3(-0.142f,0.349f,0.034f);
				cloneObject.transform.localScale = spline.Find("props").Find(propsLocalization).localScale;
				cloneObject.transform.localEulerAngles = new Vector3(-90,0f,0f);
			}
		}
	}		

	/// <summary>
	/// Rebuilds the park roster. The visitor count is floor(level / 3) + 1, capped at 6, or 12 in
	/// debug mode; for example, level 7 gives 3. The count is then capped by the number of free
	/// slots and by the number of available cats. Cats and slots are both shuffled and paired by
	/// index into "cat&amp;slot" entries joined by "@".
	/// </summary>
	void resetParkCharacterFunction(string skipKey = ""){
		int parkNum = Mathf.FloorToInt ((int)Singleton.playerLevelInt / 3f) + 1;

		if(parkNum > 6){
			parkNum = 6;
		}
		if((bool)Singleton.debugBool){
			parkNum = 12;
		}
		Singleton.setTimeFunction("parkCharacterTime");
		List<string> goodsPositionList = new List<string>();
		foreach(KeyValuePair<string,ObscuredString> item in Singleton.goodsPositionDictionary){
			Singleton.GoodsClass goodsClass = JsonUtility.FromJson<Singleton.GoodsClass> (ScriptLocalization.Get ("shop_goods/param/" + item.Key));
			// Goods marked sunny_only add no slots while the weather is rainy, storm or snowy.
			if(goodsClass.sunny_only == 1 && (Singleton.nowWeatherString == "rainy" || Singleton.nowWeatherString == "storm" || Singleton.nowWeatherString == "snowy")){
				continue;
			};
			// Each goods value holds "+"-separated positions, and each position yields capacity
			// slots. For example, key g with positions "1+3" and capacity 2 gives g+1=p0, g+1=p1,
			// g+3=p0 and g+3=p1.
			string[] goodsPositionArray = item.Value.GetDecrypted().Split("+"[0]);
			for (int i = 0; i < goodsPositionArray.Length; i++) {
				if(goodsPositionArray[i] != string.Empty){
					for(int a = 0; a < goodsClass.capacity; a++){
						goodsPositionList.Add (item.Key + "+" + goodsPositionArray[i] + "=p" + a);
					}
				}
			}
		}
		goodsPositionList.Shuffle();
		if(parkNum >= goodsPositionList.Count){
			parkNum = goodsPositionList.Count;
		}
		List<string> comeCharaList = new List<string>();
		comeCharaList.AddRange(ObscuredPrefs.GetString("comeCatList").Split ("," [0]));
		// The current main character and skipKey are removed so neither is placed in the park.
		// List.Remove removes only the first match.
		comeCharaList.Remove(ObscuredPrefs.GetString("mainCharacterKey"));
	  	comeCharaList.Remove(skipKey);
	  	comeCharaList.Shuffle();
		if (comeCharaList.Count < parkNum) {
			parkNum = comeCharaList.Count;
		}
		string returnText = string.Empty;
		for (int a = 0; a < parkNum; a++) {
			if(goodsPositionList.Count - 1 >= a){
				returnText += comeCharaList[a] + "&" + goodsPositionList [a];
				if (a != parkNum - 1 && parkNum != 1) {
					returnText += "@";
				}
			}

		}
		// Rebuilding the roster also clears "messageCharacterKey".
		ObscuredPrefs.SetString("parkCharacterKey", returnText);
		ObscuredPrefs.SetString("messageCharacterKey",string.Empty);
		ObscuredPrefs.Save();
		// The arrival counter grows by the capped visitor count, and then the "come_character"
		// achievement is checked.
		ObscuredPrefs.SetInt("comeCharacterInt",ObscuredPrefs.GetInt("comeCharacterInt") + parkNum);
		ObscuredPrefs.Save();
		Singleton.checkAchieveFunction ("come_character");
	}
}
