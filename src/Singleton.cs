/*
 * Keeps the game's shared player data in static fields, loads it from ObscuredPrefs once through
 * initDictionaryFunction, and writes each piece back through its own save function. Persisted
 * dictionaries are stored as key=value pairs joined by commas, or by & for goods positions and
 * loop missions; lists are joined by commas, or by + for lands. The dictionaries and lists stay
 * null until initDictionaryFunction has run, so it must come before countDownFunction, any save
 * function, checkAchieveFunction or getCloudClassFunction. countDownFunction counts down timed
 * items and bait and sets fishing time and fish capacity to match. checkAchieveFunction compares
 * counters with ACHIEVE_CONDITION_DICT, records each unlocked rank in prefs and reports it to
 * CountManager.
 */
using UnityEngine;
using Assets.SimpleAndroidNotifications;
using CodeStage.AntiCheat.ObscuredTypes;
using System;
using System.Collections.Generic;
using System.Globalization;
using I2.Loc;
using UnityEngine.UI;

/// <summary>
/// Every field and every working method is static, so callers use the class name directly; the
/// Awake, Start and Update bodies are empty.
/// </summary>
public class Singleton : MonoBehaviour{
	//デバッグ用
	public static ObscuredBool debugBool = false;
	
	//初期化確認用
	public static ObscuredBool initDictionaryBool = false;

	//レビュー用
	public static ObscuredBool reviewBool = false;

	//初期化確認用
	public static ObscuredBool initBool = false;

	public static float version = 1f;

	public static int defaultGroundPrice = 300;	//登録していない場合の地面の値段

	public static int nowWorldInt = 0;							//ギャラリーで選択している世界
	public static int maxGroundLevelInt = 25;							//IndexSceneでの地面Mapの最大数

	public static int storyCharacterInt = 1;						//ストーリーで話しているキャラクター
	public static int storyIdInt;
	public static int storyResultInt;

	/*---------------------------------------------------------------------------------------------------*/
	public static ulong totalPointUlong = 0;
	public static ulong totalCanUlong = 0;
	public static ulong totalHeartUlong = 0;

	//広告
	public static bool runBool = false;		//アドモブで再生した事を記録
	public static int interAdInt = 0;		//アドモブで動画の広告数をカウント

	public static string startPointString = string.Empty;

	public static string modeString = string.Empty;
	public static string storyModeString = string.Empty;
	public static string storyCharacterString = string.Empty;
	public static string storyFileNameString = string.Empty;
	public static string shopModeString = string.Empty;
	public static string goodsModeString = string.Empty;
	public static string goodsListString = string.Empty;

	public static bool skipReloadBool = false;

	#region 時間
	public static string nowSeasonString = string.Empty;
	public static string nowWeatherString = string.Empty;
	public static int nowTimeHourInt = 0;

	public static bool timerWorkingBool = false;

	public static string nowSceneString = string.Empty;
	public static bool skipOpBool = false;
	#endregion
	
	#region　シーンに関して
	public static string urlSchemeString = string.Empty;    //Safariから直接ゲームを立ち上げる用

	public static bool indexBool = false;
	public static bool catBool = false;

	public static bool loadingBool = false;
	public static bool sendBottleBool = false;

	public static bool firstStoryBool = false;
	#endregion

	#region ショップに関して
	public static int maxGoodsInt = 10;     //お部屋などに設置できる家具の上限
	public static int maxObjectInt = 30;     //外に設置できる家具の上限
	#endregion

	#region　バトルに関して
	public static IndexScene indexScene;		//IndexSceneを何度も検索するとラグいから・・・

	public static bool openBottleBool = false;					//ボトルを開くモードがオンかどうか
	/// <summary>
	/// countDownFunction overwrites this on each call: 15 while the "reel" item has time left, 30
	/// otherwise.
	/// </summary>
	public static int needFishingTimeInt = 30;					//１匹釣るのに必要な時間
	/// <summary>
	/// countDownFunction overwrites this on each call: 40 while the "drink" item has time left, 20
	/// otherwise, so the initial 28 holds only until its first call.
	/// </summary>
	public static int maxFishInt = 28;							//手に持てる最大数
	#endregion

	#region ユーザーデータに関して
	/* ユーザーデータ */
	public static ObscuredInt playerLevelInt = 0;
	public static string playerNameString = string.Empty;

	/// <summary>
	/// The "fish" key is always added on load and is read as the money value by
	/// getCloudClassFunction; the fish_type achievement uses Count, which includes that key.
	/// </summary>
	public static Dictionary<string,ObscuredLong> haveFishDictionary;
	/// <summary>
	/// Per-character counts, looked up by the id after "fish_character=" in checkAchieveFunction.
	/// </summary>
	public static Dictionary<string,ObscuredLong> getFishCharacterDictionary;

	/// <summary>
	/// Summed for the get_heart achievement, and compared per character with the meet_character and
	/// clear_character thresholds.
	/// </summary>
	public static Dictionary<string,ObscuredInt> characterHeartDictionary;
	public static Dictionary<string,ObscuredInt> characterClearDictionary;
	public static Dictionary<string,ObscuredInt> characterStoryDictionary;

	public static ObscuredLong haveExpLong = 0;
	public static ObscuredLong totalFishLong = 0;
	/// <summary>
	/// Reset to "normal" by countDownFunction once selectBaitTimeLong is no longer positive.
	/// </summary>
	public static ObscuredString selectBaitKeyString = "normal";
	/// <summary>
	/// Remaining seconds for the selected bait. On load, the seconds elapsed since the
	/// itemStartTime timestamp are subtracted, so the value can come back negative;
	/// countDownFunction then resets it.
	/// </summary>
	public static ObscuredLong selectBaitTimeLong = 0;

	/// <summary>
	/// Remaining seconds per shop item, restored on load the same way as selectBaitTimeLong. Every
	/// term under shop_item/name gets an entry, with 0 if it was never saved.
	/// </summary>
	public static Dictionary<string,ObscuredLong> haveShopItemDictionary;
	/// <summary>
	/// get_goods counts keys whose goods parameters have capacity above 0; get_object counts keys
	/// whose capacity is 0.
	/// </summary>
	public static Dictionary<string,int> haveShopGoodsDictionary;
	/// <summary>
	/// Saved with &amp; between entries because the values themselves contain commas.
	/// </summary>
	public static Dictionary<string,ObscuredString> goodsPositionDictionary;
	
	public static List<string> bottleList;
	public static List<string> userStoryList;
	public static List<string> catHistoryList;
	
	public static List<string> haveNewFishList;
	public static List<string> haveNewCatList;

	public static List<string> haveMissionList;
	public static Dictionary<string,string> haveLoopMissionDictionary;

	public static List<string> readSnsList;

	/// <summary>
	/// Saved with + between entries because each entry, such as the default "0,0", contains a
	/// comma. The get_plaza achievement uses its Count.
	/// </summary>
	public static List<string> haveLandList;
	#endregion
	
	#region 実績に関して
	public static List<ObscuredString> achievementList;

	/// <summary>
	/// Keys are a category plus "=rank" with ranks 0 to 4, and checkAchieveFunction looks up all
	/// five, so a new category needs all five entries or the lookup throws. meet_character and
	/// clear_character have no rank suffix. Example: a get_fish total of 1200 passes rank 0 (100)
	/// and rank 1 (1000) but not rank 2 (5000).
	/// </summary>
	public static Dictionary<string,ObscuredLong> ACHIEVE_CONDITION_DICT = new Dictionary<string,ObscuredLong>{
		{"fish_type=0", 10},
		{"fish_type=1", 30},
		{"fish_type=2", 50},
		{"fish_type=3", 70},
		{"fish_type=4", 100},
		{"get_fish=0", 100},
		{"get_fish=1", 1000},
		{"get_fish=2", 5000},
		{"get_fish=3", 10000},
		{"get_fish=4", 30000},
		{"meet_character", 1},
		{"clear_character", 5},
		{"get_heart=0", 5},
		{"get_heart=1", 20},
		{"get_heart=2", 50},
		{"get_heart=3", 100},
		{"get_heart=4", 300},
		{"get_level=0", 5},
		{"get_level=1", 10},
		{"get_level=2", 30},
		{"get_level=3", 50},
		{"get_level=4", 100},
		{"open_bottle=0", 5},
		{"open_bottle=1", 20},
		{"open_bottle=2", 50},
		{"open_bottle=3", 150},
		{"open_bottle=4", 450},
		{"make_bottle=0", 5},
		{"make_bottle=1", 20},
		{"make_bottle=2", 50},
		{"make_bottle=3", 100},
		{"make_bottle=4", 200},
		{"make_story=0", 5},
		{"make_story=1", 15},
		{"make_story=2", 30},
		{"make_story=3", 60},
		{"make_story=4", 100},
		{"open_box=0", 10},
		{"open_box=1", 50},
		{"open_box=2", 150},
		{"open_box=3", 300},
		{"open_box=4", 500},
		{"get_goods=0", 3},
		{"get_goods=1", 6},
		{"get_goods=2", 12},
		{"get_goods=3", 15},
		{"get_goods=4", 19},
		{"get_object=0", 5},
		{"get_object=1", 10},
		{"get_object=2", 20},
		{"get_object=3", 30},
		{"get_object=4", 50},
		{"get_plaza=0", 3},
		{"get_plaza=1", 10},
		{"get_plaza=2", 15},
		{"get_plaza=3", 20},
		{"get_plaza=4", 25},
		{"come_character=0", 100},
		{"come_character=1", 300},
		{"come_character=2", 1000},
		{"come_character=3", 3000},
		{"come_character=4", 5000},
		{"fish_character=0", 10},
		{"fish_character=1", 100},
		{"fish_character=2", 500},
		{"fish_character=3", 1000},
		{"fish_character=4", 3000},
		{"use_sns=0", 5},
		{"use_sns=1", 20},
		{"use_sns=2", 50},
		{"use_sns=3", 100},
		{"use_sns=4", 200},
		{"use_still=0", 5},
		{"use_still=1", 20},
		{"use_still=2", 50},
		{"use_still=3", 100},
		{"use_still=4", 300},
		{"use_video=0", 5},
		{"use_video=1", 20},
		{"use_video=2", 50},
		{"use_video=3", 100},
		{"use_video=4", 200},
		{"use_ar=0", 5},
		{"use_ar=1", 20},
		{"use_ar=2", 50},
		{"use_ar=3", 100},
		{"use_ar=4", 200},
		{"share_photo=0", 5},
		{"share_photo=1", 20},
		{"share_photo=2", 50},
		{"share_photo=3", 100},
		{"share_photo=4", 200},
		{"total_login=0", 5},
		{"total_login=1", 20},
		{"total_login=2", 50},
		{"total_login=3", 100},
		{"total_login=4", 365}
    };
	#endregion
	#region 定数的なもの
	private static Dictionary<string,int> kk;

	//描込み設定
	[System.Serializable]
	public class GoodsClass{
		/// <summary>
		/// checkAchieveFunction fills this class with JsonUtility from the localized text under
		/// shop_goods/param/&lt;key&gt;, so field names must match that JSON's keys.
		/// </summary>
		public int rare;
		public int money;
		public int notForSale;
		public string type;
		public int level;
		public string size;
		public int limit;
		/// <summary>
		/// checkAchieveFunction counts goods with capacity above 0 for get_goods and goods with
		/// capacity 0 for get_object.
		/// </summary>
		public int capacity;
		public int props;
		public int sunny_only;
	}

	//Bottle設定
	[System.Serializable]
	public class BottleClass{
		public string language;
		public string name;
		public string fish;
		public string text;
	}

	//Fish設定
	[System.Serializable]
	public class FishClass{
		public int rare;
		public int money;
		public int notForSale;
		public string type;
		public int level;
		public float scale;
		public float position; //竿を持つ部分にどれくらいで表示
	}

	//Item設定
	[System.Serializable]
	public class ShopClass{
		public int rare;
		public int money;
		public int notForSale;
		public string type;
		public int level;
		public int time;
	}

	//描く情報を格納
	[System.Serializable]
	public class StoryClass{
		public float version;
		public string mode;
		public string language;
		public string title;
		public string name;
		public string character;
		/// <summary>
		/// talk_a and talk_b hold the pages on either side of the mission field.
		/// </summary>
		public List<PageClass> talk_a;
		public string mission;
		public List<PageClass> talk_b;
		public string present;
	}

	/// <summary>
	/// One page of a story; each of the three character slots has its own look, text and text
	/// style, besides the full-screen text, the player text and the shared scene settings.
	/// </summary>
	[System.Serializable]
	public class PageClass{
		public CharacterClass character_a_setting;
		public string character_a_text;
		public TextClass character_a_text_setting;
		public CharacterClass character_b_setting;
		public string character_b_text;
		public TextClass character_b_text_setting;
		public CharacterClass character_c_setting;
		public string character_c_text;
		public TextClass character_c_text_setting;
		public string full_text;
		public TextClass full_text_setting;
		public string player_text;
		public TextClass player_text_setting;
		public CommonClass common_setting;
	}

	[System.Serializable]
	public class CharacterClass{
		public string character = string.Empty;
		public string face = string.Empty;
		public string move = string.Empty;
		public string move_upper = string.Empty;
		public string fukidashi = string.Empty;
		public string goods = string.Empty;
		/// <summary>
		/// MemberwiseClone copies fields shallowly, but every field here is a string, so changing
		/// the copy's fields leaves the source unchanged.
		/// </summary>
		public CharacterClass Clone(){return (CharacterClass)MemberwiseClone();}
	}

	[System.Serializable]
	public class TextClass{
		public bool bold;
		public bool italic;
		public string name = string.Empty;
		public int size = 13;
		public string color = "default";
		/// <summary>
		/// Fields are value types or strings, so this shallow copy can be edited independently of
		/// the source.
		/// </summary>
		public TextClass Clone(){return (TextClass)MemberwiseClone();}
	}

	[System.Serializable]
	public class CommonClass{
		public string rotate;
		public string zoom;
		public string still;
		public string effect;
		public string bgm;
		public string se;
		public string place;
		public string time;
		public string weather;
		public string season;
		/// <summary>
		/// All fields are strings, so the shallow copy can be edited independently of the source.
		/// </summary>
		public CommonClass Clone(){return (CommonClass)MemberwiseClone();}
	}
	//クラウド用変数
	[System.Serializable]
	public class CloudClass{
		public int rare;
		public int money;
		public int notForSale;
		public string type;
		public int level;
		public int time;
	}

	#endregion
	void Awake(){
		
	}

	void Start () {
		
	}
	
	void Update () {
		
	}

	#region    バグ画像対策(URPにしてるから・・・)
	/// <summary>
	/// Width divided by dpi/163, then divided by 320. Example: a width of 1080 at 489 dpi gives
	/// 489/163 = 3, 1080/3 = 360, and 360/320 = 1.125.
	/// </summary>
	public static float getDisplayDpiSize(){
		float size;
		if(Screen.width == 320){
			size = (Screen.width / (Screen.dpi / 163)) / 320;
		}else{
			size = (Screen.width / (Screen.dpi / 163)) / 320;
		}
		return size;
	}
	#endregion

	#region    シーン遷移・リソース取得など

	/// <summary>
	/// Returns "ja" only for a Japanese system language and "en" for every other language.
	/// </summary>
	public static string getLanguageFunction(){
		string lang;
		if(Application.systemLanguage == SystemLanguage.Japanese){
			lang = "ja";
		}else{
			lang = "en";
		}
		return lang;
	}

	/// <summary>
	/// The resource at path must load as a TextAsset holding encoded image bytes. LoadImage resizes
	/// the 1x1 placeholder texture to the image's size, and the sprite spans the whole texture with
	/// its pivot at the bottom-left corner.
	/// </summary>
	public static Sprite ReadSprite(string path, int width, int height){
		TextAsset textAsset = Resources.Load(path) as TextAsset;
		Texture2D texture = new Texture2D(1, 1, TextureFormat.RGBA32, false);
		texture.LoadImage(textAsset.bytes);
		return Sprite.Create(texture , new Rect(0, 0, texture.width, texture.height) , Vector2.zero);
	}

	/// <summary>
	/// Loads every sprite in the resource and returns the first one whose name equals spriteName,
	/// or null if none matches.
	/// </summary>
	public static Sprite GetSprite(string fileName, string spriteName) {
        Sprite[] sprites = Resources.LoadAll<Sprite>(fileName);
        return Array.Find(sprites, (sprite) => sprite.name.Equals(spriteName));
    }

    public static void openWindowAnimationFunction(GameObject go){
		// Starts at zero scale so the tween grows the window to full size over 0.2 seconds;
		// easeOutBack overshoots slightly before settling.
		go.transform.localScale = new Vector3(0,0,0);
		iTween.ScaleTo (
					go,
					iTween.Hash (
						"x", 1f,
						"y", 1f,
						"z", 1f,
						"easeType", "easeOutBack",
						"delay", 0f,
						"time", 0.2f,
						"isLocal", true
				));
	}

	/// <summary>
	/// Builds every shared collection from ObscuredPrefs. For each collection, an empty stored
	/// string gives an empty collection, and a malformed entry makes Parse throw or the [1] index
	/// fail partway through loading.
	/// </summary>
	public static void initDictionaryFunction(){
		// Only the first call loads; later calls return at once, so reloading requires initBool to
		// be cleared first.
		if(initBool){
			return ;
		}

		initBool = true;

		playerNameString = ObscuredPrefs.GetString("playerNameString");
		
		playerLevelInt = ObscuredPrefs.GetInt("playerLevelInt");
		if(debugBool){
			playerLevelInt = 27;
		}

		haveFishDictionary = new Dictionary<string,ObscuredLong>();
		string haveFishDictionaryString = ObscuredPrefs.GetString("haveFishDictionary");
		if(haveFishDictionaryString != string.Empty){
			// Example: "a=3,b=5" splits into "a=3" and "b=5", giving a→3 and b→5. A repeated key
			// would make Add throw.
			string[] splitString = haveFishDictionaryString.Split(","[0]);
			for(int i = 0; i < splitString.Length; i++){
				string[] splitString_2 = splitString[i].Split("="[0]);
				haveFishDictionary.Add(
					splitString_2[0],
					long.Parse(splitString_2[1])
				);
			}
		}

		// Guarantees the "fish" entry that getCloudClassFunction reads without checking.
		if(!haveFishDictionary.ContainsKey("fish")){
			haveFishDictionary.Add("fish",0);
		}

		//200≒121種
		if(debugBool){
			haveFishDictionary["fish"] = 50000;
			
			// Terms look like "fish/name/<id>", so index 2 is the id; debug mode gives 99 of every
			// fish that is not already owned.
			List<string> fishTermList = LocalizationManager.GetTermsList("fish/name");

			for(int i = 0; i < fishTermList.Count; i++){
				string str = fishTermList[i].Split("/"[0])[2];
				if(!haveFishDictionary.ContainsKey(str)){
					haveFishDictionary[str] = 99;
				}
			}
		}

		getFishCharacterDictionary = new Dictionary<string,ObscuredLong>();
		string getFishCharacterDictionaryString = ObscuredPrefs.GetString("getFishCharacterDictionary");
		if(getFishCharacterDictionaryString != string.Empty){
			string[] splitString = getFishCharacterDictionaryString.Split(","[0]);
			for(int i = 0; i < splitString.Length; i++){
				string[] splitString_2 = splitString[i].Split("="[0]);
				getFishCharacterDictionary.Add(
					splitString_2[0],
					long.Parse(splitString_2[1])
				);
			}
		}

		characterHeartDictionary = new Dictionary<string,ObscuredInt>();
		string characterHeartDictionaryString = ObscuredPrefs.GetString("characterHeartDictionary");
		if(characterHeartDictionaryString != string.Empty){
			string[] splitString = characterHeartDictionaryString.Split(","[0]);
			for(int i = 0; i < splitString.Length; i++){
				string[] splitString_2 = splitString[i].Split("="[0]);
				characterHeartDictionary.Add(
					splitString_2[0], 
					int.Parse(splitString_2[1])
				);
			}
		}

		characterClearDictionary = new Dictionary<string,ObscuredInt>();
		string characterClearDictionaryString = ObscuredPrefs.GetString("characterClearDictionary");
		if(characterClearDictionaryString != string.Empty){
			string[] splitString = characterClearDictionaryString.Split(","[0]);
			for(int i = 0; i < splitString.Length; i++){
				string[] splitString_2 = splitString[i].Split("="[0]);
				characterClearDictionary.Add(
					splitString_2[0], 
					int.Parse(splitString_2[1])
				);
			}
		}

		characterStoryDictionary = new Dictionary<string,ObscuredInt>();
		string characterStoryDictionaryString = ObscuredPrefs.GetString("characterStoryDictionary");
		if(characterStoryDictionaryString != string.Empty){
			string[] splitString = characterStoryDictionaryString.Split(","[0]);
			for(int i = 0; i < splitString.Length; i++){
				string[] splitString_2 = splitString[i].Split("="[0]);
				characterStoryDictionary.Add(
					splitString_2[0], 
					int.Parse(splitString_2[1])
				);
			}
		}

		haveExpLong = ObscuredPrefs.GetLong("haveExpLong");
		totalFishLong = ObscuredPrefs.GetLong("totalFishLong");

		// Seconds since the itemStartTime timestamp, or 0 if none is stored or it lies in the
		// future; this value is subtracted from every timed item below.
		long passTimeLong = (long)Singleton.getTimeFunction("itemStartTime");
		string baitString = ObscuredPrefs.GetString("selectBait");
		if(baitString != string.Empty){
			string[] splitString = baitString.Split("="[0]);
			selectBaitKeyString = splitString[0];
			// Example: a saved "worm=600" with 250 seconds elapsed leaves 350 seconds of bait
			// time.
			selectBaitTimeLong = (long.Parse(splitString[1]) - passTimeLong);
		}

		haveShopItemDictionary = new Dictionary<string,ObscuredLong>();
		string haveShopItemDictionaryString = ObscuredPrefs.GetString("haveShopItemDictionary");
		if(haveShopItemDictionaryString != string.Empty){
			string[] splitString = haveShopItemDictionaryString.Split(","[0]);
			for(int i = 0; i < splitString.Length; i++){
				string[] splitString_2 = splitString[i].Split("="[0]);
				haveShopItemDictionary.Add(
					splitString_2[0],
					(long.Parse(splitString_2[1]) - passTimeLong)
				);
			}
		}

		/*
		 * 未課金ユーザーでも新しく入れたアイテムを使えるように
		 */
		List<string> itemTermList = LocalizationManager.GetTermsList("shop_item/name");

		// Every shop_item term gets a zero entry if it is missing, so countDownFunction and other
		// lookups find items added after the data was saved.
		for(int i = 0; i < itemTermList.Count; i++){
			string[] str = itemTermList[i].Split("/"[0]);
			if(!haveShopItemDictionary.ContainsKey(str[2])){
				haveShopItemDictionary.Add(str[2],0);
			}
		}

		haveShopGoodsDictionary = new Dictionary<string,int>();
		string haveShopGoodsDictionaryString = ObscuredPrefs.GetString("haveShopGoodsDictionary");
		if(haveShopGoodsDictionaryString != string.Empty){
			string[] splitString = haveShopGoodsDictionaryString.Split(","[0]);
			for(int i = 0; i < splitString.Length; i++){
				string[] splitString_2 = splitString[i].Split("="[0]);
				haveShopGoodsDictionary.Add(
					splitString_2[0],
					int.Parse(splitString_2[1])
				);
			}
		}

		goodsPositionDictionary = new Dictionary<string,ObscuredString>();
		string goodsPositionDictionaryString = ObscuredPrefs.GetString("goodsPositionDictionary");
		if(goodsPositionDictionaryString != string.Empty){
			// Entries are split on & because position values contain commas.
			string[] splitString = goodsPositionDictionaryString.Split("&"[0]);
			for(int i = 0; i < splitString.Length; i++){
				string[] splitString_2 = splitString[i].Split("="[0]);
				goodsPositionDictionary.Add(
					splitString_2[0],
					splitString_2[1]
				);
			}
		}else{
			// A player with no saved positions starts with these two goods, placed and owned. This
			// relies on haveShopGoodsDictionary already being built above.
			goodsPositionDictionary.Add("maruta","0,0:3,7:90");
			goodsPositionDictionary.Add("takibi","0,0:7,4:90");
			saveGoodsPositionFunction();
			haveShopGoodsDictionary.Add("maruta",1);
			haveShopGoodsDictionary.Add("takibi",1);
			saveHaveShopGoodsFunction();
		}

		
		bottleList = new List<string>();
		string bottleString = ObscuredPrefs.GetString("bottleList");
		if(bottleString != string.Empty){
			string[] splitString = bottleString.Split(","[0]);
			for(int i = 0; i < splitString.Length; i++){
				bottleList.Add(splitString[i]);
			}
		}

		/*----------------------------------------------------------------------------------------*/
		userStoryList = new List<string>();
		string userStoryString = ObscuredPrefs.GetString("userStoryList");
		if(userStoryString != string.Empty){
			string[] splitString = userStoryString.Split(","[0]);
			for(int i = 0; i < splitString.Length; i++){
				userStoryList.Add(splitString[i]);
			}
		}
		
		catHistoryList = new List<string>();
		string catHistoryString = ObscuredPrefs.GetString("catHistoryList");
		if(catHistoryString != string.Empty){
			string[] splitString = catHistoryString.Split(","[0]);
			for(int i = 0; i < splitString.Length; i++){
				catHistoryList.Add(splitString[i]);
			}
		}

		haveNewFishList = new List<string>();
		string haveNewFishString = ObscuredPrefs.GetString("haveNewFishList");
		if(haveNewFishString != string.Empty){
			string[] splitString = haveNewFishString.Split(","[0]);
			for(int i = 0; i < splitString.Length; i++){
				haveNewFishList.Add(splitString[i]);
			}
		}

		haveNewCatList = new List<string>();
		string getNewCatString = ObscuredPrefs.GetString("haveNewCatList");
		if(getNewCatString != string.Empty){
			string[] splitString = getNewCatString.Split(","[0]);
			for(int i = 0; i < splitString.Length; i++){
				haveNewCatList.Add(splitString[i]);
			}
		}

		haveMissionList = new List<string>();
		string haveMissionListString = ObscuredPrefs.GetString("haveMissionList");
		if(haveMissionListString != string.Empty){
			string[] splitString = haveMissionListString.Split(","[0]);
			for(int i = 0; i < splitString.Length; i++){
				haveMissionList.Add(splitString[i]);
			}
		}

		haveLoopMissionDictionary = new Dictionary<string,string>();
		string haveLoopMissionDictionaryString = ObscuredPrefs.GetString("haveLoopMissionDictionary");
		Debug.Log(haveLoopMissionDictionaryString);
		if(haveLoopMissionDictionaryString != string.Empty){
			// Uses & like goodsPositionDictionary, matching saveHaveLoopMissionFunction.
			string[] splitString = haveLoopMissionDictionaryString.Split("&"[0]);
			for(int i = 0; i < splitString.Length; i++){
				string[] splitString_2 = splitString[i].Split("="[0]);
				haveLoopMissionDictionary.Add(
					splitString_2[0], 
					splitString_2[1]
				);
			}
		}

		readSnsList = new List<string>();
		string readSnsString = ObscuredPrefs.GetString("readSnsList");
		if(readSnsString != string.Empty){
			string[] splitString = readSnsString.Split(","[0]);
			for(int i = 0; i < splitString.Length; i++){
				readSnsList.Add(splitString[i]);
			}
		}

		haveLandList = new List<string>();
		string haveLandString = ObscuredPrefs.GetString("haveLandList");
		if(haveLandString != string.Empty){
			// Split on + because each land entry contains a comma.
			string[] splitString = haveLandString.Split("+"[0]);
			for(int i = 0; i < splitString.Length; i++){
				haveLandList.Add(splitString[i]);
			}
		}else{
			// A first launch owns the "0,0" land, which is saved at once so the next load finds
			// it.
			haveLandList.Add("0,0");
			saveHaveLandFunction();
		}

		achievementList = new List<ObscuredString>();
		string achievementString = ObscuredPrefs.GetString("achievementList");
		if(achievementString != string.Empty){
			string[] splitString = achievementString.Split(","[0]);
			for(int i = 0; i < splitString.Length; i++){
				achievementList.Add(splitString[i]);
			}
		}
	}

	//課金アイテム・バブル・釣りびき時間のカウント
	public static void countDownFunction(){
		// Timers hold seconds (initDictionaryFunction subtracts elapsed seconds), so each call
		// removes one second from the bait and from every item with time left.
		if(selectBaitTimeLong > 0){
			selectBaitTimeLong--;
		}else{
			selectBaitKeyString = "normal";
			selectBaitTimeLong = 0;
		}

		// The keys are copied first because writing through the indexer while enumerating the
		// dictionary itself would make the enumerator throw.
		List<string> keyList = new List<string>(haveShopItemDictionary.Keys);
		foreach(string str in keyList){
			// Example: a reel with 5 seconds left drops to 4 and sets the fishing time to 15; once
			// it reaches 0, the next call sets it back to 30.
			if(haveShopItemDictionary[str] > 0){
				haveShopItemDictionary[str] --;

				if(str == "reel"){
					needFishingTimeInt = 15;
				}
				if(str == "drink"){
					maxFishInt = 40;
				}
			}else{
				// Also clamps negative values left from loading to 0.
				haveShopItemDictionary[str] = 0;

				if(str == "reel"){
					needFishingTimeInt = 30;
				}
				if(str == "drink"){
					maxFishInt = 20;
				}
			}
		}
	}

	#endregion

	#region    データセーブ関数
	/// <summary>
	/// The separator is added after every entry except the last, so {fish:3, a:1} becomes
	/// "fish=3,a=1", which is the format initDictionaryFunction splits. An empty dictionary saves
	/// an empty string, which loads back as empty.
	/// </summary>
	public static void saveHaveFishFunction(){
		string dicString = string.Empty;
		int count = 0;
		foreach( KeyValuePair<string,ObscuredLong> pair in haveFishDictionary ){
			dicString += pair.Key + "=" + pair.Value;
			if(count != haveFishDictionary.Count - 1 && haveFishDictionary.Count != 0){
				dicString += ",";
			}
			count++;
		}
		ObscuredPrefs.SetString("haveFishDictionary",dicString);
		ObscuredPrefs.Save();
	}

	public static void saveGetFishCharacterFunction(){
		string dicString = string.Empty;
		int count = 0;
		foreach( KeyValuePair<string,ObscuredLong> pair in getFishCharacterDictionary ){
			dicString += pair.Key + "=" + pair.Value;
			if(count != getFishCharacterDictionary.Count - 1 && getFishCharacterDictionary.Count != 0){
				dicString += ",";
			}
			count++;
		}
		ObscuredPrefs.SetString("getFishCharacterDictionary",dicString);
		ObscuredPrefs.Save();
	}

	public static void saveCharacterHeartFunction(){
		string dicString = string.Empty;
		int count = 0;
		foreach( KeyValuePair<string,ObscuredInt> pair in characterHeartDictionary ){
			dicString += pair.Key + "=" + pair.Value;
			
			if(count != characterHeartDictionary.Count - 1 && characterHeartDictionary.Count != 0){
				dicString += ",";
			}
			count++;
		}
		ObscuredPrefs.SetString("characterHeartDictionary",dicString);
		ObscuredPrefs.Save();
	}

	public static void saveCharacterClearFunction(){
		string dicString = string.Empty;
		int count = 0;
		foreach( KeyValuePair<string,ObscuredInt> pair in characterClearDictionary ){
			dicString += pair.Key + "=" + pair.Value;
			
			if(count != characterClearDictionary.Count - 1 && characterClearDictionary.Count != 0){
				dicString += ",";
			}
			count++;
		}
		ObscuredPrefs.SetString("characterClearDictionary",dicString);
		ObscuredPrefs.Save();
	}

	public static void saveCharacterStoryFunction(){
		string dicString = string.Empty;
		int count = 0;
		foreach( KeyValuePair<string,ObscuredInt> pair in characterStoryDictionary ){
			dicString += pair.Key + "=" + pair.Value;
			
			if(count != characterStoryDictionary.Count - 1 && characterStoryDictionary.Count != 0){
				dicString += ",";
			}
			count++;
		}
		ObscuredPrefs.SetString("characterStoryDictionary",dicString);
		ObscuredPrefs.Save();
	}

	public static void saveHaveExpFunction(){
		ObscuredPrefs.SetLong("haveExpLong",haveExpLong);
		ObscuredPrefs.Save();
	}


	public static void saveTotalFishFunction(){
		ObscuredPrefs.SetLong("totalFishLong",totalFishLong);
		ObscuredPrefs.Save();
	}

	/// <summary>
	/// Stored as "key=seconds". The loader subtracts seconds elapsed since itemStartTime, so the
	/// stored count is read back relative to that timestamp.
	/// </summary>
	public static void saveHaveShopBaitFunction(){
		ObscuredPrefs.SetString("selectBait",selectBaitKeyString + "=" + selectBaitTimeLong);
		ObscuredPrefs.Save();
	}

	public static void saveHaveShopItemFunction(){
		string dicString = string.Empty;
		int count = 0;
		foreach( KeyValuePair<string,ObscuredLong> pair in haveShopItemDictionary ){
			dicString += pair.Key + "=" + pair.Value;
			if(count != haveShopItemDictionary.Count - 1 && haveShopItemDictionary.Count != 0){
				dicString += ",";
			}
			count++;
		}
		ObscuredPrefs.SetString("haveShopItemDictionary",dicString);
		ObscuredPrefs.Save();
	}

	public static void saveHaveShopGoodsFunction(){
		string dicString = string.Empty;
		int count = 0;
		foreach( KeyValuePair<string,int> pair in haveShopGoodsDictionary ){
			dicString += pair.Key + "=" + pair.Value;
			if(count != haveShopGoodsDictionary.Count - 1 && haveShopGoodsDictionary.Count != 0){
				dicString += ",";
			}
			count++;
		}
		ObscuredPrefs.SetString("haveShopGoodsDictionary",dicString);
		ObscuredPrefs.Save();
	}

	/// <summary>
	/// Joined with &amp; rather than commas, matching how initDictionaryFunction splits this key.
	/// </summary>
	public static void saveGoodsPositionFunction(){
		string dicString = string.Empty;
		int count = 0;
		foreach( KeyValuePair<string,ObscuredString> pair in goodsPositionDictionary ){
			dicString += pair.Key + "=" + pair.Value;
			if(count != goodsPositionDictionary.Count - 1 && goodsPositionDictionary.Count != 0){
				dicString += "&";
			}
			count++;
		}
		ObscuredPrefs.SetString("goodsPositionDictionary",dicString);
		ObscuredPrefs.Save();
	}

	/// <summary>
	/// List saves mirror the dictionary saves: items are joined with commas and no trailing
	/// separator.
	/// </summary>
	public static void saveBottleFunction(){
		string bottleString = string.Empty;
		for(int i = 0; i < bottleList.Count; i++){
			bottleString += bottleList[i];
			if(i != bottleList.Count - 1 && bottleList.Count != 0){
				bottleString += ",";
			}
		}
		ObscuredPrefs.SetString("bottleList",bottleString);
		ObscuredPrefs.Save();
	}

	public static void saveUserStoryFunction(){
		string userStoryString = string.Empty;
		for(int i = 0; i < userStoryList.Count; i++){
			userStoryString += userStoryList[i];
			if(i != userStoryList.Count - 1 && userStoryList.Count != 0){
				userStoryString += ",";
			}
		}
		ObscuredPrefs.SetString("userStoryList",userStoryString);
		ObscuredPrefs.Save();
	}

	public static void saveCatHistoryFunction(){
		string catHistoryString = string.Empty;
		for(int i = 0; i < catHistoryList.Count; i++){
			catHistoryString += catHistoryList[i];
			if(i != catHistoryList.Count - 1 && catHistoryList.Count != 0){
				catHistoryString += ",";
			}
		}
		ObscuredPrefs.SetString("catHistoryList",catHistoryString);
		ObscuredPrefs.Save();
	}

	public static void saveHaveNewFishFunction(){
		string haveNewFishString = string.Empty;
		for(int i = 0; i < haveNewFishList.Count; i++){
			haveNewFishString += haveNewFishList[i];
			if(i != haveNewFishList.Count - 1 && haveNewFishList.Count != 0){
				haveNewFishString += ",";
			}
		}
		ObscuredPrefs.SetString("haveNewFishList",haveNewFishString);
		ObscuredPrefs.Save();
	
	}

	public static void saveHaveNewCatFunction(){
		string haveNewCatString = string.Empty;
		for(int i = 0; i < haveNewCatList.Count; i++){
			haveNewCatString += haveNewCatList[i];
			if(i != haveNewCatList.Count - 1 && haveNewCatList.Count != 0){
				haveNewCatString += ",";
			}
		}
		ObscuredPrefs.SetString("haveNewCatList",haveNewCatString);
		ObscuredPrefs.Save();
	}

	public static void saveHaveMissionFunction(){
		string haveMissionString = string.Empty;
		for(int i = 0; i < haveMissionList.Count; i++){
			haveMissionString += haveMissionList[i];
			if(i != haveMissionList.Count - 1 && haveMissionList.Count != 0){
				haveMissionString += ",";
			}
		}
		ObscuredPrefs.SetString("haveMissionList",haveMissionString);
		ObscuredPrefs.Save();
	}

	public static void saveHaveLoopMissionFunction(){
		string dicString = string.Empty;
		int count = 0;
		foreach( KeyValuePair<string,string> pair in haveLoopMissionDictionary ){
			dicString += pair.Key + "=" + pair.Value;
			if(count != haveLoopMissionDictionary.Count - 1 && haveLoopMissionDictionary.Count != 0){
				dicString += "&";
			}
			count++;
		}
		ObscuredPrefs.SetString("haveLoopMissionDictionary",dicString);
		ObscuredPrefs.Save();
	}

	public static void saveReadSnsFunction(){
		string readSnsString = string.Empty;
		for(int i = 0; i < readSnsList.Count; i++){
			readSnsString += readSnsList[i];
			if(i != readSnsList.Count - 1 && readSnsList.Count != 0){
				readSnsString += ",";
			}
		}
		ObscuredPrefs.SetString("readSnsList",readSnsString);
		ObscuredPrefs.Save();
	}

	/// <summary>
	/// Joined with + to match how the loader splits land entries.
	/// </summary>
	public static void saveHaveLandFunction(){
		string haveLandString = string.Empty;
		for(int i = 0; i < haveLandList.Count; i++){
			haveLandString += haveLandList[i];
			if(i != haveLandList.Count - 1 && haveLandList.Count != 0){
				haveLandString += "+";
			}
		}
		ObscuredPrefs.SetString("haveLandList",haveLandString);
		ObscuredPrefs.Save();
	}

	public static void saveAchievementFunction(){
		string achievementString = string.Empty;
		for(int i = 0; i < achievementList.Count; i++){
			achievementString += achievementList[i];
			if(i != achievementList.Count - 1 && achievementList.Count != 0){
				achievementString += ",";
			}
		}
		ObscuredPrefs.SetString("achievementList",achievementString);
		ObscuredPrefs.Save();
	}
	#endregion

	#region 実績達成機能
	/// <summary>
	/// key is either a category such as "get_fish", or "meet_character=", "clear_character=" or
	/// "fish_character=" followed by a character id. Returns "count,rank" and reports to
	/// CountManager only when a new rank is unlocked in this call.
	/// </summary>
	public static ObscuredString checkAchieveFunction(string key){
		ObscuredLong num = 0;
		/**** 分岐 ********/
		switch(key){
			case "fish_type":
				num = haveFishDictionary.Count;
				break;
			case "get_fish":
				num = totalFishLong;
				break;
			case "get_heart":
				foreach( KeyValuePair<string,ObscuredInt> pair in characterHeartDictionary ){
					num += pair.Value;
				}
				break;
			case "get_level":
				num = playerLevelInt;
				break;
			case "open_bottle":
				num = ObscuredPrefs.GetInt("openBottleInt");
				break;
			case "make_bottle":
				num = ObscuredPrefs.GetInt("makeBottleInt");
				break;
			case "make_story":
				num = ObscuredPrefs.GetInt("makeStoryInt");
				break;
			case "open_box":
				num = ObscuredPrefs.GetInt("openBoxInt");
				break;
			case "get_goods":
				foreach( KeyValuePair<string,int> pair in haveShopGoodsDictionary ){
					// Each owned goods key is parsed from its localized JSON to read capacity; a
					// key without a parameter entry would leave goodsClass null.
					GoodsClass goodsClass = JsonUtility.FromJson<GoodsClass>(
						ScriptLocalization.Get("shop_goods/param/" + pair.Key)
					);
					if(goodsClass.capacity > 0){
						num ++;
					}
				}
				break;
			case "get_object":
				foreach( KeyValuePair<string,int> pair in haveShopGoodsDictionary ){
					GoodsClass goodsClass = JsonUtility.FromJson<GoodsClass>(
						ScriptLocalization.Get("shop_goods/param/" + pair.Key)
					);
					if(goodsClass.capacity == 0){
						num ++;
					}
				}
				break;
			case "get_plaza":
				num = haveLandList.Count;
				break;
			case "come_character":
				num = ObscuredPrefs.GetInt("comeCharacterInt");
				break;
			case "use_sns":
				num = ObscuredPrefs.GetInt("useSnsInt");
				break;
			case "use_still":
				num = ObscuredPrefs.GetInt("useStillInt");
				break;
			case "use_video":
				num = ObscuredPrefs.GetInt("useVideoInt");
				break;
			case "use_ar":
				num = ObscuredPrefs.GetInt("useArInt");
				break;
			case "share_photo":
				num = ObscuredPrefs.GetInt("sharePhotoInt");
				break;
			case "total_login":
				num = ObscuredPrefs.GetInt("totalLoginInt");;
				break;
		}

		int rankInt = 0;
		bool achieveBool = false;
		string name = string.Empty;
		string text = string.Empty;

		// Unlocks once when the character's hearts reach the meet_character threshold of 1. The
		// prefs flag is stored under the full key itself.
		if(key.IndexOf("meet_character") > -1){
            string[] splitString = key.Split("="[0]);
            if(splitString[1] != string.Empty
			&& characterHeartDictionary.ContainsKey(splitString[1])
            && ObscuredPrefs.GetInt(key) != 1 
            && characterHeartDictionary[splitString[1]] >= ACHIEVE_CONDITION_DICT["meet_character"]){
                ObscuredPrefs.SetInt(key,1);
                ObscuredPrefs.Save();
				achieveBool = true;
				rankInt = 0;
				string cat_name = ScriptLocalization.Get("cat_" + splitString[1] + "/name");
				name = text = string.Format(ScriptLocalization.Get("ui/achievement/list/meet_character"),cat_name);
			}
        }else if(key.IndexOf("clear_character") > -1){
            string[] splitString = key.Split("="[0]);
            if(splitString[1] != string.Empty
			&& characterHeartDictionary.ContainsKey(splitString[1])
            && ObscuredPrefs.GetInt(key) != 1 
            && characterHeartDictionary[splitString[1]] >= ACHIEVE_CONDITION_DICT["clear_character"]){
                ObscuredPrefs.SetInt(key,1);
                ObscuredPrefs.Save();
				achieveBool = true;
				rankInt = 4;
				string cat_name = ScriptLocalization.Get("cat_" + splitString[1] + "/name");
				name = text = string.Format(ScriptLocalization.Get("ui/achievement/list/clear_character"),cat_name);
			}
        }else if(key.IndexOf("fish_character") > -1){
            string[] splitString = key.Split("="[0]);
			// Unlocks at most one rank per call, the lowest one not yet recorded that the count
			// reaches. Example: a count of 150 with nothing recorded unlocks rank 0 now and rank 1
			// on the next call.
			for(int i = 0; i < 5; i++){
				if(getFishCharacterDictionary.ContainsKey(splitString[1])){
					if(ObscuredPrefs.GetInt(key + "=" + i) != 1 
					&& getFishCharacterDictionary[splitString[1]] >= ACHIEVE_CONDITION_DICT["fish_character=" + i]){
						ObscuredPrefs.SetInt(key + "=" + i,1);
						ObscuredPrefs.Save();
						achieveBool = true;
						rankInt = i;
						string cat_name = ScriptLocalization.Get("cat_" + splitString[1] + "/name");
						name = string.Format(ScriptLocalization.Get("ui/achievement/name/fish_character=" + i),cat_name);
						text = string.Format(ScriptLocalization.Get("ui/achievement/list/fish_character"),cat_name,ACHIEVE_CONDITION_DICT["fish_character=" + i]);
						break;
					}else{
						// Keeps the character's count for the returned string when this rank is
						// already recorded or not yet reached.
						num = getFishCharacterDictionary[splitString[1]];
					}
				}
			}
        }else if(key != string.Empty){
			// Example: get_fish with a total of 1200 and rank 0 already recorded skips i=0 and
			// unlocks rank 1 because 1200 >= 1000.
			for(int i = 0; i < 5; i++){
				string searchKey = key + "=" + i;
				if(ObscuredPrefs.GetInt(searchKey) != 1
				&& num >= ACHIEVE_CONDITION_DICT[searchKey]){
					ObscuredPrefs.SetInt(searchKey,1);
					ObscuredPrefs.Save();
					achieveBool = true;
					rankInt = i;
					name = ScriptLocalization.Get("ui/achievement/name/" + searchKey);
					text = string.Format(ScriptLocalization.Get("ui/achievement/list/" + key),ACHIEVE_CONDITION_DICT[searchKey]);
					break;
				}
			}
		}

		// Collapses the five ranks into three tiers: 0–1 become 0, 2–3 become 1, and 4 becomes 2.
		// The get_fish rank 1 example therefore returns "1200,0".
		if(rankInt <= 1){
			rankInt = 0;
		}else if(rankInt <= 3){
			rankInt = 1;
		}else if(rankInt <= 4){
			rankInt = 2;
		}

		if(achieveBool){
			CountManager.Instance.getAchievementFunction(
				rankInt,
				name,
				text
			);
		}

		return (num + "," + rankInt);
	}
	#endregion


	#region    その他の関数
	public static void setTimeFunction(string prefsName){
		// Stored in the invariant culture and read back in it, so a change of device locale
		// reads the same time.
		ObscuredPrefs.SetString(prefsName,DateTime.Now.ToString(CultureInfo.InvariantCulture));
		ObscuredPrefs.Save();
	}

	/// <summary>
	/// Returns "ok" unless the stored time is later than now, in which case it returns that stored
	/// time formatted as yyyy/MM/dd HH:mm:ss.
	/// </summary>
	public static string getTimeErrorFunction(string prefsName){
		string str = "ok";

		if(ObscuredPrefs.GetString(prefsName) != string.Empty){
			if(DateTime.Now < DateTime.Parse(ObscuredPrefs.GetString(prefsName), CultureInfo.InvariantCulture)){
				str = DateTime.Parse(
					ObscuredPrefs.GetString(prefsName), CultureInfo.InvariantCulture
				).ToString("yyyy/MM/dd HH:mm:ss");
			}
		}

		return str;
	}
	
	/// <summary>
	/// Whole seconds from the stored time to now, with the fraction truncated. Example: stored
	/// 10:00:00 and now 10:02:30.7 gives 150. Returns 0 if nothing is stored or the stored time is
	/// in the future.
	/// </summary>
	public static ulong getTimeFunction(string prefsName){
		ulong time = 0;

		if(ObscuredPrefs.GetString(prefsName) != string.Empty){
			if(DateTime.Now > DateTime.Parse(ObscuredPrefs.GetString(prefsName), CultureInfo.InvariantCulture)){
				time = (ulong)(DateTime.Now - DateTime.Parse(ObscuredPrefs.GetString(prefsName), CultureInfo.InvariantCulture)).TotalSeconds;
			}
		}

		return time;
	}

	/// <summary>
	/// Compares the stored timestamp with today's midnight: a stored time of 23:00 yesterday gives
	/// true, and 08:00 today gives false. Nothing stored also gives true.
	/// </summary>
	public static bool getNewDateFunction(string str){
		bool getNewDateBool = false;
		if(ObscuredPrefs.GetString(str) != string.Empty){
			DateTime dt = DateTime.Today;
			DateTime prefsDate = DateTime.Parse(
				ObscuredPrefs.GetString(str), CultureInfo.InvariantCulture
			);

			if(prefsDate < dt){
				getNewDateBool = true;
			}
			return getNewDateBool;
		}else{
			return true;
		}
	}

	//通知を登録する
	public static void setNotificationsFunction(int sec,string str){
		// Schedules a notification sec seconds from now that shows str, with the app icon, a star
		// icon and a blue color.
		NotificationManager.SendWithAppIcon(
			TimeSpan.FromSeconds( sec ),
			str,
			string.Empty,
			new Color(0, 0.6f, 1), 
			NotificationIcon.Star
		);
	}

	//通知を全て解除する
	public static void deleteNotificationsFunction(){
		NotificationManager.CancelAll();
	}

	public static string getAppStoreString(){
		return "https://play.google.com/store/apps/details?id=jp.bridaro.StoryOfCats";		//googleplay
	}

	/// <summary>
	/// Below 10000 the number is returned as plain digits. Otherwise only the leading group is kept
	/// with its unit: 123456789 divides down twice (times = 10^8, count = 2) and gives "1億", and
	/// the lower digits are dropped.
	/// </summary>
	public static string toKansuji(ulong number){
        if (number == 0) return "0";
        if (number < 10000) return number.ToString();

        String[] names = {"", "万", "億", "兆",  "京", "垓", "秭", "穰", "溝", "澗", "正"};
        ulong n = number;
        ulong times = 1;
        ulong count = 0;
        while ((n / 10000) >= 1) {
            n = n / 10000;
            count++;
            times *= 10000;
        }
        return ((number / times) + names[count]);
    }

	//クラウドの送信関数
	public static CloudClass getCloudClassFunction(){
		// Requires initDictionaryFunction to have run so the "fish" entry exists. Only money and
		// level are set; the other fields keep their defaults.
		CloudClass cloudClass = new CloudClass();
		cloudClass.money = (int)(long)haveFishDictionary["fish"];
		cloudClass.level = playerLevelInt;

		return cloudClass;
	}

	//サーバーから返ってきた1階層のJSON {"key":"value",...} を辞書にする(nullはnullのまま)
	public static Dictionary<string,ObscuredString> readJsonDataToDictionaryStringFunction(string json){
		// Example: {"a":"x","b":5,"c":null} gives a="x", b="5" and c=null; unquoted values are
		// kept as text. A repeated key keeps its last value.
		Dictionary<string,ObscuredString> dict = new Dictionary<string,ObscuredString>();
		// With no '{', IndexOf returns -1, i becomes 0, and the loop does not run, so the result
		// is an empty dictionary.
		int i = json.IndexOf('{') + 1;
		while (i > 0 && i < json.Length) {
			int keyStart = json.IndexOf('"', i);
			if (keyStart < 0) break;
			string key = readJsonStringFunction(json, ref keyStart);
			i = json.IndexOf(':', keyStart) + 1;
			while (char.IsWhiteSpace(json[i])) i++;
			string value;
			// A quoted value is unescaped by the helper; anything else runs up to the next comma
			// or closing brace.
			if (json[i] == '"') {
				value = readJsonStringFunction(json, ref i);
			} else {
				int end = json.IndexOfAny(new char[]{',', '}'}, i);
				value = json.Substring(i, end - i).Trim();
				if (value == "null") value = null;
				i = end;
			}
			dict[key] = value;
			// Moves past the next comma; if none is left, IndexOf gives -1, i becomes 0, and the
			// loop ends.
			i = json.IndexOf(',', i) + 1;
		}
		return dict;
	}

	//posの「"」から文字列を読み、posを閉じる「"」の次に進める
	static string readJsonStringFunction(string json, ref int pos){
		// pos must point at an opening quote. Reading stops at the first quote that is not
		// escaped.
		System.Text.StringBuilder sb = new System.Text.StringBuilder();
		for (pos++; json[pos] != '"'; pos++) {
			if (json[pos] == '\\') {
				pos++;
				if (json[pos] == 'u') {
					sb.Append((char)Convert.ToInt32(json.Substring(pos + 1, 4), 16));
					pos += 4;
				} else {
					sb.Append(json[pos] == 'n' ? '\n' : json[pos] == 't' ? '\t' : json[pos]);
				}
			} else {
				sb.Append(json[pos]);
			}
		}
		// Moves pos past the closing quote so the caller continues after the string.
		pos++;
		return sb.ToString();
	}
	#endregion
}
