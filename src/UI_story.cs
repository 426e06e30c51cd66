///<summary>
/// UI_storyを処理する
///</summary>
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Analytics;
using System.IO;
using System.Linq;
using System.Collections.Generic;
using I2.Loc;

/// <summary>
/// Lists the player's saved stories in a scroll view using a fixed pool of thumbnail objects that
/// are repositioned and refilled as the content scrolls, and handles delete mode, sharing and scene
/// changes. The story keys come from Singleton.userStoryList; a key without an 'm' names a user
/// story file, and one with an 'm' names a master story by the part after it.
/// </summary>
public class UI_story : MonoBehaviour {

	// 現在表示している番号
	public int nowLineInt = 0;

	// ストーリーサムネイルゲームオブジェクト
	public List<GameObject> thumbnailStoryGameObjectList;

	// コンテンツローディングパネルゲームオブジェクト
	public GameObject contentsLoadPanelGameObject;

	// コンテンツゲームオブジェクト
	public GameObject contentsGameObject;

	// スクロールビューゲームオブジェクト
	public GameObject scrollViewGameObject;

	// ヘッダーセットゲームオブジェクト
	public GameObject headerSetGameObject;

	// 選択しているサムネイル
	public GameObject selectThumbnailGameObject;

	// 送信ボタンゲームオブジェクト
	public GameObject sendButtonGameObject;

	/// <summary>
	/// True while delete mode is on, so that tapping a thumbnail opens the delete confirmation
	/// instead of opening the story. deleteButtonCallback sets it and cancelButtonCallback clears
	/// it.
	/// </summary>
	private bool deleteBool = false;

	// ウィンドウパネルゲームオブジェクト
	public GameObject windowPanelGameObject;

	// Awake
	void Awake(){
		// Sends a custom analytics event naming this scene each time the component wakes.
		Analytics.CustomEvent("Scene",new Dictionary<string,object>{{"scene","UI_story"}});
	}

	// Startの処理
	void Start(){
		
		// バナーを消す
		AdmobManager.Instance.BannerShow(false);

		// 初期化ボタンの機能
		initButtonFunction();

		// ロードパネルを表示
		contentsLoadPanelGameObject.SetActive(true);

		// ロードパネルをHIDEに
		contentsLoadPanelGameObject.GetComponent<AwaBackground>().fadeOutFunction();
	}

	// OnDestroyの処理
	void OnDestroy(){
		
		// バナー広告を非表示
		AdmobManager.Instance.BannerHide();
	}

	// Update
	void Update(){

		// スクロールビューの位置で番号を決める
		int yint = Mathf.FloorToInt((contentsGameObject.transform.localPosition.y - 20.5f) / 41f);
		// Rows are 41 units tall and start 20.5 in, so content y 103 gives floor((103-20.5)/41) =
		// 2, making story 2 the top row; y 0 gives floor(-0.5) = -1, which is clamped to 0.
		if(yint < 0){
			yint = 0;
		}

		// 10件以上あって、前と違う番号なら
		if(Singleton.userStoryList.Count > 10 && nowLineInt != yint){

			// コンテナを非アクティブ化
			nowLineInt = yint;
			// The layout group is turned off so it does not override the positions that
			// changeStoryThumbnailFunction sets by hand. Repositioning runs only above ten
			// stories, because the ten pooled slots already hold every row otherwise.
			contentsGameObject.GetComponent<VerticalLayoutGroup>().enabled = false;

			// サムネイルを一斉に変更
			changeStoryThumbnailFunction();
		}
	}

	// 瓶を実際無限ループに見せる処理
	private void changeStoryThumbnailFunction(){
		Debug.Log(nowLineInt);
		// Slot i is moved to row i+nowLineInt and shows that story. With nowLineInt 3, slot 0 sits
		// at y -20.5-41*3 = -143.5 and shows story 3. Slots past the end of the list are hidden.
		for(int i=0;i<thumbnailStoryGameObjectList.Count;i++){
			thumbnailStoryGameObjectList[i].transform.localPosition = new Vector3(thumbnailStoryGameObjectList[i].transform.localPosition.x,-20.5f - 41 * (i + nowLineInt),thumbnailStoryGameObjectList[i].transform.localPosition.z);
			int ii = i + nowLineInt;
			if(ii < Singleton.userStoryList.Count){
				thumbnailStoryGameObjectList[i].SetActive(true);
				// Passing the slot reuses it rather than creating a new object, and
				// addThumbnailFunction returns early if the slot already shows this key.
				addThumbnailFunction(Singleton.userStoryList[ii],thumbnailStoryGameObjectList[i]);
			}else{
				thumbnailStoryGameObjectList[i].SetActive(false);
			}
		}
	}

	// 初期化ボタンの機能
	public void initButtonFunction(){

		// 子供要素を空に
		foreach (Transform c in contentsGameObject.transform) {
			// Destroy is deferred to the end of the frame, so the new pool list is built without
			// relying on these children being gone.
			GameObject.Destroy(c.gameObject);
		}

		// サムネイルオブジェクトリスト
		thumbnailStoryGameObjectList = new List<GameObject>();

		// 空ボタン追加
		for(int i=0;i<10;i++){
			// Creates the ten pooled slots, all named "empty". These are the only thumbnail
			// objects and are reused for every row.
			addThumbnailFunction("empty");
		}
		// Fills the new slots from row nowLineInt. Only the list's real stories are shown, and
		// surplus slots are hidden.
		changeStoryThumbnailFunction();

		// カスタムビューのサイズを上書き
		contentsGameObject.GetComponent<RectTransform>().sizeDelta = new Vector2(contentsGameObject.GetComponent<RectTransform>().sizeDelta.x,(float)(41 * Singleton.userStoryList.Count));

		Debug.Log(ScriptLocalization.Get("ui/story/title_story"));
		// ヘッダータイトルの日本語化
		headerSetGameObject.transform.Find("Text").GetComponent<Text>().text = ScriptLocalization.Get("ui/story/title_story");

		// With no stories, the delete button is hidden and the empty-list text is shown instead.
		if (Singleton.userStoryList.Count > 0) {
			scrollViewGameObject.transform.Find ("emptyText").gameObject.SetActive (false);
		} else {
			headerSetGameObject.transform.Find("deleteButton").gameObject.SetActive(false);
			scrollViewGameObject.transform.Find ("emptyText").gameObject.SetActive (true);
		}
	}

	// ←ボタンの機能
	public void prevButtonCallback(){
		SingletonMonoBehaviour<AudioManager>.Instance.PlaySE("click_1");
		// Hides the banner before leaving; the load panel then fades in while IndexScene loads
		// asynchronously.
		AdmobManager.Instance.BannerHide();

		// ローディングパネルを表示
		contentsLoadPanelGameObject.SetActive(true);

		// ロードシーン
		FadeManager.Instance.LoadAsyncLevel("IndexScene");

		// ロードパネルフェードインして遷移
		contentsLoadPanelGameObject.GetComponent<AwaBackground>().fadeInFunction();
	}

	// 削除ボタンの機能
	public void deleteButtonCallback(){
		SingletonMonoBehaviour<AudioManager>.Instance.PlaySE("click_1");
		// Switches the header into delete mode: delete title, back and delete buttons hidden,
		// cancel shown, send button hidden and xImage recoloured. cancelButtonCallback reverts
		// each of these changes.
		headerSetGameObject.transform.Find("Text").GetComponent<Text>().text = ScriptLocalization.Get("ui/bottle/title_delete");
		headerSetGameObject.transform.Find("prevButton").gameObject.SetActive(false);
		headerSetGameObject.transform.Find("deleteButton").gameObject.SetActive(false);
		headerSetGameObject.transform.Find("cancelButton").gameObject.SetActive(true);
		sendButtonGameObject.SetActive(false);
		headerSetGameObject.transform.Find("xImage").GetComponent<Image>().color = new Color((float)252/255,(float)81/255,(float)29/255);
		deleteBool = true;
	}

	/// <summary>
	/// Same transition as prevButtonCallback, but it loads MakeScene.
	/// </summary>
	public void sendButtonCallback(){
		SingletonMonoBehaviour<AudioManager>.Instance.PlaySE("click_1");
		AdmobManager.Instance.BannerHide();

		// ローディングパネルを表示
		contentsLoadPanelGameObject.SetActive(true);

		// ロードシーン
		FadeManager.Instance.LoadAsyncLevel("MakeScene");

		// ロードパネルフェードインして遷移
		contentsLoadPanelGameObject.GetComponent<AwaBackground>().fadeInFunction();
	}

	// ウィンドウを開く
	private void openWindow(string str = ""){
		// The yes/no button panel is shown and the single OK button is hidden, so the window works
		// as a confirmation.
		windowPanelGameObject.transform.Find("window").Find("buttonPanel").gameObject.SetActive(true);
		windowPanelGameObject.transform.Find("window").Find("okButton").gameObject.SetActive(false);
		windowPanelGameObject.SetActive(true);
		windowPanelGameObject.transform.Find("window").Find("Text").GetComponent<Text>().text = str;
		Singleton.openWindowAnimationFunction(windowPanelGameObject.transform.Find("window").gameObject);
	}

	// キャンセルボタンの機能
	public void cancelButtonCallback(){
		SingletonMonoBehaviour<AudioManager>.Instance.PlaySE("click_1");
		windowPanelGameObject.SetActive(false);
		headerSetGameObject.transform.Find("Text").GetComponent<Text>().text = ScriptLocalization.Get("ui/story/title_story");
		headerSetGameObject.transform.Find("prevButton").gameObject.SetActive(true);
		headerSetGameObject.transform.Find("deleteButton").gameObject.SetActive(true);
		headerSetGameObject.transform.Find("cancelButton").gameObject.SetActive(false);
		sendButtonGameObject.SetActive(true);
		// Restores the xImage colour used outside delete mode.
		headerSetGameObject.transform.Find("xImage").GetComponent<Image>().color = new Color((float)170/255,(float)116/255,(float)34/255);
		deleteBool = false;
	}

	// 削除ウィンドウ OKボタンの機能
	public void deleteYesButtonCallback(){
		SingletonMonoBehaviour<AudioManager>.Instance.PlaySE("click_1");
		// The selected slot's name is the story key that addThumbnailFunction gave it, so it also
		// identifies the file to delete.
		deleteFileFunction(selectThumbnailGameObject.name);
		// The visible slots are redrawn after the delete so they move past the removed story;
		// ten or fewer stories all fit, so they are drawn from the first again.
		if (Singleton.userStoryList.Count <= 10) {
			nowLineInt = 0;
		}
		changeStoryThumbnailFunction();
		// The content height follows the new count at 41 per story; for example, 11 stories left
		// gives 451.
		contentsGameObject.GetComponent<RectTransform>().sizeDelta = new Vector2(contentsGameObject.GetComponent<RectTransform>().sizeDelta.x,(float)(41 * Singleton.userStoryList.Count));
		windowPanelGameObject.SetActive(false);
		if (Singleton.userStoryList.Count > 0) {
			scrollViewGameObject.transform.Find ("emptyText").gameObject.SetActive (false);
		} else {
			// When the last story is removed, delete mode is left first. cancelButtonCallback
			// re-enables the delete button, so it must be hidden again after that call.
			cancelButtonCallback ();
			headerSetGameObject.transform.Find ("deleteButton").gameObject.SetActive (false);
			scrollViewGameObject.transform.Find ("emptyText").gameObject.SetActive (true);
		}
	}

	// 削除ウィンドウ Noボタンの機能
	public void deleteNoButtonCallback(){
		SingletonMonoBehaviour<AudioManager>.Instance.PlaySE("click_1");
		windowPanelGameObject.SetActive(false);
	}

	// 瓶サムネイルボタンの機能
	private void thumbnailButtonCallback(GameObject go){
		SingletonMonoBehaviour<AudioManager>.Instance.PlaySE("click_1");

		// サムネイルへの参照渡し
		selectThumbnailGameObject = go;

		// 削除か
		if(deleteBool){

			// ウィンドウを開く
			openWindow(ScriptLocalization.Get("ui/story/info_delete"));
		}else{

			// クリックした瓶のモード取得
			string[] split = selectThumbnailGameObject.name.Split('m');

			// ニックネーム
			if(split.Length == 1){
				// A name with no 'm' splits into one part and is used whole as a user file.
				// Otherwise the second part is the master file name; for example, "m12" gives ""
				// and "12", so master "12" is opened.
				Singleton.storyFileNameString = selectThumbnailGameObject.name;
				Singleton.storyModeString = "user";
			}else{
				Singleton.storyFileNameString = split[1];
				Singleton.storyModeString = "master";
			}

			AdmobManager.Instance.BannerHide();

			// ローディングパネルを表示
			contentsLoadPanelGameObject.SetActive(true);

			// 次のシーンをロード
			FadeManager.Instance.LoadAsyncLevel("StoryScene");

			// ロードパネルフェードインして遷移
			contentsLoadPanelGameObject.GetComponent<AwaBackground>().fadeInFunction();
		}
	}

	// サムネイルを追加するの機能
	private void addThumbnailFunction(string key,GameObject go = null){

		// すでに存在していたら戻る
		if(go != null && key == go.name){
			// Skipping a slot that already shows this key means scrolling does not reload the JSON
			// or rebuild its icons.
			return;
		}

		// JSONを読み込んでオブジェクト化
		Singleton.StoryClass loadClass = JsonUtility.FromJson<Singleton.StoryClass>(loadFileFunction(key));

		// プレハブからインスタンス生成
		GameObject instance;
		if(go == null){
			// A new object is created from the prefab only when no slot is passed, which happens
			// only while initButtonFunction builds the pool.
			instance = Instantiate(Resources.Load("Prefabs/UI/thumbnailStoryButton")) as GameObject;
		}else{
			instance = go;
		}

		// インスタンスをリストに追加
		instance.name = key;
		if(go == null){
			// New slots are parented under the content with unit scale and a zero position; their
			// real position is set later by changeStoryThumbnailFunction.
			instance.transform.parent = contentsGameObject.transform;
			instance.transform.localScale = new Vector3(1,1,1);
			instance.transform.localPosition = new Vector3(0,0,0);
		}
		// Placeholder slots get no listeners, title or cat icons.
		if (key != "empty") {

			// ボタンタップでサムネイルボタンの機能を読み込む
			instance.GetComponent<Button> ().onClick.RemoveAllListeners ();
			// Old listeners are removed first, because a reused slot would otherwise also fire
			// callbacks for the stories it showed before.
			instance.transform.Find("shareButton").GetComponent<Button>().onClick.RemoveAllListeners();
			instance.GetComponent<Button> ().onClick.AddListener (() => thumbnailButtonCallback (instance));
			instance.transform.Find("shareButton").GetComponent<Button>().onClick.AddListener(() => shareButtonCallback (instance));

			// titleテキストコンポーネントを取得して反映
			instance.transform.Find("titleText").GetComponent<Text>().text = loadClass.title;

			// 猫リストの値から出場する
			Dictionary<string,int> dic = new Dictionary<string, int>();
			for(int j=0;j<loadClass.talk_a.Count;j++){
				string character_aString = loadClass.talk_a[j].character_a_setting.character;
				string character_bString = loadClass.talk_a[j].character_b_setting.character;
				string character_cString = loadClass.talk_a[j].character_c_setting.character;
				// Counts how often each character appears across the talk entries. A first
				// appearance stores 0, so a character in three entries counts 2; this does not
				// change the ranking.
				if (dic.ContainsKey(character_aString))
				{
					dic[character_aString]++;
				}else{
					dic.Add(character_aString,0);
				}
				if (dic.ContainsKey(character_bString))
				{
					dic[character_bString]++;
				}else{
					dic.Add(character_bString,0);
				}
				if (dic.ContainsKey(character_cString))
				{
					dic[character_cString]++;
				}else{
					dic.Add(character_cString,0);
				}
			}

			// 猫リスト表示をOFF
			for(int i=0;i<4;i++){
				// All four icon slots are hidden first so a reused slot does not keep another
				// story's icons.
				instance.transform.Find("cat_" + i).gameObject.SetActive(false);
			}

			// 猫リスト
			int ii = 0;
			IOrderedEnumerable<KeyValuePair<string, int>> sorted =
				from pair in dic
				orderby pair.Value descending
				select pair;
			foreach( KeyValuePair<string, int> pair in sorted ){
				// Blank and "empty" character names are skipped.
				if(pair.Key != string.Empty && pair.Key != "empty"){
					// The three most frequent characters get icons in cat_0 to cat_2. If a fourth
					// exists, cat_3 is only switched on, with no image set, and the loop stops.
					if(ii == 3){
						instance.transform.Find("cat_" + ii).gameObject.SetActive(true);
						break;
					}
					instance.transform.Find("cat_" + ii).Find("Image").GetComponent<SVGImporter.SVGImage>().vectorGraphics = (SVGImporter.SVGAsset)Resources.Load("SVG/cat/" + pair.Key);
					instance.transform.Find("cat_" + ii).gameObject.SetActive(true);
					ii++;
				}
			}
		}

		// オブジェクトの場合はタイル型ScrollViewの追加機能で追加する。
		if(go == null){
			// Only newly created slots join the pool; reused ones are already in it.
			thumbnailStoryGameObjectList.Add(instance);
		}
	}

	// ファイルロードの機能
	private string loadFileFunction(string fn = ""){

		// ニックネームがユーザーかマスターか調べる
		string[] split = fn.Split('m');
		string modeString = string.Empty;
		if(split.Length == 1){
			// This gives persistentDataPath/story/user/<key>.json or
			// persistentDataPath/story/master/<part after m>.json, the same split used by
			// thumbnailButtonCallback and deleteFileFunction.
			modeString = "user/" + fn;
		}else{
			modeString = "master/" + split[1];
		}

		// ファイルメソッドの作成
		string data;
		string path = Application.persistentDataPath + "/story/" + modeString + ".json";

		// テキストファイルが存在するかチェック
		if (File.Exists(path)){

			// ファイルストリーム作成
			FileInfo fi = new FileInfo(path);

			// データ処理
			try{
				using (StreamReader sr = new StreamReader(fi.OpenRead(), System.Text.Encoding.UTF8)){
					data = sr.ReadToEnd();
				}
			}catch (System.Exception){
				// On any read exception, the text "ERROR" is returned in place of file content.
				data = "ERROR";
			}
		}else{

			// 初期セーブデータを返す
			data = JsonUtility.ToJson(new Singleton.StoryClass());
		}

		// データ処理
		return data;
	}

	// ファイル削除の機能
	private bool deleteFileFunction(string fn = ""){

		// ニックネームがユーザーかマスターか調べる
		string[] split = fn.Split('m');
		string modeString = string.Empty;
		if(split.Length == 1){
			modeString = "user/" + fn;
		}else{
			modeString = "master/" + split[1];
		}

		// ファイルメソッドの作成
		string path = Application.persistentDataPath + "/story/" + modeString + ".json";

		// テキストファイルが存在するかチェック
		if (!File.Exists(path)){
			// Even without a file, the key is removed from the story list and the list is saved,
			// and the method returns false. When the file exists, it is deleted and the same
			// removal follows, returning true.
			Debug.Log("file not found");

			// ユーザー猫リストから書き出し
			Singleton.userStoryList.Remove(fn);
			Singleton.saveUserStoryFunction();
			return false;
		}

		// ファイルの削除
		File.Delete(path);

		// ユーザー猫リストから書き出し
		Singleton.userStoryList.Remove(fn);
		Singleton.saveUserStoryFunction();

		return true;
	}

	// シェアボタン
	public void shareButtonCallback(GameObject go){
		// Loads the story's JSON to get its title and author name, then fills the localized share
		// template with title, " by " plus the name, the hashtag and a link carrying the story
		// key.
		SingletonMonoBehaviour<AudioManager>.Instance.PlaySE("click_1");

		// ロードファイルの作成
		Singleton.StoryClass ld = JsonUtility.FromJson<Singleton.StoryClass>(loadFileFunction(go.name));

		// URLの作成
		string urlString = "http://share.example/cat/?" + go.name;

		// シェアする文章の生成
		string contentsString = string.Format(ScriptLocalization.Get ("ui/story/info_share"),ld.title," by " + ld.name,ScriptLocalization.Get("ui/common/hashtag_story"),urlString);

		// シェアする
		SocialConnector.SocialConnector.Share(contentsString);
	}

	// 🔍ボタンの機能
	public void searchButtonCallback(){
		// Opens a search for the localized hashtag, URL-escaped so that non-ASCII text survives in
		// the query.
		Application.OpenURL("https://twitter.com/search?src=typd&q=" + WWW.EscapeURL(ScriptLocalization.Get("ui/common/hashtag_story")));
	}

	// 公式ボタンの機能
	public void officialButtonCallback(){
		Application.OpenURL("https://twitter.com/ExampleOfficial");
	}
}
