using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text;
using CodeStage.AntiCheat.ObscuredTypes;
using I2.Loc;
using SVGImporter;
using TMPro;

public class UI_bottle : MonoBehaviour {

	//初期化-----

	public int nowLineInt;
	public List<GameObject> thumbnailBottleGameObjectList;

	public AudioListener cameraAudioListener;

	public GameObject contentsLoadPanelGameObject;//読み込みパネル
	public GameObject loadingPanelGameObject;
	public GameObject windowPanelGameObject;
	public GameObject contentsGameObject;//固定コンテンツ
	public GameObject contentsPresentGameObject;//固定コンテンツ
	public GameObject infoPanelGameObject;//読み込みパネル
	public GameObject scrollViewGameObject;
	public GameObject headerSetGameObject;
	public GameObject sendButtonGameObject;
	public GameObject backgroundImageGameObject;
	public GameObject selectThumbnailGameObject;

	int headerPercentInt;
	int selectFishPriceInt = 0;
	int selectFishBuyNumberInt = 1; //購入数

	string shopModeString = "buy"; //shop , buy , shop/special

	//追加//
	public InputField keyboardInputField;
	public Text keyboardText;
	public Text keyboardDummyText;
	public GameObject sendPanelGameObject;
	public Button sendPanelNextButton;
	public GameObject presentScrollViewGameObject;
	public GameObject presentHeaderSetGameObject;
	public GameObject presentPostButtonGameObject;
	public GameObject presentMoneySetGameObject;
	public GameObject selectPresentThumbnailGameObject;


	bool priceErrorBool;
	bool numberErrorBool;

	int needPostMoneyInt = 30;

	int draftIdInt = 0;
	int messageIdInt = 0;

	int draftMaxPageInt = 19;

	List<string> messageStringList;
	List<string> messageTranslateStringList;
	List<string> draftStringList;

	string textModeString = "default";

	bool translatedBool;
	bool deleteBool;

	public GameObject presentWindowPanel;

	void Awake(){
		if(Singleton.openBottleBool){

			cameraAudioListener.enabled = false;

			var CustomAnalytics = new Dictionary<string,object>();
			CustomAnalytics.Add("scene","UI_bottle");
			CustomAnalytics.Add("mode","open");
			UnityEngine.Analytics.Analytics.CustomEvent("Scene", CustomAnalytics);


		}else{
		
			SingletonMonoBehaviour<AdmobManager>.Instance.BannerShow();

			var CustomAnalytics = new Dictionary<string,object>();
			CustomAnalytics.Add("scene","UI_bottle");
			CustomAnalytics.Add("mode","normal");
			UnityEngine.Analytics.Analytics.CustomEvent("Scene", CustomAnalytics);
		}
	}

	void OnDestroy(){
		SingletonMonoBehaviour<AdmobManager>.Instance.BannerHide();
	}

	string loadFileFunction(string fileName =""){
		Debug.Log(fileName);

		string text;

		string path ;

		#if UNITY_EDITOR
		path = (Application.dataPath + "/bottle/"+fileName+".json");
		#elif UNITY_ANDROID
		path = (Application.persistentDataPath + "/bottle/"+fileName+".json");
		#else
		path = (Application.persistentDataPath + "/bottle/"+fileName+".json");
		#endif

		if(File.Exists(path)){
			FileInfo fileInfo = new FileInfo(path);
			
			try {
				using (StreamReader streamReader = new StreamReader( fileInfo.OpenRead(), Encoding.UTF8 )){
					text = streamReader.ReadToEnd();
				}
			} catch (System.Exception) {
	                text = "ERROR";
			}
		}else{
			text = JsonUtility.ToJson(new Singleton.BottleClass());
		}

		return text;
	}

	bool deleteFileFunction(string fileName =""){
		#if UNITY_EDITOR
		string path = (Application.dataPath + "/bottle/"+fileName+".json");
		#elif UNITY_ANDROID
		string path = (Application.persistentDataPath + "/bottle/"+fileName+".json");
		#else
		string path = (Application.persistentDataPath + "/bottle/"+fileName+".json");
		#endif

		if(!File.Exists(path)){
			Debug.Log("file not found");
			Singleton.bottleList.Remove(fileName);
			Singleton.saveBottleFunction();
			return false;
		}else{
			File.Delete(path);
			Singleton.bottleList.Remove(fileName);
			Singleton.saveBottleFunction();
			return true;
		}

	}


	// Use this for initialization
	void Start () {
		initButtonFunction();
	}



	/************************
	*
	*  BOTTLE
	*
	************************/

	//ボトルを流す
	IEnumerator setBottleRequest(){
		
		Singleton.BottleClass bottle = new Singleton.BottleClass();
		bottle.language = LocalizationManager.CurrentLanguageCode;
		bottle.name = Singleton.playerNameString;
		bottle.fish = selectPresentThumbnailGameObject.name;
		bottle.text = returnMessageString();

		string url = "https://www.bottle-service.example/api/soc/index.php";
        WWWForm form = new WWWForm();
        form.AddField("mode","save");
        form.AddField("key" ,"bottle");
        form.AddField("json",JsonUtility.ToJson(bottle));

		using (WWW www = new WWW(url, form)) {
			yield return www;
			if (!string.IsNullOrEmpty(www.error)) {
		        setBottleError(www.error);
		        yield break;
			}else{

				if(www.text!="OK"){
					setBottleError(www.text);
        			yield break;
				}

				loadingPanelGameObject.SetActive(false);

				//お金が減る処理
				Singleton.haveFishDictionary["fish"] -= needPostMoneyInt;

				if(selectPresentThumbnailGameObject.name!="fish"){
					//選択したやつを減らす
					Singleton.haveFishDictionary[selectPresentThumbnailGameObject.name] -= 1;
				}

				Singleton.saveHaveFishFunction();

				//下書きを削除
				ObscuredPrefs.SetString("draftMessageString",string.Empty);
				ObscuredPrefs.Save();

				ObscuredPrefs.SetInt("makeBottleInt",ObscuredPrefs.GetInt("makeBottleInt") + 1);
				ObscuredPrefs.Save();

				//indexに戻ったらファイルを生成させて、UI_bottleを開く
				Singleton.sendBottleBool = true;

				contentsLoadPanelGameObject.SetActive(true);
				SingletonMonoBehaviour<FadeManager>.Instance.LoadAsyncLevel("IndexScene");
				contentsLoadPanelGameObject.GetComponent<AwaBackground>().fadeInFunction();
			}


		}
	}

	public void getPresentShareButtonCallback(){
		SingletonMonoBehaviour<AudioManager>.Instance.PlaySE("click_1",false,false);

		//シェアURLはコモンにあるやつを使う
	 	string message = string.Format(ScriptLocalization.Get("ui/bottle/present_share"),presentWindowPanel.transform.Find("window").Find("subText").GetComponent<Text>().text,ScriptLocalization.Get("ui/common/hashtag"),ScriptLocalization.Get("info/share_url"));
	 	SocialConnector.SocialConnector.Share(message);
	}

	public void getPresentOkButtonCallback(){
		SingletonMonoBehaviour<AudioManager>.Instance.PlaySE("click_1",false,false);

		SceneManager.UnloadScene("UI_bottle");
		SingletonMonoBehaviour<AdmobManager>.Instance.InterstitialShow();
	}


	//投稿エラー時に表示するウインドウ
	void setBottleError(string error=""){

		//投稿エラーなら下書きを保存
		ObscuredPrefs.SetString("draftMessageString",returnMessageString());
		ObscuredPrefs.Save();

		windowPanelGameObject.transform.Find("window").Find("buttonPanel").gameObject.SetActive(false);
		windowPanelGameObject.transform.Find("window").Find("okButton").gameObject.SetActive(true);
		windowPanelGameObject.SetActive(true);


		if(error=="not found" || error.IndexOf("404 Not Found")>-1){
			windowPanelGameObject.transform.Find("window").Find("Text").GetComponent<Text>().text = ScriptLocalization.Get("ui/error/make_mente") + "\n["+error+"]";
		}else{
			windowPanelGameObject.transform.Find("window").Find("Text").GetComponent<Text>().text = ScriptLocalization.Get("ui/error/make") + "\n["+error+"]";
		}
		loadingPanelGameObject.SetActive(false);

		Singleton.openWindowAnimationFunction(windowPanelGameObject.transform.Find("window").gameObject);
	}

	public void setBottleErrorCloseButtonCallback(){
		SingletonMonoBehaviour<AudioManager>.Instance.PlaySE("click_1",false,false);

		windowPanelGameObject.SetActive(false);
	}

	void openWindow(string str=""){

		windowPanelGameObject.transform.Find("window").Find("buttonPanel").gameObject.SetActive(true);
		windowPanelGameObject.transform.Find("window").Find("okButton").gameObject.SetActive(false);
		windowPanelGameObject.SetActive(true);

		windowPanelGameObject.transform.Find("window").Find("Text").GetComponent<Text>().text = str;

		Singleton.openWindowAnimationFunction(windowPanelGameObject.transform.Find("window").gameObject);
	}



	// Update is called once per frame
	void Update () {
		int lineInt = Mathf.FloorToInt((contentsGameObject.transform.localPosition.y -10)/108);
		if(lineInt<0){
			lineInt=0;
		}

		if(Singleton.bottleList.Count>20 && nowLineInt!=lineInt){
			nowLineInt = lineInt;
			contentsGameObject.GetComponent<GridLayoutGroup>().enabled = false;
			changeBottleThumbnailFunction();
		}
	}

	void changeBottleThumbnailFunction(){

		Debug.Log(nowLineInt);

		for(int i=0;i < thumbnailBottleGameObjectList.Count;i++){
			thumbnailBottleGameObjectList[i].transform.localPosition = new Vector3(thumbnailBottleGameObjectList[i].transform.localPosition.x,-10 -108*(Mathf.FloorToInt(i/4f) + nowLineInt),thumbnailBottleGameObjectList[i].transform.localPosition.z);

			//順番通りに埋めていく
			int targetInt = i + (nowLineInt*4);
			if(targetInt < Singleton.bottleList.Count){
				thumbnailBottleGameObjectList[i].SetActive(true);
				addThumbnailFunction(Singleton.bottleList[targetInt],thumbnailBottleGameObjectList[i]);
			}else{
				thumbnailBottleGameObjectList[i].SetActive(false);
			}

		}
	}




	/************************
	*
	*  INFO
	*
	************************/

	///infoパネルの戻るボタン
	public void prevButtonCallback(){
		SingletonMonoBehaviour<AudioManager>.Instance.PlaySE("click_1",false,false);

		if(infoPanelGameObject.activeSelf){

			if(Singleton.openBottleBool){
				iTween.MoveTo(infoPanelGameObject.transform.Find("infoPanel").gameObject,iTween.Hash("y",280,"easeType",iTween.EaseType.easeInQuad,"delay",0.0f,"time",0.3f,"isLocal",true));

				Debug.Log(selectThumbnailGameObject.name);

				//文字情報の読み込み
				string data = loadFileFunction(selectThumbnailGameObject.name);
				Singleton.BottleClass bottle = JsonUtility.FromJson<Singleton.BottleClass>(data);

				string fishName = bottle.fish;

				presentWindowPanel.SetActive(true);

				presentWindowPanel.transform.Find("window").Find("fishIconImage").gameObject.SetActive(false);
				presentWindowPanel.transform.Find("window").Find("numberTextMesh").gameObject.SetActive(false);

				presentWindowPanel.transform.Find("window").Find("subText").GetComponent<Text>().text = ScriptLocalization.Get("fish/name/"+fishName);
				presentWindowPanel.transform.Find("window").Find("Image").GetComponent<SVGImage>().vectorGraphics = Resources.Load ("SVG/fish/"+fishName)as SVGAsset;

				Singleton.openWindowAnimationFunction(presentWindowPanel.transform.Find("window").gameObject);

				//回転させる
				iTween.RotateBy(presentWindowPanel.transform.Find("window").Find("housyaImage").gameObject,iTween.Hash("z",-1f,"easeType",iTween.EaseType.linear,"delay",0.0f,"time",10.0f,"isLocal",true,"loopType",iTween.LoopType.loop));

				SingletonMonoBehaviour<AudioManager>.Instance.PlaySE("levelup",false,false);

			}else{
				//開きモードじゃないなら、infoPanel消して、scrollviewを開く

				scrollViewGameObject.SetActive(true);
				infoPanelGameObject.SetActive(false);

				headerSetGameObject.transform.Find("Text").GetComponent<Text>().text = ScriptLocalization.Get("ui/bottle/title_bottle");
				sendButtonGameObject.SetActive(true);
				headerSetGameObject.SetActive(true);

				backgroundImageGameObject.SetActive(true);
			}

		}else{

			SingletonMonoBehaviour<AdmobManager>.Instance.BannerHide();

			contentsLoadPanelGameObject.SetActive(true);
			SingletonMonoBehaviour<FadeManager>.Instance.LoadAsyncLevel("IndexScene");
			contentsLoadPanelGameObject.GetComponent<AwaBackground>().fadeInFunction();
		}
	}


	public void translateButtonCallback(){
		SingletonMonoBehaviour<AudioManager>.Instance.PlaySE("click_1",false,false);

		if(textModeString=="default"){

		//①文字情報の読み込み
		string data = loadFileFunction(selectThumbnailGameObject.name);
		if(data=="ERROR"){
			setBottleError("ERROR_LoadFile");
			return;
		}

		Singleton.BottleClass bottle = JsonUtility.FromJson<Singleton.BottleClass>(data);


		//既に翻訳してあーたら
		if(translatedBool){
			textModeString = "translate";
			messageIdInt = 0;
			changeMessageFunction();
		}else{

			//翻訳が終わっていなかったら

			//②翻訳してくだされー
			loadingPanelGameObject.SetActive(true);

			string text = bottle.text.Replace("[page]","\n\n\n\n\n\n\n\n");

			GoogleTranslation.Translate (text ,bottle.language, LocalizationManager.CurrentLanguageCode,OnTranslationReady);

		}

		infoPanelGameObject.transform.Find("translateButton").Find("TextMesh").GetComponent<TextMeshProUGUI>().text =  LocalizationManager.GetLanguageFromCode(bottle.language);

		}else{
			textModeString = "default";
			messageIdInt = 0;
			changeMessageFunction();

			infoPanelGameObject.transform.Find("translateButton").Find("TextMesh").GetComponent<TextMeshProUGUI>().text =  LocalizationManager.GetLanguageFromCode(LocalizationManager.CurrentLanguageCode);
		}
	}



	/************************
	*
	*  SCROLLVIEW
	*
	************************/

	//おくられてきたリストを削除するやつ
	public void deleteButtonCallback(){
		SingletonMonoBehaviour<AudioManager>.Instance.PlaySE("click_1",false,false);

		headerSetGameObject.transform.Find("Text").GetComponent<Text>().text = ScriptLocalization.Get("ui/bottle/title_delete");
		headerSetGameObject.transform.Find("prevButton").gameObject.SetActive(false);
		headerSetGameObject.transform.Find("deleteButton").gameObject.SetActive(false);
		headerSetGameObject.transform.Find("cancelButton").gameObject.SetActive(true);
		sendButtonGameObject.SetActive(false);

		headerSetGameObject.transform.Find("xImage").GetComponent<Image> ().color = new Color (252f/255f, 81f/255f, 29f/255f, 1f);

		deleteBool = true;
	}

	public void cancelButtonCallback(){
		SingletonMonoBehaviour<AudioManager>.Instance.PlaySE("click_1",false,false);

		windowPanelGameObject.SetActive(false);

		headerSetGameObject.transform.Find("Text").GetComponent<Text>().text = ScriptLocalization.Get("ui/bottle/title_bottle");
		headerSetGameObject.transform.Find("prevButton").gameObject.SetActive(true);
		headerSetGameObject.transform.Find("deleteButton").gameObject.SetActive(true);
		headerSetGameObject.transform.Find("cancelButton").gameObject.SetActive(false);
		sendButtonGameObject.SetActive(true);

		headerSetGameObject.transform.Find("xImage").GetComponent<Image> ().color = new Color (104f/255f, 166f/255f, 188f/255f, 1f);

		deleteBool = false;
	}



	void OnApplicationPause (bool pauseStatus) {
	    if(pauseStatus){
	    //停止
	      //クリップボードを消す機能
	      GUIUtility.systemCopyBuffer = string.Empty;
	      UniClipboard.SetText(string.Empty);
	    }else{
	    //開始
	      //クリップボードを消す機能
	      GUIUtility.systemCopyBuffer = string.Empty;
	      UniClipboard.SetText(string.Empty);
	    }
    }




	/************************
	*
	*  SEND
	*
	************************/

	//おそうりてーボタン
	public void sendButtonCallback(){

		SingletonMonoBehaviour<AdmobManager>.Instance.BannerHide();

		SingletonMonoBehaviour<AudioManager>.Instance.PlaySE("click_1",false,false);

		sendPanelGameObject.SetActive(true);
		scrollViewGameObject.SetActive(false);
		sendButtonGameObject.SetActive(false);
		headerSetGameObject.SetActive(false);

		//テキスト入力の生成
		draftIdInt = 0;
		draftStringList = new List<string>();

		//下書きがあったら読み込む処理する
		string draftString = ObscuredPrefs.GetString("draftMessageString");
		if(draftString==string.Empty){
			draftStringList.Add(string.Empty);
			sendPanelNextButton.interactable = false;
		}else{
			draftStringList.AddRange(draftString.Split(new string[]{ "[page]" },System.StringSplitOptions.None));
			sendPanelNextButton.interactable = true;
		}

		sendChangePostMessageFunction();

		textFocusFunction();

		keyboardInputField.onEndEdit.AddListener(delegate {
			textFocusFunction();
        });

		keyboardInputField.ActivateInputField();
	}

	void textFocusFunction(){

		StartCoroutine(DelayMethod(1, () => {
  			Debug.Log("Delay call");
  		}));

		//クリップボードを消す機能
		GUIUtility.systemCopyBuffer = string.Empty;
		UniClipboard.SetText(string.Empty);

	}

    IEnumerator DelayMethod(int delayFrameCount, System.Action action)
      {
          for (int i = 0; i < delayFrameCount; i++) {
              yield return null;
          }
      		keyboardInputField.MoveTextEnd(false);
      }

	//テキストの変更時に
    string oldSendTextString = string.Empty;
	public void OnValueChange(string txt) {

		keyboardDummyText.text = txt;

		//大きくし過ぎないように
		if(keyboardDummyText.preferredHeight>110){
			keyboardInputField.text = oldSendTextString;
		}else{
			oldSendTextString = txt;
		}

		draftStringList[draftIdInt] = keyboardInputField.text;

		//送信ボタンが判定できるかどうか
		string str = string.Empty;
		for(int i=0;i < draftStringList.Count;i++){
			if(draftStringList[i]!=string.Empty){
				str += draftStringList[i];
			}
		}

        if(txt!=string.Empty || str!= string.Empty){
			sendPanelNextButton.interactable = true;
        }else{
			sendPanelNextButton.interactable = false;
        }
	}


	//おそうりて次へ
	public void sendNextPageButtonCallback(){

		if(keyboardInputField.text==string.Empty){
			SingletonMonoBehaviour<AudioManager>.Instance.PlaySE("bad",false,false);

			//寄ります
			GameObject go = sendPanelGameObject.transform.Find("messagePanel").Find("nextPageButton").Find("Image").gameObject;
			iTween.ScaleTo(go,iTween.Hash("x",1.2f,"easeType",iTween.EaseType.easeOutQuad,"delay",0.0f,"time",0.1f,"isLocal",true));
			iTween.ScaleTo(go,iTween.Hash("x",1f,"easeType",iTween.EaseType.easeOutQuad,"delay",0.1f,"time",0.1f,"isLocal",true));
			iTween.ScaleTo(go,iTween.Hash("x",1.2f,"easeType",iTween.EaseType.easeOutQuad,"delay",0.2f,"time",0.1f,"isLocal",true));
			iTween.ScaleTo(go,iTween.Hash("x",1f,"easeType",iTween.EaseType.easeOutQuad,"delay",0.3f,"time",0.1f,"isLocal",true));

		}else{
			SingletonMonoBehaviour<AudioManager>.Instance.PlaySE("click_1",false,false);

			draftStringList[draftIdInt] = keyboardInputField.text;

			draftIdInt++;
			if(draftMaxPageInt <= draftIdInt){
				draftIdInt = draftMaxPageInt;
			}

			sendChangePostMessageFunction();
		}
	}

	public void sendPrevPageButtonCallback(){
		SingletonMonoBehaviour<AudioManager>.Instance.PlaySE("click_1",false,false);

		draftStringList[draftIdInt] = keyboardInputField.text;

		draftIdInt--;
		if(draftIdInt < 0){
			draftIdInt = 0;
		}
		sendChangePostMessageFunction();
	}

	void sendChangePostMessageFunction(){
		if(draftStringList.Count-1 < draftIdInt){
			draftStringList.Add(string.Empty);
		}

		keyboardInputField.text = draftStringList[draftIdInt];

		sendPanelGameObject.transform.Find("messagePanel").Find("pageNumberTextMesh").GetComponent<TextMeshProUGUI>().text = (draftIdInt+1) + "/" + (draftMaxPageInt+1);

		if(draftIdInt==0){
			sendPanelGameObject.transform.Find("messagePanel").Find("prevPageButton").gameObject.SetActive(false);
		}else{
			sendPanelGameObject.transform.Find("messagePanel").Find("prevPageButton").gameObject.SetActive(true);
		}
		if(draftIdInt==draftMaxPageInt){
			sendPanelGameObject.transform.Find("messagePanel").Find("nextPageButton").gameObject.SetActive(false);
		}else{
			sendPanelGameObject.transform.Find("messagePanel").Find("nextPageButton").gameObject.SetActive(true);
		}
	}



	//おそうりてー次へ
	public void sendNextButtonCallback(){
		SingletonMonoBehaviour<AudioManager>.Instance.PlaySE("click_1",false,false);

		draftStringList[draftIdInt] = keyboardInputField.text;

		//フォーカスイベントを無効にする
		keyboardInputField.onEndEdit.RemoveAllListeners();
		keyboardInputField.DeactivateInputField();

		sendPanelGameObject.SetActive(false);

		presentHeaderSetGameObject.SetActive(true);
		presentMoneySetGameObject.SetActive(true);
		presentPostButtonGameObject.SetActive(true);
		presentScrollViewGameObject.SetActive(true);


		presentPostButtonGameObject.transform.Find("priceTextMesh").GetComponent<TextMeshProUGUI>().text = needPostMoneyInt.ToString();

		presentInitPageFunction();
	}

	//いまこんな文字になってるよー
	string returnMessageString(){

		string buildMessage = string.Empty;

		//空のページを消す
		List<string> draftStringList = this.draftStringList.FindAll(s => s != string.Empty);

		for(int i=0;i < draftStringList.Count;i++){
			buildMessage += draftStringList[i].Replace("[page]",string.Empty).Replace("[id]",string.Empty);

			if(i!=draftStringList.Count-1 && draftStringList.Count!=0){
				buildMessage += "[page]";
			}
		}

		return buildMessage;
	}

	public void sendPrevButtonCallback(){
		SingletonMonoBehaviour<AudioManager>.Instance.PlaySE("click_1",false,false);

		draftStringList[draftIdInt] = keyboardInputField.text;

		//フォーカスイベントを無効にする
		keyboardInputField.onEndEdit.RemoveAllListeners();
		keyboardInputField.DeactivateInputField();

		//下書きを保存するか選択したいやつはこっち
		if(returnMessageString()!=string.Empty){

			openWindow(ScriptLocalization.Get("ui/bottle/info_draft"));

		}else{
			sendPrevSaveCloseButtonCallback();
		}
	}

	public void sendPrevSaveYesButtonCallback(){
		SingletonMonoBehaviour<AudioManager>.Instance.PlaySE("click_1",false,false);

		if(deleteBool){

			deleteFileFunction(selectThumbnailGameObject.name);
			//20個以下になったら先頭から
			if(Singleton.bottleList.Count <= 20){
				nowLineInt = 0;
			}
			changeBottleThumbnailFunction();

			contentsGameObject.GetComponent<RectTransform>().sizeDelta = new Vector2(408,10+108*Mathf.CeilToInt(Singleton.bottleList.Count/4f));

			windowPanelGameObject.SetActive(false);

			if(Singleton.bottleList.Count>0){
				scrollViewGameObject.transform.Find("emptyText").gameObject.SetActive(false);
			}else{
				cancelButtonCallback();//消すボタンを止めるー！

				headerSetGameObject.transform.Find("deleteButton").gameObject.SetActive(false);
				scrollViewGameObject.transform.Find("emptyText").gameObject.SetActive(true);
			}


		}else{
			//下書き保存

			//送信画面に打ち込んだ文字を保存して、送信画面を開く時にこれを表示する
			ObscuredPrefs.SetString("draftMessageString",returnMessageString());
			ObscuredPrefs.Save();

			sendPrevSaveCloseButtonCallback();
		}

	}

	public void sendPrevSaveNoButtonCallback(){
		SingletonMonoBehaviour<AudioManager>.Instance.PlaySE("click_1",false,false);

		if(deleteBool){
			windowPanelGameObject.SetActive(false);


		}else{
			//下書き消して、元さ戻りん

			ObscuredPrefs.SetString("draftMessageString",string.Empty);
			ObscuredPrefs.Save();

			sendPrevSaveCloseButtonCallback();
		}
	}


	public void sendPrevSaveCloseButtonCallback(){
		SingletonMonoBehaviour<AudioManager>.Instance.PlaySE("click_1",false,false);

		SingletonMonoBehaviour<AdmobManager>.Instance.BannerShow();

		//元さ戻りんのー
		windowPanelGameObject.SetActive(false);
		sendPanelGameObject.SetActive(false);
		scrollViewGameObject.SetActive(true);
		sendButtonGameObject.SetActive(true);
		headerSetGameObject.SetActive(true);
	}

	void presentInitPageFunction(){
		foreach(Transform n in contentsPresentGameObject.transform){
			GameObject.Destroy(n.gameObject);
		}

		Dictionary<string, int> haveFishFilterDictionary = new Dictionary<string, int>();
		foreach (KeyValuePair<string , ObscuredLong> kvs in Singleton.haveFishDictionary)
	    {
			Singleton.FishClass fishData = JsonUtility.FromJson<Singleton.FishClass>(ScriptLocalization.Get("fish/param/"+kvs.Key));
			if(kvs.Value>0 || kvs.Key=="fish"){
				if(fishData.notForSale!=1){
					haveFishFilterDictionary.Add(kvs.Key,fishData.rare);
				}
			}
	    }

		foreach( KeyValuePair<string, int> ele in haveFishFilterDictionary )
		{
		    System.Console.WriteLine( ele );
		}




	    List<string> weightList = new List<string>();
	    weightList.Add("coin");
	    weightList.Add("himono");
	    weightList.Add("normal");
	    weightList.Add("deep");
	    weightList.Add("big");
	    weightList.Add("fantasy");
		weightList.Add("shell");
	    weightList.Add("other");

	    int k = 0;
		for(int j=0;j<weightList.Count;j++){

			foreach (KeyValuePair<string , int> kvs in haveFishFilterDictionary){

				Singleton.FishClass fishData = JsonUtility.FromJson<Singleton.FishClass>(ScriptLocalization.Get("fish/param/"+kvs.Key));
				if( weightList[j] == fishData.type &&  ScriptLocalization.Get("fish/name/"+kvs.Key)!=string.Empty){
		    		addPresentThumbnailFunction(kvs.Key);
	 				k++;
	 			}

			}
		}


		contentsPresentGameObject.GetComponent<RectTransform>().sizeDelta = new Vector2(408,10+108*Mathf.CeilToInt(k/4f));

		presentHeaderSetGameObject.transform.Find("Text").GetComponent<Text>().text = ScriptLocalization.Get("ui/bottle/title_present");

	}

	public void presentThumbnailSelectButtonCallback(GameObject go){
		SingletonMonoBehaviour<AudioManager>.Instance.PlaySE("click_1",false,false);

		selectPresentThumbnailGameObject.transform.Find("checkImage").gameObject.SetActive(false);
		go.transform.Find("checkImage").gameObject.SetActive(true);

		selectPresentThumbnailGameObject = go;
	}

	public void presentPrevButtonCallback(){
		SingletonMonoBehaviour<AudioManager>.Instance.PlaySE("click_1",false,false);

		sendPanelGameObject.SetActive(true);
		presentHeaderSetGameObject.SetActive(false);
		presentMoneySetGameObject.SetActive(false);
		presentPostButtonGameObject.SetActive(false);
		presentScrollViewGameObject.SetActive(false);


		textFocusFunction();
		keyboardInputField.onEndEdit.AddListener(delegate {
			textFocusFunction();
        });
	}

	//お金足りんのー
	public void presentPostButtonCallback(){
		SingletonMonoBehaviour<AudioManager>.Instance.PlaySE("click_1",false,false);

		if((long)Singleton.haveFishDictionary["fish"] < needPostMoneyInt ){

			//寄ります
			GameObject go = presentPostButtonGameObject;
			iTween.ScaleTo(go,iTween.Hash("x",1.1f,"easeType",iTween.EaseType.easeOutQuad,"delay",0.0f,"time",0.1f,"isLocal",true));
			iTween.ScaleTo(go,iTween.Hash("x",1f,"easeType",iTween.EaseType.easeOutQuad,"delay",0.1f,"time",0.1f,"isLocal",true));
			iTween.ScaleTo(go,iTween.Hash("x",1.1f,"easeType",iTween.EaseType.easeOutQuad,"delay",0.2f,"time",0.1f,"isLocal",true));
			iTween.ScaleTo(go,iTween.Hash("x",1f,"easeType",iTween.EaseType.easeOutQuad,"delay",0.3f,"time",0.1f,"isLocal",true,"oncompletetarget",this.gameObject,"oncomplete","errorShakeEndFunction"));

			GameObject go2 = presentMoneySetGameObject;
			iTween.ScaleTo(go2,iTween.Hash("x",1.1f,"easeType",iTween.EaseType.easeOutQuad,"delay",0.0f,"time",0.1f,"isLocal",true));
			iTween.ScaleTo(go2,iTween.Hash("x",1f,"easeType",iTween.EaseType.easeOutQuad,"delay",0.1f,"time",0.1f,"isLocal",true));
			iTween.ScaleTo(go2,iTween.Hash("x",1.1f,"easeType",iTween.EaseType.easeOutQuad,"delay",0.2f,"time",0.1f,"isLocal",true));
			iTween.ScaleTo(go2,iTween.Hash("x",1f,"easeType",iTween.EaseType.easeOutQuad,"delay",0.3f,"time",0.1f,"isLocal",true));
		}else{
			loadingPanelGameObject.SetActive(true);
			StartCoroutine(setBottleRequest());
		}
    }

	/************************
	*
	*  TEXT
	*
	************************/

	//おくられてきたやつの文章をー表示するーぞ

	void thumbnailButtonCallback(GameObject go){
		selectThumbnailGameObject = go;

		if(deleteBool){

			SingletonMonoBehaviour<AudioManager>.Instance.PlaySE("click_1",false,false);
			//消す時は確認画面に、

			openWindow(ScriptLocalization.Get("ui/bottle/info_delete"));

		}else{

			scrollViewGameObject.SetActive(false);
			infoPanelGameObject.SetActive(true);

			//文字情報の読み込み
			string data = loadFileFunction(go.name);
			Singleton.BottleClass bottle = JsonUtility.FromJson<Singleton.BottleClass>(data);


			translatedBool = false;
	        textModeString = "default";
			messageIdInt = 0;

			messageStringList = new List<string>();
			messageStringList.AddRange(bottle.text.Split(new string[]{ "[page]" },System.StringSplitOptions.None));

			if(messageStringList.Count > draftMaxPageInt+1){
				messageStringList.RemoveRange(draftMaxPageInt+1,messageStringList.Count - (draftMaxPageInt+1));
			}

			changeMessageFunction();

			string[] nameArray = go.name.Split("_"[0])[0].ToString().Split("-"[0]);
			headerSetGameObject.transform.Find("Text").GetComponent<Text>().text = nameArray[0] + "/" + nameArray[1];
			sendButtonGameObject.SetActive(false);
			headerSetGameObject.SetActive(false);

			if(bottle.language == LocalizationManager.CurrentLanguageCode){
				infoPanelGameObject.transform.Find("translateButton").gameObject.SetActive(false);
			}else{
				infoPanelGameObject.transform.Find("translateButton").gameObject.SetActive(true);

				infoPanelGameObject.transform.Find("translateButton").Find("TextMesh").GetComponent<TextMeshProUGUI>().text =  LocalizationManager.GetLanguageFromCode(LocalizationManager.CurrentLanguageCode);

			}

		}
	}

	public void nextTextButtonCallback(){
		messageIdInt ++;

		if((textModeString == "default" ? messageStringList : messageTranslateStringList).Count <= messageIdInt){
			messageIdInt = (textModeString == "default" ? messageStringList : messageTranslateStringList).Count-1;

			prevButtonCallback();
		}else{
			changeMessageFunction();
		}
	}

	public void prevTextButtonCallback(){
		messageIdInt --;

		if(messageIdInt < 0){
			messageIdInt = 0;
		}else{
			changeMessageFunction();
		}
	}

	void changeMessageFunction(){

		if(messageIdInt==0){
			infoPanelGameObject.transform.Find("prevTextButton").gameObject.SetActive(false);
		}else{
			infoPanelGameObject.transform.Find("prevTextButton").gameObject.SetActive(true);
		}
		if((textModeString == "default" ? messageStringList : messageTranslateStringList).Count-1==messageIdInt){
			infoPanelGameObject.transform.Find("nextTextButton").gameObject.SetActive(false);
		}else{
			infoPanelGameObject.transform.Find("nextTextButton").gameObject.SetActive(true);
		}

		//一回消える
		if(messageIdInt == 0){
			changeMessageTextFunction();
		}else{
			iTween.MoveTo(infoPanelGameObject.transform.Find("infoPanel").gameObject,iTween.Hash("y",280,"easeType",iTween.EaseType.easeInQuad,"delay",0.0f,"time",0.3f,"isLocal",true,"oncompletetarget",this.gameObject,"oncomplete","changeMessageTextFunction"));
		}
	}

	void changeMessageTextFunction(){
		SingletonMonoBehaviour<AudioManager>.Instance.PlaySE("paper",false,false);

		//位置をしたに戻して、角度を変える
		infoPanelGameObject.transform.Find("infoPanel").transform.localPosition = new Vector3(0,-280,0);
		infoPanelGameObject.transform.Find("infoPanel").transform.localEulerAngles = new Vector3(0,0,Random.Range(-5,5));

		iTween.MoveTo(infoPanelGameObject.transform.Find("infoPanel").gameObject,iTween.Hash("y",0,"easeType",iTween.EaseType.easeOutQuad,"delay",0.0f,"time",0.3f,"isLocal",true));

        if(textModeString == "default"){
		infoPanelGameObject.transform.Find("infoPanel").Find("infoText").GetComponent<Text>().text = messageStringList[messageIdInt];
        }else{
		infoPanelGameObject.transform.Find("infoPanel").Find("infoText").GetComponent<Text>().text = messageTranslateStringList[messageIdInt];
        }

	}









	/*
	*  初期化
	*/
	public void initButtonFunction(){
		foreach(Transform n in contentsGameObject.transform){
			GameObject.Destroy(n.gameObject);
		}


		//固定ボタンを作る
		thumbnailBottleGameObjectList = new List<GameObject>();

		for(int i = 0; i < 20; i++){
			addThumbnailFunction("empty");
		}

		changeBottleThumbnailFunction();

		contentsGameObject.GetComponent<RectTransform>().sizeDelta = new Vector2(408,10+108*Mathf.CeilToInt(Singleton.bottleList.Count/4f));

		headerSetGameObject.transform.Find("Text").GetComponent<Text>().text = ScriptLocalization.Get("ui/bottle/title_bottle");



		if(Singleton.openBottleBool){
			backgroundImageGameObject.SetActive(false);
			thumbnailButtonCallback(contentsGameObject.transform.Find(Singleton.bottleList[0]).gameObject);
		}else{
			contentsLoadPanelGameObject.SetActive(true);
			contentsLoadPanelGameObject.GetComponent<AwaBackground>().fadeOutFunction();
		}

		if(Singleton.bottleList.Count>0){
			scrollViewGameObject.transform.Find("emptyText").gameObject.SetActive(false);
		}else{
			headerSetGameObject.transform.Find("deleteButton").gameObject.SetActive(false);
			scrollViewGameObject.transform.Find("emptyText").gameObject.SetActive(true);
		}
	}








	//翻訳おわたぞー
	public void OnTranslationReady(string result)
    {
    	Debug.Log(result);

    	translatedBool = true;

        loadingPanelGameObject.SetActive(false);

        textModeString = "translate";
		messageIdInt = 0;

		messageTranslateStringList = new List<string>();

		if(result.IndexOf("<!DOCTYPE")>-1){
			messageTranslateStringList.Add(ScriptLocalization.Get("ui/error/translate"));
		}else{
			messageTranslateStringList.AddRange(result.Split(new string[]{ "\n\n\n\n\n\n\n\n" },System.StringSplitOptions.None));
		}

		changeMessageFunction();

    }




	/*
	*  固定ボタンの処理を別に分ける
	*/

	void addThumbnailFunction(string key,GameObject go = null){

		if(go!=null && key==go.name){
			return;
		}

		//一旦ファイルを読み込んでー、リストに入れる方法にしてみた。

		string data = loadFileFunction(key);
		Singleton.BottleClass bottle = JsonUtility.FromJson<Singleton.BottleClass>(data);


	    GameObject prefab;
	    if(go==null){
	      prefab = Instantiate(Resources.Load ("Prefabs/UI/thumbnailBottleButton") )as GameObject;
	    }else{
	      prefab = go;
	    }

	    prefab.name = key;

	    if(go==null){
	      prefab.transform.SetParent(contentsGameObject.transform);
	      prefab.transform.localScale = new Vector3(1, 1, 1);
	      prefab.transform.localPosition = new Vector3(0, 0, 0);
	    }

		//空の時は表示しない
		if(key!="empty"){
		    string[] nameArray = key.Split("_"[0])[0].ToString().Split("-"[0]);
		    if(LocalizationManager.CurrentLanguageCode=="ja"){
		    prefab.transform.Find("nameText").GetComponent<Text>().text = nameArray[2] +"/" + nameArray[0] + "/" + nameArray[1];
		    }else{
		    prefab.transform.Find("nameText").GetComponent<Text>().text = nameArray[0] + "/" + nameArray[1] + "/" + nameArray[2];
		    }

		    prefab.transform.Find("bacgroundImage").Find("Text").GetComponent<Text>().text =  bottle.text.Split(new string[]{ "[page]" },System.StringSplitOptions.None)[0];

			prefab.transform.Find("numText").GetComponent<Text>().text = LocalizationManager.GetLanguageFromCode(bottle.language);

		    prefab.GetComponent<Button> ().onClick.RemoveAllListeners ();
		    prefab.GetComponent<Button> ().onClick.AddListener (() => {
		      thumbnailButtonCallback(prefab);
		    } );

			if(ScriptLocalization.Get("fish/name/"+bottle.fish)!=string.Empty){
				prefab.transform.Find("maskImage").gameObject.SetActive(true);
				prefab.transform.Find("maskImage").Find("Image").GetComponent<SVGImage>().vectorGraphics = Resources.Load ("SVG/fish/"+bottle.fish)as SVGAsset;
			}else{
				prefab.transform.Find("maskImage").gameObject.SetActive(false);
			}

		}


	    if(go==null){
	    	thumbnailBottleGameObjectList.Add(prefab);
	    }
	}

	void addPresentThumbnailFunction(string key){

		GameObject prefab = Instantiate(Resources.Load ("Prefabs/UI/thumbnailButton") )as GameObject ;
		prefab.name = key;

		prefab.transform.SetParent(contentsPresentGameObject.transform);
		prefab.transform.localScale = new Vector3(1, 1, 1);
		prefab.transform.localPosition = new Vector3(0, 0, 0);

		prefab.transform.Find("Image").GetComponent<SVGImage>().vectorGraphics = Resources.Load ("SVG/fish/"+key)as SVGAsset;

		prefab.transform.Find("nameText").GetComponent<Text>().text = ScriptLocalization.Get("fish/name/"+key);

		prefab.transform.Find("numText").GetComponent<Text>().text = Singleton.haveFishDictionary[key].ToString();
		if(key=="fish"){
			prefab.transform.Find("numText").gameObject.SetActive(false);
		}

		prefab.GetComponent<Button> ().onClick.AddListener (() => {
			presentThumbnailSelectButtonCallback(prefab);
		} );

		Singleton.FishClass data = JsonUtility.FromJson<Singleton.FishClass>(ScriptLocalization.Get("fish/param/"+key));

		if(data.scale < 1){
			prefab.transform.Find("Image").localScale = new Vector3(data.scale, data.scale, data.scale);
		}else{
			prefab.transform.Find("Image").localScale = new Vector3(1, 1, 1);
		}

		if(key=="fish"){
		    prefab.transform.Find("checkImage").gameObject.SetActive(true);
		    selectPresentThumbnailGameObject = prefab;
		}
	}


}
