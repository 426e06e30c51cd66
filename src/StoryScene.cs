/*
 * Runs one story scene. Start loads a story's JSON, checks its version, starts a once-a-second sun
 * refresh and draws the first page, either behind a title card or straight away. Each page's
 * settings rebuild the whole stage in talkFunction: characters, goods, props, text bubbles,
 * camera, place, season, weather and sun. After each drawn page, nowPageInt points at the next
 * one. nextPageButtonCallback reads nowModeString ("talk_a", "mission", "talk_b", "present",
 * "end") and that index to choose what comes next. The ending paths save progress, show a clear
 * window or an interstitial, and load IndexScene. Update re-places the speech bubbles every frame.
 */
using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Analytics;
using CodeStage.AntiCheat.ObscuredTypes;
using SVGImporter;

/*
* ストーリー
*/

public class StoryScene : MonoBehaviour
{
    //ローディング
    public GameObject contentsLoadPanelGameObject;

    //地面
    public GameObject groundHikousenGameObject;
    /// <summary>
    /// These ground objects, and the airship object above them, get a random starting yaw in
    /// initGroundFunction. All of them except the ship also spin in an endless loop. The ship's
    /// boat_0 child supplies the position and angle of the "boat_0" place.
    /// </summary>
    public GameObject groundShipGameObject;
    public GameObject groundKamomeGameObject;
    public GameObject groundCloudGameObject;

    //シャッターマン
    public GameObject shutterStopButtonGameObject;
    /// <summary>
    /// The start and stop shutter buttons switch each other's visibility. endStoryFunction treats a
    /// hidden start button as meaning a recording is running. Both are hidden in "story" mode.
    /// </summary>
    public GameObject shutterStartButtonGameObject;

    //クリアウィンドウ
    public GameObject clearWindowPanel;

    //スカイボックス
    public Color skybox_default_color;
    /// <summary>
    /// Awake overwrites skybox_default with the scene's current skybox, so the Inspector value is
    /// replaced at runtime. changeSunFunction writes _SkyTint, _SunSize and _AtmosphereThickness
    /// straight into this material when the day is clear.
    /// </summary>
    public Material skybox_default;
    public Material skybox_cloudy;
    public Material skybox_sunset;
    public Material skybox_star;
    // The overcast sky's copy of skybox_default, destroyed when the next copy replaces it.
    Material skybox_overcast;

    //海
    public Material nowSeaMaterial;
    /// <summary>
    /// changeSunFunction picks one of these three sea materials. nowSeaMaterial holds the last
    /// material applied, so the water is only rebuilt when the choice changes.
    /// </summary>
    public Material sea_normal;
    public Material sea_night;
    public Material sea_evening;
    public GameObject seaNormalGameObject;

    //リスト
    private Dictionary<string, string> randomPropsADictionary = new Dictionary<string, string>();
    /// <summary>
    /// Together with the A and C dictionaries beside it, this maps a move name to the prop picked
    /// the first time that character played the move. A randomly chosen prop therefore stays the
    /// same whenever the move repeats later in the scene.
    /// </summary>
    private Dictionary<string, string> randomPropsBDictionary = new Dictionary<string, string>();
    private Dictionary<string, string> randomPropsCDictionary = new Dictionary<string, string>();

    //前回グッズを保持
    private string oldGoodsAString = string.Empty;
    /// <summary>
    /// These hold the goods string and the motion name each character used the last time it sat on
    /// goods. characterPositionOnGoodsFunction compares against them, so a character on unchanged
    /// goods replays its earlier motion instead of rolling a new random one.
    /// </summary>
    private string oldGoodsBString = string.Empty;
    private string oldGoodsCString = string.Empty;
    private string oldGoodsMoveAString = string.Empty;
    private string oldGoodsMoveBString = string.Empty;
    private string oldGoodsMoveCString = string.Empty;

    //ページ
    private int nowPageInt = 0;
    /// <summary>
    /// storyClass stays null when loading or parsing fails. Start then shows the error window and
    /// stops before anything reads it.
    /// </summary>
    private Singleton.StoryClass storyClass;
    /// <summary>
    /// pageClass is the page currently being drawn, taken from talk_a or talk_b at index
    /// nowPageInt. Most helpers read it instead of taking it as a parameter, so it must be set
    /// before they run.
    /// </summary>
    private Singleton.PageClass pageClass;
    /// <summary>
    /// Moves through "talk_a", "mission", "talk_b", "present" and "end". nextPageButtonCallback
    /// only reacts to the two talk values; in the other modes a press only plays the click sound.
    /// </summary>
    private string nowModeString = "talk_a";

    //ミッション
    private string[] missionStringArray = new string[] { "" };
    /// <summary>
    /// Each mission entry is "name,count" for fish or "name,cat=N" for a required heart level. Each
    /// present entry is "name,count". Both arrays come from strings split on '+'.
    /// </summary>
    private string[] presentStringArray = new string[] { "" };
    /// <summary>
    /// Starts true, so a story without a mission counts as complete in endStoryFunction. Refusing
    /// the mission, pressing back, or lacking items sets it to false.
    /// </summary>
    private bool missionClearBool = true;

    //テキスト
    private int defaultFontSizeInt = 13;
    /// <summary>
    /// changeTextStyleFunction falls back to these when a text setting has size 0 or an empty
    /// color. Its hard-coded gray of 119/255 per channel matches "#777777", since 0x77 is 119.
    /// </summary>
    private string defaultFontColorString = "#777777";
   
    //カメラ
    public GameObject uiCameraGameObject;
    /// <summary>
    /// changeFukidashiPositionFunction uses these three together. The main camera projects a
    /// character to screen space, and the UI camera and canvas rect turn that point into a
    /// canvas-local x for the bubble.
    /// </summary>
    public GameObject mainCameraGameObject;
    public GameObject canvas;

    //地形
    public Material groundMaterial;
    /// <summary>
    /// Season changes write new colors straight onto these shared materials, so every renderer
    /// using them changes at once.
    /// </summary>
    public Material mountainMaterial;

    //キャラクター
    public GameObject characterAGameObject;
    /// <summary>
    /// At runtime these fields hold instances spawned by addCharacterSingleModelFunction, each
    /// named after its character key. A null field means that slot has no character on stage.
    /// </summary>
    public GameObject characterBGameObject;
    public GameObject characterCGameObject;

    //キャラクター - 吹き出し
    public GameObject characterFukidashiAGameObject;
    /// <summary>
    /// changeFukidashiPositionFunction matches these bubbles to characters by their object names
    /// "character_a", "character_b" and "character_c".
    /// </summary>
    public GameObject characterFukidashiBGameObject;
    public GameObject characterFukidashiCGameObject;

    //キャラクター - 静止画
    public GameObject stillColorImageGameObject;
    /// <summary>
    /// Only one of these shows at a time. A "color_..." still shows the color image and a
    /// "still_..." still shows the SVG image; "empty" hides both.
    /// </summary>
    public GameObject stillImageGameObject;

    //テキストPanel
    public GameObject characterTextPanelGameObject;
    /// <summary>
    /// The player panel slides up or down instead of being hidden when a page has no player text.
    /// The full-text panel is switched on and off directly.
    /// </summary>
    public GameObject playerTextPanelGameObject;
    public GameObject fullTextPanelGameObject;

    //エフェクトImage
    public Image colorOutInImage;

    //ボタン
    public GameObject prevButtonGameObject;
    /// <summary>
    /// The next-page button is hidden while the mission panel is open and at the ending. The
    /// previous button doubles as a quit button that ends the story uncleared.
    /// </summary>
    public GameObject nextPageButtonGameObject;

    //ミッションButton
    public GameObject missionButtonPanelGameObject;
    /// <summary>
    /// The mission panel shows up to three requested items. The button panel holds the give and
    /// not-give buttons that initMissionFunction slides in.
    /// </summary>
    public GameObject missionPanelGameObject;

    //InfoWindow
    public GameObject infoWindowPanelGameObject;

    //タイトルWindow
    public GameObject titlePanelGameObject;

    //Cover
    public GameObject coverGameObject;

    //Sun
    public GameObject directionalLightGameObject;
    
    //キャラクターParentPanel
    public GameObject characterPanelGameObject;

    //地面ParentPanel
    public GameObject groundPanelGameObject;

    //カメラParentPanel
    public GameObject cameraPanelGameObject;

    //ErrorWindow
    public GameObject errorWindowGameObject;

    /// <summary>
    /// Awake runs before Start, so the skybox and its tint are captured before any page's sun or
    /// weather changes them. The clear-day branch of changeSunFunction restores that captured tint.
    /// </summary>
    void Awake()
    {
        Analytics.CustomEvent("Scene", new Dictionary<string, object>
        {
            { "scene", "StoryScene" }
        });

        //スカイボックスを取得、保存
        skybox_default = RenderSettings.skybox;
        // The tint is copied out as a Color value, so later writes to the material's _SkyTint
        // leave this saved color as it was.
        skybox_default_color = skybox_default.GetColor("_SkyTint");
    }

    /// <summary>
    /// Called by the error window's button when the story failed to load or needs a newer version.
    /// It shows the loading panel and goes back to IndexScene.
    /// </summary>
    public void errorWindowOkButtonCallback() {

        contentsLoadPanelGameObject.SetActive (true);
        SingletonMonoBehaviour<FadeManager>.Instance.LoadAsyncLevel ("IndexScene");
        contentsLoadPanelGameObject.GetComponent<AwaBackground> ().fadeInFunction ();
    }

    /// <summary>
    /// The order matters here: the story must load and pass its version check before any page is
    /// drawn. The first page's scene is drawn before initGroundFunction sets up the ground, and the
    /// loading panel fades out last.
    /// </summary>
    void Start()
    {
        //バナー非表示
        SingletonMonoBehaviour<AdmobManager>.Instance.BannerHide();

        Debug.Log("ストーリー" + Singleton.storyModeString);
        //データ読み込み(読めなければ、新しいバージョンの物語と同じくエラーウィンドウ)
        string storyString = loadFileFunction(Singleton.storyFileNameString);
        // The "ERROR" string is the failure marker that loadFileFunction returns when a local file
        // can't be read. Parsing is skipped in that case and storyClass becomes null.
        storyClass = storyString == "ERROR" ? null : JsonUtility.FromJson<Singleton.StoryClass>(storyString);

        //バージョンチェック
        if (storyClass == null || storyClass.version > Singleton.version) {

            // Returning here skips the sun coroutine, the ground setup and the loading fade-out,
            // so the error window's button is the only way forward.
            errorWindowGameObject.SetActive (true);
            Singleton.openWindowAnimationFunction (this.errorWindowGameObject.transform.Find ("window").gameObject);
            return;
        }

        //時間変更
        StartCoroutine(countUpCoroutine());

        //名前
        Text playerNameText = this.playerTextPanelGameObject.transform.Find("nameImage").Find("Text").GetComponent<Text>();
        playerNameText.text = Singleton.playerNameString;
        // The name tag is sized to its text plus 16 units of padding. For example, a name that
        // lays out 100 units wide gives a 116 by 24 tag.
        this.playerTextPanelGameObject.transform.Find("nameImage").GetComponent<RectTransform>().sizeDelta = new Vector2(playerNameText.preferredWidth + 16, 24);

        // The main story disables going back and recording by hiding the previous button and both
        // shutter buttons.
        if (Singleton.storyModeString == "story") {

            prevButtonGameObject.SetActive(false);
            shutterStartButtonGameObject.SetActive (false);
            shutterStopButtonGameObject.SetActive (false);
        }

        //タイトル表示
        if (Singleton.storyModeString != "story") {

            // Both tweens wait 3 seconds and then fade over 0.5 seconds. The first fades the panel
            // background to transparent and calls startStoryFunction when done. The second fades
            // the title and author texts, which get the "by " prefix.
            titlePanelGameObject.SetActive(true);
            titlePanelGameObject.transform.Find("titleText").GetComponent<Text>().text = storyClass.title;
            titlePanelGameObject.transform.Find("nameText").GetComponent<Text>().text = "by " + storyClass.name;
            iTween.ValueTo(titlePanelGameObject, iTween.Hash("from", new Color(0.0f, 0.0f, 0.0f, 0.3764706f), "to", new Color(0.0f, 0.0f, 0.0f, 0.0f), "easeType", "easeInQuad", "delay", 3.0f, "time", 0.5f, "onupdate", "UpdateTitleColorHandler", "onupdatetarget", this.gameObject, "oncompletetarget", this.gameObject, "oncomplete", "startStoryFunction"));
            iTween.ValueTo(titlePanelGameObject, iTween.Hash("from", new Color(1.0f, 1.0f, 1.0f, 1.0f), "to", new Color(1.0f, 1.0f, 1.0f, 0.0f), "easeType", "easeInQuad", "delay", 3.0f, "time", 0.5f, "onupdate", "UpdateTitleTextColorHandler", "onupdatetarget", this.gameObject));


            // With first set to true, the page's stage is drawn behind the title card without
            // bubbles, effects or audio, and nowPageInt stays at 0 so the same page is drawn again
            // with text later.
            talkFunction(true);

        } else {
            
            // In main-story mode there is no title card, so the story starts at once.
            startStoryFunction();
        }

        // This runs after the first page is drawn. It only rotates the ambient ground objects and
        // copies the ship's boat position into the "boat_0" place, so a page drawn earlier that
        // uses that place was positioned before the copy.
        initGroundFunction();

        //ローディング削除
        contentsLoadPanelGameObject.SetActive (true);
        contentsLoadPanelGameObject.GetComponent<AwaBackground>().fadeOutFunction();
    }

    /// <summary>
    /// Characters and the camera can move every frame through tweens, rotations and goods, so each
    /// bubble's x and stacking are recomputed per frame instead of once per page.
    /// </summary>
    void Update() {
        
        //吹出し位置を変更
        changeFukidashiPositionFunction(characterFukidashiAGameObject);
        changeFukidashiPositionFunction(characterFukidashiBGameObject);
        changeFukidashiPositionFunction(characterFukidashiCGameObject);
    }

    //基本のダジャレ開始
    void startStoryFunction()
    {
        //ダジャレのみ
        if (Singleton.storyModeString == "story" && I2.Loc.LocalizationManager.CurrentLanguageCode != "ja") {
            
            SingletonMonoBehaviour<AudioManager>.Instance.PlayBGM("main");
            // Outside Japanese, the main story skips straight to the last page of talk_a and opens
            // the mission at once when the story has one.
            nowPageInt = storyClass.talk_a.Count - 1;
            // talkFunction(true) shows the stage of the last talk_a page without its text, and it
            // does not advance nowPageInt. For example, with five talk_a pages this draws page 4
            // and leaves the index at 4.
            talkFunction(true);
            if (storyClass.mission != null && storyClass.mission != string.Empty) initMissionFunction();

            //TAPでのスキップ機能を削除
            coverGameObject.SetActive(false);

        }else{

            // The coroutine with a zero wait hides the title and draws the page at nowPageInt with
            // its full text. It reaches here from the title tween's oncomplete or directly from
            // Start.
            StartCoroutine(DelayMethod(0f));
        }
    }

    //遅延実行メソッド
    private IEnumerator DelayMethod(float waitTime)
    {
        // Even a zero-second WaitForSeconds suspends the coroutine, so the title is hidden and the
        // page drawn on a later frame, outside the tween callback.
        yield return new WaitForSeconds(waitTime);
        titlePanelGameObject.SetActive(false);
        talkFunction(false);
    }

    //ストーリーをファイルから読み込み
    string loadFileFunction(string fileName = "") {

        // Main stories come from bundled Resources and return the asset text directly. User and
        // master stories are read from disk, and only that path turns a read failure into "ERROR".
        // Every mode sends one analytics event named after the mode, carrying the file name.
        string filePath = string.Empty;

        // Only this branch returns early. The "user" and "master" branches fall through to the
        // shared file read below after logging their event.
        if (Singleton.storyModeString == "story") {

            var eventDetail = new Dictionary<string, object>
            {
                { "name", fileName }
            };

            Analytics.CustomEvent("MainStory", eventDetail);

            // The Resources path has no extension. For example, the file name "x" loads the text
            // asset at JSON/story/x.
            filePath = "JSON/story/" + fileName;

            TextAsset textAsset = Resources.Load(filePath) as TextAsset;

            Debug.Log(textAsset.text);

            return textAsset.text;

        }else if (Singleton.storyModeString == "user"){

            var eventDetail = new Dictionary<string, object>
            {
                { "name", fileName }
            };

            Analytics.CustomEvent("UserStory", eventDetail);

        }else{

            var eventDetail = new Dictionary<string, object>
            {
                { "name", fileName }
            };

            Analytics.CustomEvent("MasterStory", eventDetail);
        }

        // For example, mode "user" and file "abc" give persistentDataPath +
        // "/story/user/abc.json". The mode string doubles as the folder name.
        filePath = Application.persistentDataPath + "/story/" + Singleton.storyModeString + "/" + fileName + ".json";

        FileInfo fileInfo = new System.IO.FileInfo(filePath);
        string textString = string.Empty;

        try {

            // The using block disposes the reader and its file stream even when ReadToEnd throws.
            using(StreamReader sr = new System.IO.StreamReader(fileInfo.OpenRead(), System.Text.Encoding.UTF8)) {

                textString = sr.ReadToEnd();
            }

        }catch (Exception error) {

            print(error.Message);
            // Any exception while opening or reading becomes the sentinel that Start checks. The
            // message is only printed to the log.
            textString = "ERROR";
        }

        return textString;
    }

    //ページをめくるボタンのコールバック
    public void nextPageButtonCallback()
    {
        // The current page index is compared with the page count because talkFunction has already
        // moved nowPageInt past the page on screen. For example, with three talk_a pages the index
        // reaches 3 after page 2 is shown, and the next press leaves talk_a. A mission or present
        // is consumable in "story" mode, or in "master" mode while the story file is absent from
        // readSnsList.
        if (nowModeString == "talk_a")
        {

            //もし回答の後ならば
            if (nowPageInt >= storyClass.talk_a.Count)
            {

                //もしミッションがなければ
                if (storyClass.mission == null || storyClass.mission == string.Empty)
                {

                    //もしプレゼントがなければ
                    if (storyClass.present == null || storyClass.present == string.Empty || Singleton.storyModeString == "user")
                    {

                        // No mission and no present, or a user story, where presents are never
                        // given, goes straight to the ending.
                        endStoryFunction();

                        //もしプレゼントがあれば
                    } else {

                        //もし使い捨てならば
                        if (Singleton.storyModeString == "story" || (Singleton.storyModeString == "master" && !Singleton.readSnsList.Contains(Singleton.storyFileNameString)))
                        {

                            // A consumable present opens the present window and saves. Its OK
                            // button then ends the story.
                            initPresentFunction();

                            //もし使い捨てではなければ
                        } else {

                            endStoryFunction();
                        }
                    }

                    //もしミッションがあれば
                } else {


                    //もし使い捨てならば
                    if (Singleton.storyModeString == "story" || (Singleton.storyModeString == "master" && !Singleton.readSnsList.Contains(Singleton.storyFileNameString))) {

                        // Only a consumable mission asks for items. A master story that was
                        // already read skips the mission and goes straight to talk_b below.
                        initMissionFunction();
                    
                        //もし使い捨てでなければ
                    } else {

                        // The mode switches to talk_b at index 0 and routing runs again through a
                        // nested call. That call draws the first talk_b page, or goes on to the
                        // present or the ending if talk_b is empty. The nested call also plays
                        // click_2 before "good".
                        nowModeString = "talk_b";
                        nowPageInt = 0;
                        nextPageButtonCallback ();

                        SingletonMonoBehaviour<AudioManager>.Instance.PlaySE("good");

                        //ダジャレの場合のみプレゼントへ続く
                        if (Singleton.storyModeString == "story" && I2.Loc.LocalizationManager.CurrentLanguageCode != "ja") {

                            //もしプレゼントがなければ
                            if (storyClass.present == null || storyClass.present == string.Empty) {

                                endStoryFunction();

                                //もしプレゼントがあれば
                            } else {

                                initPresentFunction();
                            }
                        }
                    }
                }

            } else {

                // The index is still inside talk_a, so the next page is drawn, possibly after a
                // full-screen fade.
                talkCheckFunction();
            }

        }
        else if (nowModeString == "talk_b")
        {

            //もし回答の後ならば
            if (nowPageInt >= storyClass.talk_b.Count)
            {

                //もしプレゼントがなければ
                if (storyClass.present == null || storyClass.present == string.Empty || Singleton.storyModeString == "user")
                {

                    // As in talk_a, user stories never receive a present after talk_b.
                    endStoryFunction();

                    //もしプレゼントがあれば
                }
                else
                {

                    //もし使い捨てならば
                    if (Singleton.storyModeString == "story" || (Singleton.storyModeString == "master" && !Singleton.readSnsList.Contains(Singleton.storyFileNameString)))
                    {

                        // Whether the present counts is decided the same way as in talk_a: always
                        // in "story" mode, and in "master" mode only until the story is marked
                        // read.
                        initPresentFunction();

                        //もし使い捨てではなければ
                    }
                    else
                    {

                        endStoryFunction();
                    }
                }

            } else {

                talkCheckFunction();
            }
        }

        // Every press ends with click_2, after all routing, including presses made while the mode
        // is "mission", "present" or "end".
        SingletonMonoBehaviour<AudioManager>.Instance.PlaySE ("click_2");
    }


    //会話シーンに入るか
    void talkCheckFunction(){

        //現在のページを保持
        if (nowModeString == "talk_a") {

            // pageClass is loaded only to read this page's effect. The index is not advanced here;
            // talkFunction reloads the same page and advances it.
            pageClass = storyClass.talk_a[nowPageInt];

        }else{

            pageClass = storyClass.talk_b[nowPageInt];
        }

        if (pageClass.common_setting != null)
        {
            // For the two fade effects, the page is not drawn now. runEffectFunction fades to a
            // solid color, and effectEnd1Function draws the page once the screen is fully covered,
            // so the scene change is hidden.
            if (pageClass.common_setting.effect == "black_out_in" || pageClass.common_setting.effect == "white_out_in") {

                runEffectFunction (pageClass.common_setting.effect);

            } else {

                talkFunction (false);
            }

        }else{

            talkFunction (false);
        }
    }

    /// <summary>
    /// Runs 0.3 seconds after a page with text is drawn. It lifts the input-blocking cover so a
    /// quick double tap can't skip pages.
    /// </summary>
    void unlockCoverFunction() {

        coverGameObject.SetActive (false);
    }

    //会話シーン
    void talkFunction(bool first = false)
    {
        // The cover blocks taps while the page builds. Only pages drawn with text schedule the
        // unlock, so a first-only draw leaves the cover up until a later call.
        coverGameObject.SetActive (true);

        if (!first) {
            Invoke ("unlockCoverFunction", 0.3f);
        }


        //現在のページを保持
        if (nowModeString == "talk_a") {

            // The same lookup as in talkCheckFunction, repeated because talkFunction is also
            // called directly from Start, startStoryFunction, DelayMethod and effectEnd1Function.
            pageClass = storyClass.talk_a[nowPageInt];

        }else{

            pageClass = storyClass.talk_b[nowPageInt];
        }

        //共通の項目

        //キャラクター追加
        initCharacterModelFunction();

        // Text, bubbles, effects, audio and the page advance are all skipped for the first-only
        // draw, so that call changes only the stage.
        if (!first) {
            //キャラクターの吹き出しテキスト
            if (pageClass.character_a_text != string.Empty && pageClass.character_a_text != null)
            {

                // "[name]" in the text is replaced with the player's name before the bubble is
                // sized. The bubble's width comes from the final text's preferred width.
                characterFukidashiAGameObject.transform.Find("Text").GetComponent<Text>().text = translateTextTagFunction(pageClass.character_a_text);

                //吹き出しの設定
                initFukidashiGraphicFunction(characterFukidashiAGameObject, pageClass.character_a_setting, pageClass.character_a_text_setting);

            }
            else
            {

                // An empty or null line hides this character's bubble. The character itself is not
                // affected.
                characterFukidashiAGameObject.SetActive(false);
            }

            if (pageClass.character_b_text != string.Empty && pageClass.character_b_text != null)
            {

                characterFukidashiBGameObject.transform.Find("Text").GetComponent<Text>().text = translateTextTagFunction(pageClass.character_b_text);

                //吹き出しの設定
                initFukidashiGraphicFunction(characterFukidashiBGameObject, pageClass.character_b_setting, pageClass.character_b_text_setting);

            }
            else
            {

                characterFukidashiBGameObject.SetActive(false);
            }

            if (pageClass.character_c_text != string.Empty && pageClass.character_c_text != null)
            {

                characterFukidashiCGameObject.transform.Find("Text").GetComponent<Text>().text = translateTextTagFunction(pageClass.character_c_text);

                //吹き出しの設定
                initFukidashiGraphicFunction(characterFukidashiCGameObject, pageClass.character_c_setting, pageClass.character_c_text_setting);
            }
            else
            {

                characterFukidashiCGameObject.SetActive(false);
            }
        
            //プレイヤーのテキスト
            if (pageClass.player_text != string.Empty && pageClass.player_text != null)
            {
                // Player text slides the panel up to y = -110 over 0.2 seconds. Without player
                // text, the else branch stops any move tween and slides it down to -216 instead of
                // hiding it.
                playerTextPanelGameObject.SetActive (true);

                playerTextPanelGameObject.transform.Find("Text").GetComponent<Text>().text = translateTextTagFunction(pageClass.player_text);

                //テキストスタイルを設定
                changeTextStyleFunction(this.playerTextPanelGameObject.transform.Find("Text").GetComponent<Text>(), pageClass.player_text_setting);

                //Panelを移動
                iTween.MoveTo(playerTextPanelGameObject, iTween.Hash(  "y", -110f ,"easeType", "easeOutQuad", "delay", 0f, "time", 0.2f,"isLocal", true));

            }else{


                //Panelを移動
                iTween.Stop(playerTextPanelGameObject, "move");
                // The running move tween is stopped first so it doesn't keep pulling the panel
                // toward -110 while this tween moves it down.
                iTween.MoveTo(playerTextPanelGameObject, iTween.Hash("y", -216f ,"easeType", "easeOutQuad", "delay", 0f, "time", 0.2f,"isLocal", true));

            }


            //フルのテキスト
            if (pageClass.full_text != string.Empty && pageClass.full_text != null) {

                // The full-text panel has no tween, so it is switched on or off directly, and its
                // style comes from full_text_setting.
                this.fullTextPanelGameObject.SetActive(true);

                fullTextPanelGameObject.transform.Find("Text").GetComponent<Text>().text = translateTextTagFunction(pageClass.full_text);
                
                //テキストスタイルを設定
                changeTextStyleFunction(this.fullTextPanelGameObject.transform.Find("Text").GetComponent<Text>(), pageClass.full_text_setting);

            }else{

                this.fullTextPanelGameObject.SetActive(false);
            }

        }

        //カメラ
        mainCameraGameObject.GetComponent<SetCamPos>().resetCameraFunction();

        //回転
        string rotateString = pageClass.common_setting.rotate;
        // A missing rotate means "default". This line reads common_setting without a null check,
        // although talkCheckFunction allows it to be null.
        if (rotateString == string.Empty || rotateString == null) {

            rotateString = "default";
        }

        int adjustRotateYInt = 0;
        if (rotateString == "default") {

            //回転を止める（Reset位置に）
            iTween.Stop(cameraPanelGameObject, "rotate");
            // The running rotation loop is stopped and the camera panel snaps back to yaw 0.
            cameraPanelGameObject.transform.localEulerAngles = new Vector3(0, (float)adjustRotateYInt, 0);

        }else if (rotateString == "right") {

            // iTween's RotateBy counts in whole turns, so "y", 1 over 60 seconds is one full
            // clockwise revolution per minute, repeated. "left" below does the same in reverse.
            iTween.RotateBy(cameraPanelGameObject, iTween.Hash("y", 1, "easeType", "linear", "delay", 0f, "time", 60f ,"isLocal", true, "loopType", "loop"));

        }else if (rotateString == "left") {

            iTween.RotateBy(cameraPanelGameObject, iTween.Hash("y", -1, "easeType", "linear", "delay", 0f, "time", 60f ,"isLocal", true, "loopType", "loop"));

        }else{

            //回転を止める（Reset位置に）
            iTween.Stop(cameraPanelGameObject, "rotate");
            // Any other rotate value must be an integer number of degrees. For example, "90" fixes
            // the yaw at 90; a non-numeric value makes int.Parse throw.
            adjustRotateYInt = int.Parse(rotateString);
            cameraPanelGameObject.transform.localEulerAngles = new Vector3(0, (float)adjustRotateYInt, 0);

        }

        //ズーム
        string zoomString = pageClass.common_setting.zoom;
        if (zoomString == string.Empty || zoomString == null) {

            zoomString = "default";
        }

        float adjustZoomFloat = 0f;
        // The camera's local z becomes -8.5 plus this offset. in_0, in_1 and in_2 give -5.5, -4.5
        // and -3.5; out_0, out_1 and out_2 give -14.5, -20.5 and -32.5. An unknown name leaves the
        // offset at 0, which gives -8.5.
        switch (zoomString)
        {
        case "in_0":
            adjustZoomFloat = 3;
            break;
        case "in_1":
            adjustZoomFloat = 4;
            break;
        case "in_2":
            adjustZoomFloat = 5;
            break;

        case "out_0":
            adjustZoomFloat = -6;
            break;
        case "out_1":
            adjustZoomFloat = -12;
            break;
        case "out_2":
            adjustZoomFloat = -24;
            break;
        }

        // "default" uses its own fixed z of -6.7 instead of the -8.5 base, after the camera is
        // reset a second time.
        if (zoomString == "default") {

            mainCameraGameObject.GetComponent<SetCamPos>().resetCameraFunction();

            mainCameraGameObject.transform.localPosition = new Vector3(0, 2.5f, -6.7f);

        } else {

            // For example, "out_1" gives -8.5 + -12 = -20.5 on the z axis, which places the camera
            // further back.
            mainCameraGameObject.transform.localPosition = new Vector3(0, 2.5f, -8.5f + adjustZoomFloat);
        }

        //静止画像
        string stillString = pageClass.common_setting.still;
        // A missing still means "empty", which hides both the color image and the SVG image.
        if (stillString == string.Empty || stillString == null) {

            stillString = "empty";

        }

        if (stillString == "empty") {

            stillImageGameObject.SetActive(false);
            stillColorImageGameObject.gameObject.SetActive(false);

        }else{

            // Splitting on '_' means the format is "color_<html color>", "still_<name>" or
            // "still_<name>_<W>x<H>". A name that itself contains '_' would shift the parts. For
            // example, "still_x_400x300" loads SVG/still/x at 400 by 300.
            string[] stillArray = stillString.Split('_');

            //色つき
            if(stillArray[0] == "color") {

                stillImageGameObject.SetActive(false);
                stillColorImageGameObject.gameObject.SetActive(true);

                Color adjustStillColorImageColor;

                //カラーエラー回避
                if (ColorUtility.TryParseHtmlString(stillArray[1], out adjustStillColorImageColor)) {

                    // The color part is parsed as an HTML color string, such as a hex code. If
                    // parsing fails the image turns white instead of keeping its old color.
                    stillColorImageGameObject.GetComponent<Image>().color = adjustStillColorImageColor;

                }else{
                    
                    stillColorImageGameObject.GetComponent<Image>().color = new Color(1f, 1f, 1f);
                } 

            //チェキ
            }else if (stillArray[0] == "still") {

                stillImageGameObject.gameObject.SetActive(true);

                stillColorImageGameObject.gameObject.SetActive(false);
                // The SVG is loaded from Resources as SVG/still/<name>. The size defaults to 568
                // by 320 unless a third part gives "WxH", and both numbers must parse as integers.
                stillImageGameObject.GetComponent<SVGImage>().vectorGraphics = (SVGAsset)Resources.Load("SVG/still/" + stillArray[1]);

                string[] adjustSizeStringArray = new string[] {"568", "320"};
                // Only exactly three parts count as having a size, so extra '_' parts are ignored
                // and the default size is kept.
                if (stillArray.Length == 3) {

                    adjustSizeStringArray = stillArray[2].Split('x');
                }

                stillImageGameObject.GetComponent<RectTransform>().sizeDelta = new Vector2(int.Parse(adjustSizeStringArray[0]), int.Parse(adjustSizeStringArray[1]));
            }
        }

        // The fade effects are left out here because talkCheckFunction already started them and
        // this call is the one they trigger. Any other effect, including "empty", runs now.
        if (!first) {

            //エフェクト
            string effectString = pageClass.common_setting.effect;
            if (effectString == string.Empty || effectString == null) {

                effectString = "empty";

            }

            // "empty" matches no effect case, so it only switches the effect children: one named
            // "empty" would be shown and all others hidden.
            if (effectString != "black_out_in" && effectString != "white_out_in") {

                runEffectFunction (effectString);
            }

            //BGM
            string bgmString = pageClass.common_setting.bgm;

            // "stop" or an empty string stops the music. Any other value is passed on as a BGM
            // name.
            if (bgmString == "stop" || bgmString == string.Empty) {

                SingletonMonoBehaviour<AudioManager>.Instance.StopBGM();

            }else{

                SingletonMonoBehaviour<AudioManager>.Instance.PlayBGM (bgmString);
            }

            //SE
            string seString = pageClass.common_setting.se;

            // Sound effects follow the same rule as BGM: "stop" or empty stops them, and anything
            // else plays by name with both extra flags false.
            if (seString == "stop" || seString == string.Empty) {

                SingletonMonoBehaviour<AudioManager>.Instance.StopSE();

            }else{

                SingletonMonoBehaviour<AudioManager>.Instance.PlaySE(seString, false, false);
            }
        }

        //場所
        string placeString = pageClass.common_setting.place;

        // A missing place means "default". The value must name a child of the ground panel's
        // "place" object.
        if (placeString == string.Empty || placeString == null) {

            placeString = "default";
        }

        // Weather is found separately because it is moved to the place along with the camera and
        // the characters.
        Transform placeTransform = groundPanelGameObject.transform.Find("place").Find (placeString).transform;
        Transform weatherTransform = groundPanelGameObject.transform.Find("weather");

        // Camera, characters and weather all share the place's world position, so each page's
        // scene is built at that spot.
        cameraPanelGameObject.transform.position = placeTransform.position;
        characterPanelGameObject.transform.position = placeTransform.position;
        weatherTransform.position = placeTransform.position;

        cameraPanelGameObject.transform.Find("Rotate").localEulerAngles = placeTransform.localEulerAngles;
        // Characters face 180 degrees from the place's yaw. For example, a place at yaw 30 turns
        // them to -150 so they face back toward the camera side.
        characterPanelGameObject.transform.localEulerAngles = new Vector3 (0, placeTransform.localEulerAngles.y - 180, 0);

        //季節
        string seasonString = pageClass.common_setting.season;

        if (seasonString == string.Empty || seasonString == null) {

            seasonString = "realtime";
        }

        // "realtime" maps the device's month to a season: March to May is spring, June to August
        // summer, September to November autumn, and December to February winter.
        if (seasonString == "realtime") {

            int nowMonthInt = DateTime.Now.Month;

            if (nowMonthInt == 3 || nowMonthInt == 4 || nowMonthInt == 5) {

                seasonString = "spring";

            }else if(nowMonthInt == 6 || nowMonthInt == 7 || nowMonthInt == 8){

                seasonString = "summer";

            }else if(nowMonthInt == 9 || nowMonthInt == 10 || nowMonthInt == 11){

                seasonString = "autumn";

            }else if(nowMonthInt == 12 || nowMonthInt == 1 || nowMonthInt == 2){

                seasonString = "winter";
            }
        }

        // The season must name a child under "season". That one child is shown and all its
        // siblings are hidden.
        GameObject seasonGameObject = groundPanelGameObject.transform.Find("season").Find(seasonString).gameObject;

        foreach (Transform transform in groundPanelGameObject.transform.Find("season")){

            if (transform.gameObject == seasonGameObject) {

                transform.gameObject.SetActive (true);

            } else {

                transform.gameObject.SetActive (false);
            }
        }

        // Each season sets the shared ground and mountain colors. Winter turns both white. A
        // season name outside these four changes neither color.
        switch(seasonString) {
        case "spring":

            groundMaterial.color = new Color(146f/255f, 218f/255f, 128f/255f);
            mountainMaterial.color = new Color(1f, 176f/255f, 240f/255f);

            break;
        case "summer":

            groundMaterial.color = new Color(131f/255f, 227f/255f, 106f/255f);
            mountainMaterial.color = new Color(37f/255f, 87f/255f, 13f/255f);

            break;
        case "autumn":

            groundMaterial.color = new Color(167f/255f, 199f/255f, 115f/255f);
            mountainMaterial.color = new Color(156f/255f, 23f/255f, 0);

            break;
        case "winter":

            groundMaterial.color = new Color(1f, 1f, 1f);
            mountainMaterial.color = new Color(1f, 1f, 1f);

            break;
        }

        //天気
        string weatherString = pageClass.common_setting.weather;
        
        if (weatherString == string.Empty || weatherString == null) {

            weatherString = "random";
        }

        // Random weather is only rolled when Singleton.nowWeatherString is empty. Otherwise that
        // shared value is used, so pages that share a random weather look the same.
        if (weatherString == "random") {

            //ランダム時に各時間で変更をしていない場合
            if (Singleton.nowWeatherString == string.Empty) {

                // "sunny" is the result whenever the roll below fails. It is also what gets saved
                // in that case.
                string changedWeatherString = "sunny";

                //今の時間
                ulong nowTimeUlong = Singleton.getTimeFunction("weatherStartTime");

                //天気が0あるいは次の日ならば改めてチャレンジ
                if (nowTimeUlong == 0 || nowTimeUlong > 3600) {

                    //カウントをリフレッシュ
                    Singleton.setTimeFunction("weatherStartTime");

                    // The roll happens only when the "weatherStartTime" value is 0 or above 3600.
                    // The timer is then reset, so the result is reused from ObscuredPrefs until
                    // the next re-roll.
                    List<string> changedWeatherList = new List<string>();
                    // Range(0, 8) returns an integer from 0 to 7, so only 1 in 8 rolls changes the
                    // weather. Rain is always a candidate, and spring, autumn and winter each add
                    // one more.
                    if(UnityEngine.Random.Range(0, 8) == 1) {

                        changedWeatherList.Add("rainy");

                        if (seasonString == "winter") {

                            //雪
                            changedWeatherList.Add("snowy");
                        }

                        if (seasonString == "spring") {

                            //チェリー舞い散る
                            changedWeatherList.Add("cherry_blossoms");
                        }

                        if (seasonString == "autumn") {

                            //紅葉舞い散る
                            changedWeatherList.Add("autumn_leaves");
                        }

                        // One candidate is picked evenly. For example, in winter rain and snow
                        // each come out with a chance of 1 in 16 overall, and in summer rain is
                        // the only option at 1 in 8.
                        changedWeatherString = changedWeatherList[UnityEngine.Random.Range(0, changedWeatherList.Count)];
                    }

                    //保存
                    ObscuredPrefs.SetString("weatherString", changedWeatherString);
                    // The saved value lets later pages reuse the weather within the hour.
                    // changeSunFunction also reads it when nowWeatherString is empty.
                    ObscuredPrefs.Save();

                }else{

                    //今の天気を取得
                    changedWeatherString = ObscuredPrefs.GetString("weatherString");
                }

                weatherString = changedWeatherString;

            }else{

                // Set elsewhere in Singleton. It overrides rolling, so the random weather matches
                // across scenes once it is set.
                weatherString = Singleton.nowWeatherString;
            }
        }
            
        // The weather must name a child of "weather". That child is shown and its siblings hidden;
        // "sunny" also needs a child of its own.
        GameObject weatherGameObject = groundPanelGameObject.transform.Find("weather").Find(weatherString).gameObject;

        foreach (Transform transform in groundPanelGameObject.transform.Find("weather")){

            if (transform.gameObject == weatherGameObject) {

                transform.gameObject.SetActive (true);

            } else {

                transform.gameObject.SetActive (false);
            }
        }

        //太陽
        changeSunFunction();

        //会話
        if (!first) {

            // The index moves past the page just drawn. nextPageButtonCallback compares it with
            // the page count to decide when talk_a or talk_b is finished.
            nowPageInt++;
        }
    }

    //キャラクター初期化
    private void initCharacterModelFunction() {

        //キャラクターの登場数
        int adjustCharacterInt = 0;

        //キャラA
        if (pageClass.character_a_setting != null)
        {
            // Character A needs a real key, not empty and not "empty". A null setting leaves slot
            // A as the previous page had it. A page with goods skips the move here, because
            // characterPositionOnGoodsFunction picks the motion for goods.
            if (pageClass.character_a_setting.character != string.Empty && pageClass.character_a_setting.character != "empty") {

                // This reuses the instance when the key matches the object's name and spawns a new
                // model otherwise. So the same character across pages keeps its object.
                addCharacterSingleModelFunction(0, pageClass.character_a_setting.character);

                //保持しているキャラクター
                if (pageClass.character_a_setting.character != "empty" && pageClass.character_a_setting.character != string.Empty) {

                    adjustCharacterInt++;

                    //表情
                    if (pageClass.character_a_setting.face != string.Empty) {

                        // An empty face is skipped, so the face texture from the previous page or
                        // from spawning stays.
                        this.changeCharacterTextureFunction (this.characterAGameObject, pageClass.character_a_setting.character, pageClass.character_a_setting.face);
                    }

                    //モーションをリセット
                    Animator adjustAnimator = this.characterAGameObject.GetComponent<Animator>();
                    // Every bool parameter is cleared first, so the previous page's motion stops
                    // before the new one is set.
                    foreach (AnimatorControllerParameter pm in adjustAnimator.parameters)
                    {
                        this.characterAGameObject.GetComponent<Animator>().SetBool(pm.name, false);
                    }

                    Debug.Log(pageClass.character_a_setting.move);

                    //アクションを実行
                    string adjustMovieString = pageClass.character_a_setting.move;
                    // An empty move becomes "default". So every character without goods always
                    // gets some motion bool set.
                    if (adjustMovieString == string.Empty) {

                        adjustMovieString = "default";
                    }

                    if (adjustMovieString != string.Empty) {

                        // Goods "empty" or an empty string means the character stands on the
                        // placeholder. Only then is the plain move applied here.
                        if (pageClass.character_a_setting.goods == "empty" || pageClass.character_a_setting.goods == string.Empty) {

                            //ランダム数をチェック
                            List<string> adjustMoveList = new List<string>();

                            foreach (AnimatorControllerParameter pm in adjustAnimator.parameters){

                                adjustMoveList.Add(pm.name);
                            }

                            int adjustMoveIndex = 0;
                            // This counts numbered variants of the move. For example, if the
                            // animator has "wave+r0", "wave+r1" and "wave+r2", the count is 3 and
                            // one variant is picked at random; with none, "wave" is used as it is.
                            while (adjustMoveList.Contains(adjustMovieString + "+r" + adjustMoveIndex))
                            {
                                adjustMoveIndex++;
                            }

                            if (adjustMoveIndex > 0) {

                                // Range with integer bounds excludes the maximum, so with three
                                // variants the suffix is "+r0", "+r1" or "+r2".
                                adjustMovieString = adjustMovieString + "+r" + UnityEngine.Random.Range(0, adjustMoveIndex);
                            }

                            this.characterAGameObject.GetComponent<Animator>().SetBool(adjustMovieString, true);

                            // The final move name, including any variant suffix, decides which
                            // prop appears in the right hand.
                            this.initCharacterPropsFunction ("a", this.characterAGameObject, adjustMovieString);
                        }
                    }
                }

            }else{

                // An empty or "empty" key for A removes the model and clears the slot, so helpers
                // that run later see no character A.
                Destroy(this.characterAGameObject);
                this.characterAGameObject = null;
            }
        }

        //キャラB
        if (pageClass.character_b_setting != null)
        {
            if (pageClass.character_b_setting.character != string.Empty) {

                // B and C use a different test from A. A key of "empty" with empty goods still
                // goes to addCharacterSingleModelFunction, which destroys a different model and
                // spawns nothing. A key of "empty" with goods set destroys the model directly.
                // Either way the slot ends empty.
                if (pageClass.character_b_setting.character != "empty" || pageClass.character_b_setting.goods == string.Empty) {
                    
                    // Slot index 1 is character B. The key is compared with the current B object's
                    // name to decide whether to reuse or respawn it.
                    addCharacterSingleModelFunction(1, pageClass.character_b_setting.character);

                    //保持しているキャラクター
                    if (pageClass.character_b_setting.character != "empty" && pageClass.character_b_setting.character != string.Empty) {

                        adjustCharacterInt++;

                        //表情
                        if (pageClass.character_b_setting.face != string.Empty) {

                            this.changeCharacterTextureFunction (this.characterBGameObject, pageClass.character_b_setting.character, pageClass.character_b_setting.face);
                        }

                        //モーションをリセット
                        Animator adjustAnimator = this.characterBGameObject.GetComponent<Animator>();
                        foreach (AnimatorControllerParameter pm in adjustAnimator.parameters)
                        {
                            this.characterBGameObject.GetComponent<Animator>().SetBool(pm.name, false);
                        }

                        //アクションを実行
                        string adjustMovieString = pageClass.character_b_setting.move;
                        if (adjustMovieString == string.Empty) {

                            adjustMovieString = "default";
                        }

                        if (adjustMovieString != string.Empty) {
                            
                            if (pageClass.character_b_setting.goods == "empty" || pageClass.character_b_setting.goods == string.Empty) {

                                //ランダム数をチェック
                                List<string> adjustMoveList = new List<string>();

                                foreach (AnimatorControllerParameter pm in adjustAnimator.parameters){

                                    adjustMoveList.Add(pm.name);
                                }

                                int adjustMoveIndex = 0;
                                while (adjustMoveList.Contains(adjustMovieString + "+r" + adjustMoveIndex))
                                {
                                    adjustMoveIndex++;
                                }

                                if (adjustMoveIndex > 0) {

                                    adjustMovieString = adjustMovieString + "+r" + UnityEngine.Random.Range(0, adjustMoveIndex);
                                }

                                this.characterBGameObject.GetComponent<Animator>().SetBool(adjustMovieString, true);

                                this.initCharacterPropsFunction ("b", this.characterBGameObject, adjustMovieString);
                            }
                        }
                    }

                }else{

                    // "empty" with goods set removes B outright, the same end state that the
                    // addCharacterSingleModelFunction call above reaches.
                    Destroy(this.characterBGameObject);
                    this.characterBGameObject = null;
                }

            }else{

                // An empty key for B clears the slot; a null setting is skipped and leaves B
                // untouched.
                Destroy(this.characterBGameObject);
                this.characterBGameObject = null;
            }
        }

        //キャラC
        if (pageClass.character_c_setting != null)
        {
            if (pageClass.character_c_setting.character != string.Empty) {
                
                // C follows the same rules as B, with slot index 2.
                if (pageClass.character_c_setting.character != "empty" || pageClass.character_c_setting.goods == string.Empty) {

                    addCharacterSingleModelFunction(2, pageClass.character_c_setting.character);

                    //保持しているキャラクター
                    if (pageClass.character_c_setting.character != "empty" && pageClass.character_c_setting.character != string.Empty) {

                        adjustCharacterInt++;

                        //表情
                        if (pageClass.character_c_setting.face != string.Empty) {

                            this.changeCharacterTextureFunction (this.characterCGameObject, pageClass.character_c_setting.character, pageClass.character_c_setting.face);
                        }

                        //モーションをリセット
                        Animator adjustAnimator = this.characterCGameObject.GetComponent<Animator>();
                        foreach (AnimatorControllerParameter pm in adjustAnimator.parameters)
                        {
                            this.characterCGameObject.GetComponent<Animator>().SetBool(pm.name, false);
                        }

                        //アクションを実行
                        string adjustMovieString = pageClass.character_c_setting.move;
                        if (adjustMovieString == string.Empty) {

                            adjustMovieString = "default";
                        }

                        if (adjustMovieString != string.Empty) {

                            if (pageClass.character_c_setting.goods == "empty" || pageClass.character_c_setting.goods == string.Empty) {

                                //ランダム数をチェック
                                List<string> adjustMoveList = new List<string>();

                                foreach (AnimatorControllerParameter pm in adjustAnimator.parameters){

                                    adjustMoveList.Add(pm.name);
                                }

                                int adjustMoveIndex = 0;
                                while (adjustMoveList.Contains(adjustMovieString + "+r" + adjustMoveIndex))
                                {
                                    adjustMoveIndex++;
                                }

                                if (adjustMoveIndex > 0) {

                                    adjustMovieString = adjustMovieString + "+r" + UnityEngine.Random.Range(0, adjustMoveIndex);
                                }

                                this.characterCGameObject.GetComponent<Animator>().SetBool(adjustMovieString, true);

                                this.initCharacterPropsFunction ("c", this.characterCGameObject, adjustMovieString);
                            }
                        }
                    }

                }else{

                    Destroy(this.characterCGameObject);
                    this.characterCGameObject = null;
                }

            }else{

                Destroy(this.characterCGameObject);
                this.characterCGameObject = null;
            }
        }

        //キャラ表示位置
        characterPositionOnGoodsFunction();

        //上キャラがいる場合の処理
        initCharacterUpperMoveFunction();
    }

    //キャラクターグッズを変更
    private void changeCharacterPropsFunction() {

    }

    //キャラクターグッズ初期化
    private void initCharacterPropsFunction(string chara, GameObject characterGo, string moveName) {

        // Picks one right-hand prop for the move and remembers it per character and move name.
        // Every prop is hidden first, so at most one stays shown. It also removes any left-hand
        // penlight and any fish from an earlier call before adding new ones for this move.
        Debug.Log (moveName);

        //辞書型をセットする
        Dictionary<string, string> adjustGoodsDictionary =  new Dictionary<string, string>();
        // A character key other than "a", "b" or "c" keeps the fresh local dictionary, so nothing
        // is remembered for it.
        if (chara == "a") {

            adjustGoodsDictionary = randomPropsADictionary;

        } else if (chara == "b") {

            adjustGoodsDictionary = randomPropsBDictionary;

        } else if (chara == "c") {

            adjustGoodsDictionary = randomPropsCDictionary;
        }

        //グッズ表示
        Transform propsTransform = characterGo.transform.Find("metarig").Find("hips").Find("spine").Find("chest").Find("shoulder_R").Find("upper_arm_R").Find("forearm_R").Find("hand_R").Find("props");

        //全て非表示
        foreach (Transform children in propsTransform)
        {
            // Every prop under the hand's "props" object is hidden first, so at most one stays
            // visible after this call.
            children.gameObject.SetActive(false);
        }

        //グッズをアクションに合わせて挿入
        string adjustPropsName = string.Empty;

        // Some moves pick randomly from several colors. The memo below keeps the first pick for
        // the rest of the scene.
        if (moveName == "sit_scoopo") {

            string[] adjustPropsNameArray = new string[] { "scoop_blue", "scoop_red", "scoop_yellow" };
            // Range with integer bounds excludes the length, so any of the three scoops can be
            // chosen.
            adjustPropsName = adjustPropsNameArray[UnityEngine.Random.Range(0, adjustPropsNameArray.Length)];

        }else if (moveName == "upper_kasa_loop" || moveName == "u+upper_kasa_loop") {

            // Both the seated and the "u+" upper form of the umbrella loop share one list of six
            // variants. Each character's memo keeps them apart.
            string[] adjustPropsNameArray = new string[] { "kasa_b", "kasa_b_shima", "kasa_r", "kasa_r_shima", "kasa_y", "kasa_y_shima" };
            adjustPropsName = adjustPropsNameArray[UnityEngine.Random.Range(0, adjustPropsNameArray.Length)];

        }else if (
            moveName.IndexOf("sit_raise_rod_finish&") > -1 ||
            moveName == "u+sit_raise_rod_finish" ||
            moveName == "u+sit_throw_rod" ||
            moveName == "sit_throw_rod" || 
            moveName == "sit_wait_rod_1" || 
            moveName == "sit_wait_rod_2" || 
            moveName == "sit_raise_rod_hit" ||
            moveName == "sit_raise_rod_finish" ||
            moveName == "standing_with_rod_1" ||
            moveName == "standing_with_rod_2" ||
            moveName == "stand_rod_raise_finish" ||
            moveName == "sit_wait_sleep_1" ||
            moveName == "sit_put_rod" ||
            moveName == "sit_sleeping_2" ||
            moveName == "stand_raise_support_1"
        ) {

            // Any move containing "sit_raise_rod_finish&", whatever fish follows the '&', also
            // gets the rod.
            adjustPropsName = "sao";

        }else if (
            moveName.IndexOf("talk_upper_douzo_sara&") > -1
        ) {

            // The prop is named after the '&'. For example, "talk_upper_douzo_sara&cup" shows the
            // "cup" prop.
            adjustPropsName = moveName.Split ('&') [1];

        }else if (
            moveName == "talk_upper_phone" || 
            moveName == "talk_upper_phone_use" || 
            moveName == "u+talk_upper_phone" || 
            moveName == "u+talk_upper_phone_use"
        ) {

            // Four phone move names, seated and upper, all show the same single prop.
            adjustPropsName = "smartphone";

        }else if (
            moveName == "stage+r0" || 
            moveName == "stage+r2"
        ) {

            // Only the "stage+r0" and "stage+r2" variants hold a penlight. "stage+r0" also gets a
            // copy in the left hand further below.
            string[] adjustPropsNameArray = new string[] { "penlight_pink", "penlight_orange", "penlight_mint", "penlight_green" };
            adjustPropsName = adjustPropsNameArray[UnityEngine.Random.Range(0, adjustPropsNameArray.Length)];

        }else if (
            moveName == "stage_0+r1" || 
            moveName == "stage_0+r2"
        ) {

            // The "stage_0" variants r1 and r2 use a microphone instead of a penlight.
            adjustPropsName = "microphone";
        
        }else if (moveName == "stage+r3") {

            // Variant r3 of "stage" uses one fixed prop instead of a random color.
            adjustPropsName = "penlight_set";

        }else if (moveName == "shichirin" || moveName == "u+props_upper_uchiwa_loop" ) {

            string[] adjustPropsNameArray = new string[] { "uchiwa_mint", "uchiwa_pink", "uchiwa_red", "uchiwa_yellow" };
            adjustPropsName = adjustPropsNameArray[UnityEngine.Random.Range(0, adjustPropsNameArray.Length)];

        }else if (moveName == "bbq+r0") {

            // The variant suffix from the random pick chooses the prop. For example, "bbq+r0"
            // holds a plate and "bbq+r1" holds tongs.
            adjustPropsName = "sara";

        }else if (moveName == "bbq+r1") {

            adjustPropsName = "tongu";

        }else if (moveName == "u+props_upper_cup_loop") {

            adjustPropsName = "cup";

        }else if (moveName == "u+props_upper_glass_loop") {

            string[] adjustPropsNameArray = new string[] { "glass2_orange", "glass_blue", "glass_orange" };
            adjustPropsName = adjustPropsNameArray[UnityEngine.Random.Range(0, adjustPropsNameArray.Length)];

        }else if (moveName == "u+props_upper_ice_loop") {

            string[] adjustPropsNameArray = new string[] { "ice_choko", "ice_ichigo", "ice_maccya", "ice_vanira" };
            adjustPropsName = adjustPropsNameArray[UnityEngine.Random.Range(0, adjustPropsNameArray.Length)];

        }else if (moveName == "u+props_upper_icetriple_loop") {

            adjustPropsName = "ice_triple";

        }else if (moveName == "u+props_upper_kushi_loop") {

            adjustPropsName = "kushi_fish";

        }else if (moveName == "u+props_upper_lemon_loop") {

            adjustPropsName = "lemon";

        }else if (moveName == "u+props_upper_sara_loop") {

            adjustPropsName = "sara";

        }else if (moveName == "u+props_upper_tongu_loop") {

            adjustPropsName = "tongu";

        }else if (moveName == "u+upper_furasuko_loop") {

            adjustPropsName = "furasuko";
        }

        //アクション名で辞書に記録
        if (!adjustGoodsDictionary.ContainsKey (moveName)) {

            // The first use stores the choice, even an empty one, so a move with no prop also
            // stays empty. Later uses of the same move read the stored name back.
            adjustGoodsDictionary.Add (moveName, adjustPropsName);

        } else {

            // On a repeat use, the stored name replaces this call's fresh random pick. So
            // "sit_scoopo" keeps its first color for this character.
            adjustPropsName = adjustGoodsDictionary [moveName];
        }

        // The left hand holds a clone only for "stage+r0". It is removed on every call so
        // switching moves doesn't leave a second penlight.
        Transform penlightPropsTransform = characterGo.transform.Find("metarig").Find("hips").Find("spine").Find("chest").Find("shoulder_L").Find("upper_arm_L").Find("forearm_L").Find("hand_L");
        // Destroy takes effect at the end of the frame, and the object is matched by the name
        // "penlight" that the clone is given below.
        if (penlightPropsTransform.Find ("penlight") != null) {

            Destroy (penlightPropsTransform.Find ("penlight").gameObject);
        }

        if (adjustPropsName != string.Empty) {

            // The chosen name must match a child of "props". An unknown name would make Find
            // return null and throw here.
            propsTransform.Find(adjustPropsName).gameObject.SetActive(true);

            //ペンライトの場合左手にもペンライト挿入
            if (moveName == "stage+r0") {

                // The left-hand copy is cloned from the right-hand prop, so it has the same random
                // color as that prop.
                GameObject penlightPropsGameObject = Instantiate(propsTransform.Find(adjustPropsName).gameObject);

                penlightPropsGameObject.name = "penlight";
                penlightPropsGameObject.transform.parent = penlightPropsTransform;
                // The copy is placed at a fixed local offset and rotation in the left hand. Its
                // scale is copied from the right-hand original.
                penlightPropsGameObject.transform.localPosition = new Vector3 (-0.142f, 0.349f, 0.034f);
                penlightPropsGameObject.transform.localScale = propsTransform.Find (adjustPropsName).localScale;
                penlightPropsGameObject.transform.localEulerAngles = new Vector3 (-90f, 0f, 0f);
            }
        }

        //釣り竿で釣ったお魚
        foreach (Transform children in characterPanelGameObject.transform.Find("fish"))
        {
            // Every call clears the shared fish holder, whatever the character. Destroy runs at
            // the end of the frame, so the old fish stays until then.
            Destroy(children.gameObject);
        }

        if (moveName.IndexOf("sit_raise_rod_finish&") > -1) {

            // The fish name comes after the '&'. "empty" means the rod comes up without a fish.
            string fishName = moveName.Split ('&') [1];

            if (fishName != "empty") {

                // The fish's scale and the image's vertical offset come from a JSON string stored
                // under the localization term "fish/param/<name>".
                Singleton.FishClass adjustFishClass = JsonUtility.FromJson<Singleton.FishClass>(I2.Loc.ScriptLocalization.Get("fish/param/" + fishName));

                // The fish prefab is loaded from the IndexScene resources. Its Fish component is
                // given the main camera.
                GameObject adjustGameObject = Instantiate(Resources.Load("Prefabs/IndexScene/fish")) as GameObject;

                adjustGameObject.transform.Find ("Image").Find ("Image").GetComponent<SVGRenderer> ().vectorGraphics = (SVGAsset)Resources.Load("SVG/fish/" + fishName);
                // The fish prefab's Fish component is pointed at the main camera.
                adjustGameObject.GetComponent<Fish>().camera = mainCameraGameObject;
                adjustGameObject.transform.localScale = new Vector3(adjustFishClass.scale, adjustFishClass.scale, adjustFishClass.scale);

                adjustGameObject.transform.Find ("Image").transform.localPosition = new Vector3(0, adjustFishClass.position, 0);

                adjustGameObject.name = fishName;
                adjustGameObject.transform.parent = characterPanelGameObject.transform.Find("fish");



                //お魚の移動経路
                Vector3[] path = new Vector3[3];
                // The fish starts low and far at (0, -9, 16), arcs up through (0, 12, 8) and lands
                // at (0, 0, 2.5), all in the holder's local space.
                path[0] = new Vector3 (0, -9, 16);
                path[1] = new Vector3 (0, 12, 8);
                path[2] = new Vector3 (0, 0, 2.5f);

                adjustGameObject.transform.position = new Vector3(0, -9, 16);

                // The path takes 0.8 seconds after a 0.2 second delay, so it ends at 1.0 second.
                // At that moment the 0.1 second hop up starts, followed by the drop back at 1.1
                // seconds.
                iTween.MoveTo(adjustGameObject, iTween.Hash("path", path, "easeType", "linear", "delay", 0.2f, "time", 0.8f ,"isLocal", true));

                //チョコンとしてから消える
                iTween.MoveTo(adjustGameObject, iTween.Hash("y", 0.5f ,"easeType", "easeOutQuad", "delay", 1f, "time", 0.1f,"isLocal", true));
                // This second tween starts after the first ends at 1.1 seconds, lowering the fish
                // from 0.5 back to 0 over 0.1 seconds.
                iTween.MoveTo(adjustGameObject, iTween.Hash("y", 0f ,"easeType", "easeInQuad", "delay", 1.1f, "time", 0.1f,"isLocal", true));
            }
        }
    }

    //上キャラがいた場合のモーションを展開
    private void initCharacterUpperMoveFunction() {

        //キャラの登場数
        int adjustCharacterInt = 0;

        //キャラA
        if (pageClass.character_a_setting != null) {
            
            // Layers an upper move on top of the main move without clearing any bools, so both
            // stay set on the animator. It runs after characterPositionOnGoodsFunction, so it can
            // override the goods motion's prop.
            if (pageClass.character_a_setting.character != string.Empty && pageClass.character_a_setting.character != "empty") {

                adjustCharacterInt++;

                //キャラ座席上のアクション
                if (pageClass.character_a_setting.move_upper != string.Empty) {

                    //ランダム数をチェック
                    Animator adjustAnimator = this.characterAGameObject.GetComponent<Animator>();
                    // Variant counting works as for the main move: "<move_upper>+rK" names count
                    // from K = 0.
                    List<string> adjustMoveList = new List<string>();

                    foreach (AnimatorControllerParameter pm in adjustAnimator.parameters){

                        adjustMoveList.Add(pm.name);
                    }

                    //アクションを実行
                    string adjustMovieString = pageClass.character_a_setting.move_upper;

                    int adjustMoveIndex = 0;
                    // For example, with "u+x+r0" and "u+x+r1" present, move_upper "u+x" becomes
                    // one of those two names at random.
                    while (adjustMoveList.Contains(adjustMovieString + "+r" + adjustMoveIndex))
                    {
                        adjustMoveIndex++;
                    }

                    if (adjustMoveIndex > 0) {

                        adjustMovieString = adjustMovieString + "+r" + UnityEngine.Random.Range(0, adjustMoveIndex);
                    }

                    // The upper bool is added to the bools already set, so it plays alongside the
                    // main or goods motion instead of replacing it.
                    this.characterAGameObject.GetComponent<Animator>().SetBool(adjustMovieString, true);

                    // The upper move's prop replaces whatever prop the main move chose, because
                    // the props function hides all props first.
                    this.initCharacterPropsFunction ("a", this.characterAGameObject, adjustMovieString);
                }

            }else{

                // This repeats the empty check from initCharacterModelFunction for A, so an empty
                // slot stays null here as well.
                Destroy(this.characterAGameObject);
                this.characterAGameObject = null;
            }
        }

        //キャラB
        if (pageClass.character_b_setting != null) {

            if (pageClass.character_b_setting.character != string.Empty && pageClass.character_b_setting.character != "empty") {

                adjustCharacterInt++;

                //キャラ座席上のアクション
                if (pageClass.character_b_setting.move_upper != string.Empty) {

                    //ランダム数をチェック
                    Animator adjustAnimator = this.characterBGameObject.GetComponent<Animator>();
                    List<string> adjustMoveList = new List<string>();

                    foreach (AnimatorControllerParameter pm in adjustAnimator.parameters){

                        adjustMoveList.Add(pm.name);
                    }

                    //アクションを実行
                    string adjustMovieString = pageClass.character_b_setting.move_upper;

                    int adjustMoveIndex = 0;
                    while (adjustMoveList.Contains(adjustMovieString + "+r" + adjustMoveIndex))
                    {
                        adjustMoveIndex++;
                    }

                    if (adjustMoveIndex > 0) {

                        adjustMovieString = adjustMovieString + "+r" + UnityEngine.Random.Range(0, adjustMoveIndex);
                    }

                    this.characterBGameObject.GetComponent<Animator>().SetBool(adjustMovieString, true);

                    this.initCharacterPropsFunction ("b", this.characterBGameObject, adjustMovieString);
                }

            }else{

                Destroy(this.characterBGameObject);
                this.characterBGameObject = null;
            }
        }

        //キャラC
        if (pageClass.character_c_setting != null) {

            if (pageClass.character_c_setting.character != string.Empty && pageClass.character_c_setting.character != "empty") {

                adjustCharacterInt++;

                //キャラ座席上のアクション
                if (pageClass.character_c_setting.move_upper != string.Empty) {

                    //ランダム数をチェック
                    Animator adjustAnimator = this.characterCGameObject.GetComponent<Animator>();
                    List<string> adjustMoveList = new List<string>();

                    foreach (AnimatorControllerParameter pm in adjustAnimator.parameters){

                        adjustMoveList.Add(pm.name);
                    }

                    //アクションを実行
                    string adjustMovieString = pageClass.character_c_setting.move_upper;

                    int adjustMoveIndex = 0;
                    while (adjustMoveList.Contains(adjustMovieString + "+r" + adjustMoveIndex))
                    {
                        adjustMoveIndex++;
                    }

                    if (adjustMoveIndex > 0) {

                        adjustMovieString = adjustMovieString + "+r" + UnityEngine.Random.Range(0, adjustMoveIndex);
                    }

                    this.characterCGameObject.GetComponent<Animator>().SetBool(adjustMovieString, true);

                    this.initCharacterPropsFunction ("c", this.characterCGameObject, adjustMovieString);
                }

            }else{

                Destroy(this.characterCGameObject);
                this.characterCGameObject = null;
            }
        }
    }

    //登場キャラの個数によってキャラ位置を変える
    void characterPositionOnGoodsFunction() {

        //キャラの登場数
        int adjustCharacterInt = 0;

        // The count considers only the page's settings. So a slot that a null setting left filled
        // can be in the object list below without being counted here.
        if (pageClass.character_a_setting != null && pageClass.character_a_setting.character != string.Empty && pageClass.character_a_setting.character != "empty") {

            adjustCharacterInt++;
        }

        if (pageClass.character_b_setting != null && pageClass.character_b_setting.character != string.Empty && pageClass.character_b_setting.character != "empty") {

            adjustCharacterInt++;
        }

        if (pageClass.character_c_setting != null && pageClass.character_c_setting.character != string.Empty && pageClass.character_c_setting.character != "empty") {

            adjustCharacterInt++;
        }

        //キャラをリスト化する
        List<GameObject> adjustCharacterList = new List<GameObject>();

        // The list keeps A, B and C order and skips empty slots. So with only A and C on stage, C
        // becomes the second entry.
        if (this.characterAGameObject != null) {

            adjustCharacterList.Add (this.characterAGameObject);
        }

        if (this.characterBGameObject != null) {

            adjustCharacterList.Add (this.characterBGameObject);
        }

        if (this.characterCGameObject != null) {

            adjustCharacterList.Add (this.characterCGameObject);
        }

        //キャラクターの位置
        if (adjustCharacterInt == 1) {

            // A single character stands at x = 0, keeping its own y and z.
            adjustCharacterList [0].transform.localPosition = new Vector3 (0f, adjustCharacterList [0].transform.localPosition.y, adjustCharacterList [0].transform.localPosition.z);

        } else if (adjustCharacterInt == 2) {

            // Two characters stand at x = 2.5 and -2.5, in A, B, C order. For example, A and C
            // give A at 2.5 and C at -2.5.
            adjustCharacterList [0].transform.localPosition = new Vector3 (2.5f, adjustCharacterList [0].transform.localPosition.y, adjustCharacterList [0].transform.localPosition.z);
            adjustCharacterList [1].transform.localPosition = new Vector3 (-2.5f, adjustCharacterList [1].transform.localPosition.y, adjustCharacterList [1].transform.localPosition.z);

        } else if (adjustCharacterInt == 3) {

            // Three characters are addressed by field, not by list, at 3.3, 0 and -3.3.
            this.characterAGameObject.transform.localPosition = new Vector3 (3.3f, this.characterAGameObject.transform.localPosition.y, this.characterAGameObject.transform.localPosition.z);
            this.characterBGameObject.transform.localPosition = new Vector3 (0f, this.characterBGameObject.transform.localPosition.y, this.characterBGameObject.transform.localPosition.z);
            this.characterCGameObject.transform.localPosition = new Vector3 (-3.3f, this.characterCGameObject.transform.localPosition.y, this.characterCGameObject.transform.localPosition.z);
        }

        //グッズ
        List<GameObject> goodsGameObjectList = new List<GameObject>();

        // These keys match the names used by getCharacterClassFunction and the bubble objects.
        string[] characterStringArray = new string[]{ "character_a", "character_b", "character_c" };

        // Maps each seated character to the goods object it sits on. Characters sharing goods
        // point at the same object.
        Dictionary<string, GameObject> characterGoodsDictionary = new Dictionary<string, GameObject>();

        //グッズ全体の距離
        float adjustGoodsTotalWith = 0;
        // Width adds up across all goods. Height and depth keep the largest value, so together
        // they give the bounds of the row of goods.
        float adjustGoodsTotalHeight = 0;
        float adjustGoodsTotalDepth = 0;

        //現在のグッズを削除
        foreach (Transform children in characterPanelGameObject.transform.Find("goods"))
        {
            // Last page's goods are destroyed, at the end of the frame, before new ones are
            // created, so goods are rebuilt on every page.
            Destroy(children.gameObject);
        }

        //無料グッズIndexチェック
        int adjustEmptyIndexInt = 0;

        // This counts characters on stage without goods. The layout below only angles the
        // placeholders when all three have none.
        for (int i = 0; i < 3; i++) {

            // getCharacterClassFunction creates a missing setting on the page. So this pass can
            // add settings to pageClass that the JSON did not have.
            string adjustGoodsString = this.getCharacterClassFunction(characterStringArray[i]).goods;
            string adjustCharacterString = this.getCharacterClassFunction(characterStringArray[i]).character;

            // A character without goods gets an "empty" placeholder prop. An absent character gets
            // nothing at all.
            if (adjustGoodsString == "empty" || adjustGoodsString == string.Empty) {

                if (adjustCharacterString != "empty" && adjustCharacterString != string.Empty) {

                    adjustEmptyIndexInt += 1;
                }
            }
        }

        for (int i = 0; i < 3; i++) {

            string adjustGoodsString = this.getCharacterClassFunction(characterStringArray[i]).goods;
            string adjustCharacterString = this.getCharacterClassFunction(characterStringArray[i]).character;

            //無料がある場合
            if (adjustGoodsString == "empty" || adjustGoodsString == string.Empty) {

                //キャラが登場する場合
                if (adjustCharacterString != "empty" && adjustCharacterString != string.Empty) {

                    // The placeholder takes a fixed 3.5 by 3.5 by 3.5 space. The "empty" name
                    // makes the motion step below skip it.
                    GameObject adjustEmptyGameObject = Instantiate(Resources.Load("Prefabs/goods/empty")) as GameObject;

                    adjustEmptyGameObject.transform.localScale = new Vector3(1, 1, 1);
                    adjustEmptyGameObject.name = "empty";
                    adjustEmptyGameObject.transform.parent = characterPanelGameObject.transform.Find("goods");

                    adjustEmptyGameObject.transform.localEulerAngles = new Vector3(0, 0, 0);

                    goodsGameObjectList.Add(adjustEmptyGameObject);

                    characterGoodsDictionary.Add (characterStringArray[i], adjustEmptyGameObject);

                    //距離を配置
                    string[] adjustSizeStringArray = new string[] { "3.5", "3.5", "3.5" };

                    // When all three are on placeholders, the first turns -25 degrees, the middle
                    // one moves back to z = -1, and the third turns 25 degrees, forming a slight
                    // arc.
                    if (adjustEmptyIndexInt == 3) {
                        

                        if (i == 0) {

                            // Each goods piece sits left of the ones before it. For example, three
                            // placeholders land at -1.75, -5.25 and -8.75, before centering shifts
                            // them.
                            adjustEmptyGameObject.transform.localPosition = new Vector3(-adjustGoodsTotalWith - float.Parse (adjustSizeStringArray [0]) / 2, 0, 0);

                            adjustEmptyGameObject.transform.localEulerAngles = new Vector3 (0, -25, 0);


                        }else if (i == 1) {

                            // The middle placeholder is the only one moved back to z = -1, and it
                            // keeps a rotation of zero.
                            adjustEmptyGameObject.transform.localPosition = new Vector3(-adjustGoodsTotalWith - float.Parse (adjustSizeStringArray [0]) / 2, 0, -1);

                        }else if (i == 2) {

                            adjustEmptyGameObject.transform.localPosition = new Vector3(-adjustGoodsTotalWith - float.Parse (adjustSizeStringArray [0]) / 2, 0, 0);

                            adjustEmptyGameObject.transform.localEulerAngles = new Vector3 (0, 25, 0);
                        }

                    }else{

                        adjustEmptyGameObject.transform.localPosition = new Vector3(-adjustGoodsTotalWith - float.Parse (adjustSizeStringArray [0]) / 2, 0, 0);
                    }

                    // The width total grows by each new object's width, so the next object is
                    // placed further left.
                    adjustGoodsTotalWith += float.Parse (adjustSizeStringArray [0]);

                    //高さを比べ大きい方に合わせる
                    if (adjustGoodsTotalHeight < float.Parse (adjustSizeStringArray [1])) {

                        adjustGoodsTotalHeight = float.Parse (adjustSizeStringArray [1]);
                    }

                    //奥行きを比べ大きい方に合わせる
                    if (adjustGoodsTotalDepth < float.Parse (adjustSizeStringArray [2])) {

                        adjustGoodsTotalDepth = float.Parse (adjustSizeStringArray [2]);
                    }
                }

            //グッズが存在し、かつキャラが存在する場合
            }else if (adjustGoodsString != "empty" && adjustGoodsString != string.Empty && adjustCharacterString != "empty" && adjustCharacterString != string.Empty) {
                
                //グッズのオプション
                string[] goodsObjectOptionStringArray = adjustGoodsString.Split(',');

                //グッズのクラス
                Singleton.GoodsClass adjustGoodsClass = JsonUtility.FromJson<Singleton.GoodsClass>(I2.Loc.ScriptLocalization.Get("shop_goods/param/" + goodsObjectOptionStringArray [0]));

                // Goods strings are "<goods>,<seat>". For example, "seesaw,1" loads the seesaw
                // prefab and seats the character at point "p1".
                bool isAlreadyGoodsBool = false;

                //同じグッズが存在する場合は、その同じグッズを表示する
                for(int j = 0; j < goodsGameObjectList.Count ; j++) {

                    // Goods with capacity 2 or more are shared. A second character asking for the
                    // same goods reuses the instance already placed instead of creating a new one.
                    if (goodsGameObjectList [j].name == goodsObjectOptionStringArray [0] && adjustGoodsClass.capacity >= 2) {

                        isAlreadyGoodsBool = true;

                        characterGoodsDictionary.Add (characterStringArray[i], goodsGameObjectList [j]);
                    }
                }

                //第一のグッズを表示
                if (!isAlreadyGoodsBool) {

                    // The goods prefab is loaded as Prefabs/goods/<name>. The object is named
                    // after the goods so it can be matched for sharing and for motion names.
                    GameObject adjustGoodsGameObject = Instantiate(Resources.Load("Prefabs/goods/" + goodsObjectOptionStringArray [0])) as GameObject;

                    adjustGoodsGameObject.transform.localScale = new Vector3(1, 1, 1);
                    adjustGoodsGameObject.name = goodsObjectOptionStringArray [0];
                    adjustGoodsGameObject.transform.parent = characterPanelGameObject.transform.Find("goods");

                    adjustGoodsGameObject.transform.localEulerAngles = new Vector3(0, 0, 0);

                    goodsGameObjectList.Add(adjustGoodsGameObject);

                    characterGoodsDictionary.Add (characterStringArray[i], adjustGoodsGameObject);

                    //距離を配置
                    string[] adjustSizeStringArray = adjustGoodsClass.size.Split(',');

                    // The goods size string is "width,height,depth". The object is centered at
                    // half its width to the left of the goods already placed.
                    adjustGoodsGameObject.transform.localPosition = new Vector3(-adjustGoodsTotalWith - float.Parse (adjustSizeStringArray [0]) / 2, 0, 0);

                    // Only newly created goods add to the width. Shared goods take no extra room.
                    adjustGoodsTotalWith += float.Parse (adjustSizeStringArray [0]);

                    //高さを比べ大きい方に合わせる
                    if (adjustGoodsTotalHeight < float.Parse (adjustSizeStringArray [1])) {

                        adjustGoodsTotalHeight = float.Parse (adjustSizeStringArray [1]);
                    }

                    //奥行きを比べ大きい方に合わせる
                    if (adjustGoodsTotalDepth < float.Parse (adjustSizeStringArray [2])) {

                        adjustGoodsTotalDepth = float.Parse (adjustSizeStringArray [2]);
                    }
                }
            }
        }

        //中央によせる
        float adjustGoodsTotalCenter = adjustGoodsTotalWith / 2;

        // Every object shifts right by half the total width, centering the row on x = 0. For
        // example, a width of 10.5 shifts them by 5.25.
        for(int i = 0; i < goodsGameObjectList.Count ; i++) {

            // Only x changes. The z offset and rotations set during layout stay as they were.
            goodsGameObjectList [i].transform.localPosition = new Vector3 (goodsGameObjectList [i].transform.localPosition.x + adjustGoodsTotalCenter, goodsGameObjectList [i].transform.localPosition.y, goodsGameObjectList [i].transform.localPosition.z);
        }

        //グッズサイズを設定
        if (adjustGoodsTotalWith < 12) {

            // The size box never shrinks below 12 wide and 5 high. Depth has no minimum.
            adjustGoodsTotalWith = 12;
        }

        if (adjustGoodsTotalHeight < 5) {

            adjustGoodsTotalHeight = 5;
        }

        // The goodsSize object is scaled to these bounds.
        characterPanelGameObject.transform.Find ("goodsSize").transform.localScale = new Vector3 (adjustGoodsTotalWith, adjustGoodsTotalHeight, adjustGoodsTotalDepth);
        // The goodsSize object is raised by half its height so its bottom sits at y = 0.
        characterPanelGameObject.transform.Find ("goodsSize").transform.localPosition = new Vector3 (0, adjustGoodsTotalHeight / 2, 0);

        //アクションを起こす
        foreach (KeyValuePair<string, GameObject> pair in characterGoodsDictionary)
        {
            // For each seated character: find its model, attach it to the goods point, pick a
            // goods motion unless the goods are unchanged since the last page, and record what was
            // used.
            bool isSameGoodsBool = false;

            //キャラクターを取得
            GameObject characterGameObject = characterAGameObject;

            // The seat index is the part after the comma. Placeholders always use seat "0", so
            // their points are "p0" and "rotate_0".
            string goodsOptionString = "0";

            if (this.getCharacterClassFunction(pair.Key).goods == "empty" || this.getCharacterClassFunction(pair.Key).goods == string.Empty) {

                goodsOptionString = "0";

            }else{

                // Goods without a comma would make index [1] throw here.
                goodsOptionString = this.getCharacterClassFunction(pair.Key).goods.Split(',')[1];
            }
                

            // characterGameObject starts as A and is replaced with the model for this key.
            switch (pair.Key) {
            case "character_a":

                characterGameObject = characterAGameObject;

                // Goods identical to the last call for this character mark it as the same, so its
                // earlier motion is replayed below instead of rolled again.
                if (oldGoodsAString == this.getCharacterClassFunction(pair.Key).goods) {

                    isSameGoodsBool = true;
                }
                break;

            case "character_b":

                characterGameObject = characterBGameObject;

                if (oldGoodsBString == this.getCharacterClassFunction(pair.Key).goods) {

                    isSameGoodsBool = true;
                }
                break;

            case "character_c":

                characterGameObject = characterCGameObject;

                if (oldGoodsCString == this.getCharacterClassFunction(pair.Key).goods) {

                    isSameGoodsBool = true;
                }
                break;
            }

            //そのグッズの中心ポイントを取得
            if (pair.Value.transform.Find("rotate_" + goodsOptionString)) {

                // Goods with a "rotate_<seat>" child get the character's hips transform linked to
                // it, so that part can follow the character.
                pair.Value.transform.Find("rotate_" + goodsOptionString).GetComponent<GoodsRotate>().hipsTransform = characterGameObject.transform.Find("metarig").Find("hips");
            }


            //グッズ上のPointにキャラクターを移動させる
            characterGameObject.transform.position = pair.Value.transform.Find("p" + goodsOptionString).position;
            // The character takes the world position and local rotation of the goods point
            // "p<seat>".
            characterGameObject.transform.localEulerAngles = pair.Value.transform.Find("p" + goodsOptionString).localEulerAngles;

            //お座禅などの特殊グッズの場合、かつ上座席じゃない場合
            if (pair.Value.name != "empty") {

                //モーションをリセット
                Animator adjustAnimator = characterGameObject.GetComponent<Animator>();
                // Real goods, unlike the placeholder, reset every bool and collect the animator's
                // parameter names for the motion lookup.
                List<string> adjustMoveList = new List<string>();

                foreach (AnimatorControllerParameter pm in adjustAnimator.parameters)
                {
                    characterGameObject.GetComponent<Animator>().SetBool(pm.name, false);

                    adjustMoveList.Add(pm.name);
                }

                // A seat-specific motion "<goods>_<seat>" is preferred. Otherwise the goods name
                // alone is used. Both may have "+rK" variants.
                if (adjustMoveList.Contains (pair.Value.name + "_" + goodsOptionString)) {

                    //ランダム数をチェック
                    int adjustMoveIndex = 0;
                    // This counts the seat motion's variants. For example, "seesaw_1+r0" and
                    // "seesaw_1+r1" give a count of 2.
                    while (adjustMoveList.Contains(pair.Value.name + "_" + goodsOptionString + "+r" + adjustMoveIndex))
                    {
                        adjustMoveIndex++;
                    }

                    string adjustMovieString = string.Empty;

                    // With no variants the plain seat motion is used. Unchanged goods skip this,
                    // and the same-goods step below replays the recorded motion.
                    if (adjustMoveIndex == 0) {

                        //もしgoodsのモーションがなく、かつSameGoodsならば通さない
                        if (!isSameGoodsBool) {

                            // The motion's prop is also refreshed for this character, by key.
                            adjustMovieString = pair.Value.name + "_" + goodsOptionString;
                            characterGameObject.GetComponent<Animator>().SetBool(adjustMovieString, true);

                            switch (pair.Key) {
                            case "character_a":

                                this.initCharacterPropsFunction ("a", characterGameObject, adjustMovieString);
                                break;

                            case "character_b":

                                this.initCharacterPropsFunction ("b", characterGameObject, adjustMovieString);
                                break;

                            case "character_c":

                                this.initCharacterPropsFunction ("c", characterGameObject, adjustMovieString);
                                break;
                            }
                        }
                    } else {

                        //もし同じグッズならば通さない
                        if (!isSameGoodsBool) {

                            // With variants, one is picked at random. Unchanged goods skip the
                            // pick and keep the recorded variant.
                            adjustMovieString = pair.Value.name + "_" + goodsOptionString + "+r" + UnityEngine.Random.Range(0, adjustMoveIndex);
                            characterGameObject.GetComponent<Animator>().SetBool(adjustMovieString, true);

                            switch (pair.Key) {
                            case "character_a":

                                this.initCharacterPropsFunction ("a", characterGameObject, adjustMovieString);
                                break;

                            case "character_b":

                                this.initCharacterPropsFunction ("b", characterGameObject, adjustMovieString);
                                break;

                            case "character_c":

                                this.initCharacterPropsFunction ("c", characterGameObject, adjustMovieString);
                                break;
                            }
                        }
                    }

                    //上の位置のモーションがある場合
                    switch (pair.Key) {
                    case "character_a":

                        if (isSameGoodsBool) {

                            // For unchanged goods, the recorded motion and its prop are set again,
                            // and that motion is recorded once more.
                            characterGameObject.GetComponent<Animator>().SetBool(oldGoodsMoveAString, true);

                            this.initCharacterPropsFunction ("a", characterGameObject, oldGoodsMoveAString);

                            adjustMovieString = oldGoodsMoveAString;
                        }

                        // The motion and goods for this page are stored, so the next page can tell
                        // whether the goods changed.
                        oldGoodsMoveAString = adjustMovieString;
                        oldGoodsAString = this.getCharacterClassFunction(pair.Key).goods;
                        break;

                    case "character_b":

                        if (isSameGoodsBool) {

                            characterGameObject.GetComponent<Animator>().SetBool(oldGoodsMoveBString, true);

                            this.initCharacterPropsFunction ("b", characterGameObject, oldGoodsMoveBString);

                            adjustMovieString = oldGoodsMoveBString;
                        }

                        oldGoodsMoveBString = adjustMovieString;
                        oldGoodsBString = this.getCharacterClassFunction(pair.Key).goods;
                        break;

                    case "character_c":

                        if (isSameGoodsBool) {

                            characterGameObject.GetComponent<Animator>().SetBool(oldGoodsMoveCString, true);

                            this.initCharacterPropsFunction ("c", characterGameObject, oldGoodsMoveCString);

                            adjustMovieString = oldGoodsMoveCString;
                        }

                        oldGoodsMoveCString = adjustMovieString;
                        oldGoodsCString = this.getCharacterClassFunction(pair.Key).goods;
                        break;
                    }

                }else{

                    //ランダム数をチェック
                    int adjustMoveIndex = 0;
                    // Without a seat motion, variants of the goods name alone are counted instead.
                    while (adjustMoveList.Contains(pair.Value.name + "+r" + adjustMoveIndex))
                    {
                        adjustMoveIndex++;
                    }

                    string adjustMovieString = string.Empty;

                    if (adjustMoveIndex == 0) {

                        //もしgoodsのモーションがなく、かつSameGoodsならば通さない
                        if (!isSameGoodsBool) {

                            // The goods name itself is used as the motion bool when there are no
                            // variants.
                            adjustMovieString = pair.Value.name;
                            characterGameObject.GetComponent<Animator>().SetBool(adjustMovieString, true);

                            switch (pair.Key) {
                            case "character_a":

                                this.initCharacterPropsFunction ("a", characterGameObject, adjustMovieString);
                                break;

                            case "character_b":

                                this.initCharacterPropsFunction ("b", characterGameObject, adjustMovieString);
                                break;

                            case "character_c":

                                this.initCharacterPropsFunction ("c", characterGameObject, adjustMovieString);
                                break;
                            }
                        }
                    } else {

                        //もし同じグッズならば通さない
                        if (!isSameGoodsBool) {

                            // One of the goods-name variants is picked at random, unless the goods
                            // are unchanged.
                            adjustMovieString = pair.Value.name + "+r" + UnityEngine.Random.Range(0, adjustMoveIndex);
                            characterGameObject.GetComponent<Animator>().SetBool(adjustMovieString, true);

                            switch (pair.Key) {
                            case "character_a":

                                this.initCharacterPropsFunction ("a", characterGameObject, adjustMovieString);
                                break;

                            case "character_b":

                                this.initCharacterPropsFunction ("b", characterGameObject, adjustMovieString);
                                break;

                            case "character_c":

                                this.initCharacterPropsFunction ("c", characterGameObject, adjustMovieString);
                                break;
                            }
                        }
                    }

                    //上の位置のモーションがある場合
                    switch (pair.Key) {
                    case "character_a":

                        if (isSameGoodsBool) {

                            // This replays the stored motion, as in the seat-motion branch.
                            characterGameObject.GetComponent<Animator>().SetBool(oldGoodsMoveAString, true);

                            this.initCharacterPropsFunction ("a", characterGameObject, oldGoodsMoveAString);

                            adjustMovieString = oldGoodsMoveAString;
                        }

                        // The motion and goods are recorded here too, so the next page can compare
                        // them.
                        oldGoodsMoveAString = adjustMovieString;
                        oldGoodsAString = this.getCharacterClassFunction(pair.Key).goods;
                        break;

                    case "character_b":

                        if (isSameGoodsBool) {

                            characterGameObject.GetComponent<Animator>().SetBool(oldGoodsMoveBString, true);

                            this.initCharacterPropsFunction ("b", characterGameObject, oldGoodsMoveBString);

                            adjustMovieString = oldGoodsMoveBString;
                        }

                        oldGoodsMoveBString = adjustMovieString;
                        oldGoodsBString = this.getCharacterClassFunction(pair.Key).goods;
                        break;

                    case "character_c":

                        if (isSameGoodsBool) {

                            characterGameObject.GetComponent<Animator>().SetBool(oldGoodsMoveCString, true);

                            this.initCharacterPropsFunction ("c", characterGameObject, oldGoodsMoveCString);

                            adjustMovieString = oldGoodsMoveCString;
                        }

                        oldGoodsMoveCString = adjustMovieString;
                        oldGoodsCString = this.getCharacterClassFunction(pair.Key).goods;
                        break;
                    }
                }
            }

            //シーソーを裏返し
            if (pair.Value.name == "seesaw" && goodsOptionString == "1") {

                // Seat 1 of the seesaw turns the rider 180 degrees on the shared rotate_0 part.
                // Seat 0 uses 0 degrees.
                pair.Value.transform.Find("rotate_0").GetComponent<GoodsRotate>().hipsTransform = characterGameObject.transform.Find("metarig").Find("hips");
                pair.Value.transform.Find("rotate_0").GetComponent<GoodsRotate>().characterRotateY = 180;

            }else if (pair.Value.name == "seesaw" && goodsOptionString == "0") {

                // Seat 0 links to the same rotate_0 part without turning the rider.
                pair.Value.transform.Find("rotate_0").GetComponent<GoodsRotate>().hipsTransform = characterGameObject.transform.Find("metarig").Find("hips");
                pair.Value.transform.Find("rotate_0").GetComponent<GoodsRotate>().characterRotateY = 0;
            }

            //シーソーの場合毎回計算する（backを再度通過する必要もあるため）
            if (pair.Value.name == "seesaw") {
                
                // This block runs once for each seesaw entry in the dictionary. So with two
                // riders, both characters' toggles are queued twice.
                if (characterAGameObject != null && pageClass.character_a_setting.goods.IndexOf("seesaw") > -1) {

                    string[] adjustSeesawString = pageClass.character_a_setting.goods.Split (',');
                    // The bool is cleared now and set again one frame later, so the animator
                    // starts the seesaw motion over.
                    characterAGameObject.GetComponent<Animator>().SetBool("seesaw_" + adjustSeesawString[1], false);

                    //ちょっと遅らせて実行する
                    StartCoroutine (
                        DelaySeesawMethod (1, delegate() {
                            // This runs one frame later through DelaySeesawMethod and reads the
                            // character field at that time.
                            Debug.Log ("Delay seesaw call");
                            this.characterAGameObject.GetComponent<Animator> ().SetBool ("seesaw_" + adjustSeesawString [1], true);
                        })
                    );
                }

                if (characterBGameObject != null && pageClass.character_b_setting.goods.IndexOf("seesaw") > -1) {

                    string[] adjustSeesawString = pageClass.character_b_setting.goods.Split (',');
                    characterBGameObject.GetComponent<Animator>().SetBool("seesaw_" + adjustSeesawString[1], false);

                    //ちょっと遅らせて実行する
                    StartCoroutine (
                        DelaySeesawMethod (1, delegate() {
                            Debug.Log ("Delay seesaw call");
                            this.characterBGameObject.GetComponent<Animator> ().SetBool ("seesaw_" + adjustSeesawString [1], true);
                        })
                    );
                }

                if (characterCGameObject != null && pageClass.character_c_setting.goods.IndexOf("seesaw") > -1) {

                    string[] adjustSeesawString = pageClass.character_c_setting.goods.Split (',');
                    characterCGameObject.GetComponent<Animator>().SetBool("seesaw_" + adjustSeesawString[1], false);

                    //ちょっと遅らせて実行する
                    StartCoroutine (
                        DelaySeesawMethod (1, delegate() {
                            Debug.Log ("Delay seesaw call");
                            this.characterCGameObject.GetComponent<Animator> ().SetBool ("seesaw_" + adjustSeesawString [1], true);
                        })
                    );
                }
            }
        }
    }

    //遅延実行メソッド
    private IEnumerator DelaySeesawMethod(int delayFrameCount, Action action)
    {
        // This waits the given number of frames, one per yield of null, before calling the action.
        // For example, 1 waits a single frame.
        for (var i = 0; i < delayFrameCount; ++i)
        {
            yield return null;
        }
        action();
    }

    //キャラクターの追加
    private void addCharacterSingleModelFunction(int id, string key) {

        //現在登場しているかどうか
        bool isNowCharacterBool = false;

        //現在も登場していて、かつ再スポーンしているかどうか
        bool isNowAndRespawnCharacterBool = false;

        //既に表示されていたキャラクターを削除する
        if (id == 0) {

            // Only slot 0 is handled here. The flag means "don't destroy". An empty slot sets it,
            // but the second flag stays false, so the key is spawned below.
            if(this.characterAGameObject == null){

                isNowCharacterBool = true;

            //もし登場していて、かつ再スポーンしている場合
            }else if(key == this.characterAGameObject.name){

                // A model whose name equals the key is kept. The name was set to the key when it
                // was spawned.
                isNowCharacterBool = true;
                isNowAndRespawnCharacterBool = true;
            }

            // A different character in the slot is destroyed and the field cleared before any new
            // model is spawned.
            if (!isNowCharacterBool) {
                
                Destroy (this.characterAGameObject);
                this.characterAGameObject = null;
            }

        } else if (id == 1) {

            if(this.characterBGameObject == null){

                isNowCharacterBool = true;

                //もし登場していて、かつ再スポーンしている場合
            }else if(key == this.characterBGameObject.name){

                isNowCharacterBool = true;
                isNowAndRespawnCharacterBool = true;
            }

            if (!isNowCharacterBool) {

                Destroy (this.characterBGameObject);
                this.characterBGameObject = null;
            }
        } else if (id == 2) {

            if(this.characterCGameObject == null){

                isNowCharacterBool = true;

                //もし登場していて、かつ再スポーンしている場合
            }else if(key == this.characterCGameObject.name){

                isNowCharacterBool = true;
                isNowAndRespawnCharacterBool = true;
            }

            if (!isNowCharacterBool) {

                Destroy (this.characterCGameObject);
                this.characterCGameObject = null;
            }
        }

        //キャラクターが空白だったら登場できない
        if (key == "empty") {

            // "empty" never spawns. So after this call the slot is either null or still holds a
            // model whose name is "empty".
            isNowAndRespawnCharacterBool = true;
        }

        //初登場または再スポーンの場合はスポーンさせる
        if (!isNowAndRespawnCharacterBool) {

            // The model path comes from the localization term "cat_<key>/model". A blank or
            // missing term falls back to "custom/<key>".
            string modelResourceString = I2.Loc.ScriptLocalization.Get("cat_" + key + "/model");

            if (modelResourceString == string.Empty || modelResourceString == null) {

                // For example, key "k" without a term loads Prefabs/cat/custom/k.
                modelResourceString = "custom/" + key;
            }

            // Instantiate needs the prefab to exist at Prefabs/cat/<path>.
            GameObject adjustGameObject = Instantiate(Resources.Load("Prefabs/cat/" + modelResourceString)) as GameObject;

            adjustGameObject.transform.localScale = new Vector3 (1, 1, 1);
            // The name is set to the key because later calls compare it to decide whether to reuse
            // the model.
            adjustGameObject.name = key;
            // The model is parented to the character panel and placed at its origin.
            // characterPositionOnGoodsFunction moves it afterwards.
            adjustGameObject.transform.parent = this.characterPanelGameObject.transform;
            adjustGameObject.transform.localPosition = new Vector3(0, 0, 0);

            //スポーンさせ、即動くグッズを付与しておく
            if (id == 0) {

                this.characterAGameObject = adjustGameObject;

            } else if (id == 1) {

                this.characterBGameObject = adjustGameObject;

            } else if (id == 2) {

                this.characterCGameObject = adjustGameObject;
            }

            //普通のテクスチャを表示
            this.changeCharacterTextureFunction (adjustGameObject, key);

            // A full set of props is attached to the right hand. initCharacterPropsFunction then
            // shows at most one of them.
            Transform adjustPropsTransform = adjustGameObject.transform.Find("metarig").Find("hips").Find("spine").Find("chest").Find("shoulder_R").Find("upper_arm_R").Find("forearm_R").Find("hand_R");

            //グッズを全て取っておく
            GameObject propsGameObject = (GameObject)Instantiate(Resources.Load("Prefabs/props/props"));
            // The name "props" is what initCharacterPropsFunction looks up under the hand.
            propsGameObject.name = "props";
            propsGameObject.transform.parent = adjustPropsTransform;

            propsGameObject.transform.localScale = new Vector3(1, 1, 1);
            propsGameObject.transform.localPosition = new Vector3(0, 0, 0);
            propsGameObject.transform.localEulerAngles = new Vector3(0, 0, 0);
        }
    }

    //キャラクターのテクスチャ変更
    private void changeCharacterTextureFunction(GameObject mainPrefab, string key = "", string texture = "default") {

        // An empty texture means "default", so the face texture is loaded as
        // Textures/cat/<key>/face_default.
        string adjustTexturString = (texture == string.Empty) ? "default" : texture;

        foreach (Transform children in mainPrefab.transform)
        { 
            // Only the model's direct children are checked. Renderers deeper in the hierarchy keep
            // their textures.
            if (children.GetComponent<Renderer>() != null) {

                // Renderer.materials returns this renderer's own material instances, so a texture
                // change touches only this model.
                Material[] mats = children.GetComponent<Renderer>().materials;

                for(int i=0; i<mats.Length; i++){

                    if(mats[i].name.IndexOf("body") != -1){

                        // Renaming to "body" keeps the name test working on later calls. The body
                        // texture is loaded as Textures/cat/<key>/body.
                        mats[i].name = "body";
                        mats[i].mainTexture = (Texture2D)Resources.Load("Textures/cat/" + key + "/body");

                    }else if(mats[i].name.IndexOf("face") != -1){

                        mats[i].name = "face";
                        // A face change loads "face_<texture>" from the character's folder and
                        // leaves the body texture as it is.
                        mats[i].mainTexture = (Texture2D)Resources.Load("Textures/cat/" + key + "/face_" + adjustTexturString);
                    }
                }
            }
        }
    }

    //クラスを返す
    private Singleton.CharacterClass getCharacterClassFunction(string character) {
        // Missing settings are created on pageClass itself, so later callers reading the same page
        // don't see null. Any other key gets a throwaway object.
        switch (character) {

        case "character_a":

            if (pageClass.character_a_setting == null) {

                pageClass.character_a_setting = new Singleton.CharacterClass ();
            }

            return pageClass.character_a_setting;

        case "character_b":

            if (pageClass.character_b_setting == null) {

                pageClass.character_b_setting = new Singleton.CharacterClass ();
            }

            return pageClass.character_b_setting;

        case "character_c":

            if (pageClass.character_c_setting == null) {

                pageClass.character_c_setting = new Singleton.CharacterClass ();
            }

            return pageClass.character_c_setting;

        }

        // An unknown key returns a new setting that is not stored anywhere.
        return new Singleton.CharacterClass();
    }

    //エフェクト発動
    void runEffectFunction(string key) {

        // Starts the named effect, then shows the effect child with the same name and hides the
        // rest. The two fades also call back into talkFunction and later lift the cover.
        Vector3 rotateAddVector3 = new Vector3(0, 0, 0);

        // Only the shakes and the two fades have tween logic. Other names only select an effect
        // child below.
        switch (key) {
        case "shake_0":

            //揺らし
            iTween.Stop (mainCameraGameObject, "value");
            // shake_0 swings the field of view between 60 and 54, six steps of 0.1 seconds each,
            // ending at 60 after 0.6 seconds.
            iTween.ValueTo(mainCameraGameObject, iTween.Hash("from", 60, "to", 54, "easeType", "easeOutQuad", "delay", 0f, "time", 0.1f , "onupdate", "UpdateZoomHandler", "onupdatetarget", this.gameObject));
            iTween.ValueTo(mainCameraGameObject, iTween.Hash("from", 54, "to", 60, "easeType", "easeOutQuad", "delay", 0.1f, "time", 0.1f , "onupdate", "UpdateZoomHandler", "onupdatetarget", this.gameObject));
            iTween.ValueTo(mainCameraGameObject, iTween.Hash("from", 60, "to", 54, "easeType", "easeOutQuad", "delay", 0.2f, "time", 0.1f , "onupdate", "UpdateZoomHandler", "onupdatetarget", this.gameObject));
            iTween.ValueTo(mainCameraGameObject, iTween.Hash("from", 54, "to", 60, "easeType", "easeOutQuad", "delay", 0.3f, "time", 0.1f , "onupdate", "UpdateZoomHandler", "onupdatetarget", this.gameObject));
            iTween.ValueTo(mainCameraGameObject, iTween.Hash("from", 60, "to", 54, "easeType", "easeOutQuad", "delay", 0.4f, "time", 0.1f , "onupdate", "UpdateZoomHandler", "onupdatetarget", this.gameObject));
            // This last step returns the field of view to 60, matching the start.
            iTween.ValueTo(mainCameraGameObject, iTween.Hash("from", 54, "to", 60, "easeType", "easeOutQuad", "delay", 0.5f, "time", 0.1f , "onupdate", "UpdateZoomHandler", "onupdatetarget", this.gameObject));
            break;
        case "shake_1":

            //揺らし
            iTween.Stop (mainCameraGameObject, "rotate");
            // shake_1 swings the camera's yaw between 6 and -6 and settles at 0 by 0.3 seconds.
            iTween.RotateTo(mainCameraGameObject, iTween.Hash("y", 6, "easeType", "linear", "delay", 0f, "time", 0.03f ,"isLocal", true));
            iTween.RotateTo(mainCameraGameObject, iTween.Hash("y", -6, "easeType", "linear", "delay", 0.03f, "time", 0.06f ,"isLocal", true));
            iTween.RotateTo(mainCameraGameObject, iTween.Hash("y", 6, "easeType", "linear", "delay", 0.09f, "time", 0.06f ,"isLocal", true));
            iTween.RotateTo(mainCameraGameObject, iTween.Hash("y", -6, "easeType", "linear", "delay", 0.15f, "time", 0.06f ,"isLocal", true));
            iTween.RotateTo(mainCameraGameObject, iTween.Hash("y", 6, "easeType", "linear", "delay", 0.21f, "time", 0.06f ,"isLocal", true));
            // This final step returns the yaw to 0 at 0.3 seconds.
            iTween.RotateTo(mainCameraGameObject, iTween.Hash("y", 0, "easeType", "linear", "delay", 0.27f, "time", 0.03f ,"isLocal", true));
            break;

        case "black_out_in":

            // Fade to black over 0.5 seconds, then fade back from 0.5 to 1.0 seconds. At 0.5
            // seconds effectEnd1Function draws the page. talkFunction's own 0.3 second unlock
            // lifts the cover at about 0.8 seconds, and effectEnd2Function hides the overlay at
            // 1.0 second.
            coverGameObject.SetActive (true);
            //黒フィルムイン
            iTween.Stop (colorOutInImage.gameObject, "value");
            colorOutInImage.gameObject.SetActive(true);
            // The first tween's oncomplete fires when the overlay is fully opaque, so the page is
            // swapped while hidden.
            iTween.ValueTo(colorOutInImage.gameObject, iTween.Hash("from", new Color(0.0f, 0.0f, 0.0f, 0.0f), "to", new Color(0.0f, 0.0f, 0.0f, 1.0f), "easeType", "easeOutQuad", "time", 0.5f ,"onupdate", "UpdateColorHandler", "onupdatetarget", this.gameObject, "oncompletetarget", this.gameObject, "oncomplete", "effectEnd1Function"));
            // The reverse fade is queued with a 0.5 second delay instead of being started from the
            // callback.
            iTween.ValueTo(colorOutInImage.gameObject, iTween.Hash("from", new Color(0.0f, 0.0f, 0.0f, 1.0f), "to", new Color(0.0f, 0.0f, 0.0f, 0.0f), "easeType", "easeInQuad", "delay", 0.5f, "time", 0.5f , "onupdate", "UpdateColorHandler", "onupdatetarget", this.gameObject, "oncompletetarget", this.gameObject, "oncomplete", "effectEnd2Function"));
            break;
        case "white_out_in":

            coverGameObject.SetActive (true);
            //白フィルムイン
            iTween.Stop (colorOutInImage.gameObject, "value");
            colorOutInImage.gameObject.SetActive(true);
            iTween.ValueTo(colorOutInImage.gameObject, iTween.Hash("from", new Color(1.0f, 1.0f, 1.0f, 0.0f), "to", new Color(1.0f, 1.0f, 1.0f, 1.0f), "easeType", "easeOutQuad", "time", 0.5f ,"onupdate", "UpdateColorHandler", "onupdatetarget", this.gameObject, "oncompletetarget", this.gameObject, "oncomplete", "effectEnd1Function"));
            iTween.ValueTo(colorOutInImage.gameObject, iTween.Hash("from", new Color(1.0f, 1.0f, 1.0f, 1.0f), "to", new Color(1.0f, 1.0f, 1.0f, 0.0f), "easeType", "easeInQuad", "delay", 0.5f, "time", 0.5f , "onupdate", "UpdateColorHandler", "onupdatetarget", this.gameObject, "oncompletetarget", this.gameObject, "oncomplete", "effectEnd2Function"));
            break;

        case "kirakira":
            
            // "kirakira" has no tween. It only shows its effect child.
            break;
        }

        // The effect child with this name is shown and every other child is hidden, so at most one
        // effect is visible.
        foreach (Transform children in characterPanelGameObject.transform.Find("effect"))
        { 
            if (children.gameObject.name == key) {

                children.gameObject.SetActive (true);

            } else {

                children.gameObject.SetActive (false);
            }
        }
    }

    //エフェクト終了１
    void effectEnd1Function() {

        // Runs when the fade is fully covering the screen. It draws the page that
        // talkCheckFunction held back.
        talkFunction(false);
    }

    //エフェクト終了２
    void effectEnd2Function() {

        // Runs after the fade back out. It hides the overlay and lifts the input cover.
        colorOutInImage.gameObject.SetActive(false);
        coverGameObject.SetActive (false);
    }

    // Update のたびに呼ばれる
    void UpdateColorHandler(Color color)
    {
        // iTween calls this on every tween step with the interpolated color.
        colorOutInImage.GetComponent<Image> ().color = color;
    }

    // Update のたびに呼ばれる
    void UpdateZoomHandler(float zoom)
    {
        // Drives shake_0: each step writes the tweened value into the main camera's field of view.
        mainCameraGameObject.GetComponent<Camera>().fieldOfView = zoom;
    }

    // Update のたびに呼ばれる
    void UpdateTitleColorHandler(Color color)
    {
        // Fades the title panel's background color, including its alpha.
        titlePanelGameObject.GetComponent<Image> ().color = color;
    }

    // Update のたびに呼ばれる
    void UpdateTitleTextColorHandler(Color color)
    {
        // Both title texts get the same tweened color, so they fade together.
        titlePanelGameObject.transform.Find("titleText").GetComponent<Text> ().color = color;
        titlePanelGameObject.transform.Find("nameText").GetComponent<Text> ().color = color;
    }

    //テキストリプレイスタグ
    private string translateTextTagFunction(string s) {

        // Every "[name]" in the text is replaced with the player's name. Text without the tag
        // comes back unchanged.
        return s.Replace ("[name]", Singleton.playerNameString);
    }

    //吹き出し初期化
    private void initFukidashiGraphicFunction(GameObject fukidashi, Singleton.CharacterClass cc, Singleton.TextClass tc, bool maxSize = false) {

        // Builds one bubble. The style comes from the character setting and the text style from
        // the text setting. Width follows the text, clamped to between 80 and 330. The last step
        // is a pop-in scale tween.
        fukidashi.SetActive(true);

        //グラフィックをリセット
        foreach (Transform children in fukidashi.transform.Find("loopPanel"))
        {
            // Tiles from the bubble's previous build are removed, at the end of the frame, before
            // new ones are made.
            Destroy(children.gameObject);
        }

        //Text
        Text adjustText = fukidashi.transform.Find("Text").GetComponent<Text>();

        //テキストスタイルを設定
        changeTextStyleFunction(adjustText, tc);

        // A style outside the six handled below leaves the images as they were and a bubble width
        // of 0.
        string adjustFukidashiString = cc.fukidashi;

        // The width is measured after the style is applied, because font size and style change
        // preferredWidth.
        float adjustFukidashiWidth = adjustText.preferredWidth;
        if (adjustFukidashiWidth < 80) {

            adjustFukidashiWidth = 80;
        }

        // maxSize forces the widest bubble whatever the text length.
        if(adjustFukidashiWidth > 330 || maxSize) {

            adjustFukidashiWidth = 330;
        }

        //ループ数
        int loopInt = 1;

        //グラフィックサイズ
        float adjustGraphicSize = 0;

        // "cry" and "cloud" are tiled: repeated middle pieces plus left and right caps. The single
        // image is hidden.
        if (adjustFukidashiString == "cry" || adjustFukidashiString == "cloud") {

            fukidashi.transform.Find("singleImage").gameObject.SetActive(false);
            fukidashi.transform.Find("leftImage").gameObject.SetActive(true);
            fukidashi.transform.Find("rightImage").gameObject.SetActive(true);

            fukidashi.transform.Find("leftImage").GetComponent<SVGImage> ().vectorGraphics =(SVGAsset)Resources.Load("SVG/fukidashi/" + adjustFukidashiString + "_side");
            fukidashi.transform.Find("rightImage").GetComponent<SVGImage> ().vectorGraphics =(SVGAsset)Resources.Load("SVG/fukidashi/" + adjustFukidashiString + "_side");

            float adjustGraphicSpaceSize = 0;
            float adjustSideWidth = 0;
            float adjustSideHeight = 0;

            // Holds the tile size, which is 32 by 56 for "cry" and 20 by 70 for "cloud".
            Vector2 adjustWidthHeight = new Vector2(32, 56);

            if (adjustFukidashiString == "cry") {

                // For example, a 100-wide text gives ceil(100 / 32) = 4 tiles, spanning 128. With
                // two 14-wide caps the bubble is 156 wide.
                loopInt = Mathf.CeilToInt(adjustFukidashiWidth / 32);
                adjustSideWidth = 14f;
                adjustSideHeight = 56;
                adjustWidthHeight = new Vector2(32, 56);

            }else if (adjustFukidashiString == "cloud") {

                // For example, a width of 100 gives ceil(80 / 20) = 4 tiles, spanning 80. With two
                // 30-wide caps the total is 140. The minimum width of 80 gives 3 tiles.
                loopInt = Mathf.CeilToInt((adjustFukidashiWidth - 20) / 20);
                adjustSideWidth = 30f;
                adjustSideHeight = 70;
                adjustWidthHeight = new Vector2(20, 70);
            }

            // Tiles are laid out from x = 0 to the right, each placed at the running total of the
            // widths before it.
            for (int i = 0; i < loopInt; i++) {

                GameObject adjustFukidashiLoopGameObject = Instantiate(Resources.Load("Prefabs/IndexScene/fukidashiLoop")) as GameObject;

                adjustFukidashiLoopGameObject.transform.parent = fukidashi.transform.Find("loopPanel");

                adjustFukidashiLoopGameObject.GetComponent<SVGImage> ().vectorGraphics =(SVGAsset)Resources.Load("SVG/fukidashi/" + adjustFukidashiString);

                adjustFukidashiLoopGameObject.transform.localScale = new Vector3(1, 1, 1);

                // Each tile sits at the running x offset, so the tiles touch without gaps.
                adjustFukidashiLoopGameObject.transform.localPosition = new Vector3(adjustGraphicSpaceSize, 0, 0);

                adjustFukidashiLoopGameObject.GetComponent<RectTransform>().sizeDelta = adjustWidthHeight;

                adjustGraphicSpaceSize += adjustWidthHeight.x;
            }
        
            // The tile row is moved left by half its span, which centers it on the bubble.
            fukidashi.transform.Find("loopPanel").localPosition = new Vector3(-adjustGraphicSpaceSize / 2, fukidashi.transform.Find("loopPanel").localPosition.y, fukidashi.transform.Find("loopPanel").localPosition.z);

            // Both caps take the style's size: 14 by 56 for "cry" and 30 by 70 for "cloud".
            fukidashi.transform.Find("leftImage").GetComponent<RectTransform>().sizeDelta = new Vector2(adjustSideWidth, adjustSideHeight);
            fukidashi.transform.Find("rightImage").GetComponent<RectTransform>().sizeDelta = new Vector2(adjustSideWidth, adjustSideHeight);

            // The caps sit at minus and plus half the span, at the ends of the tile row.
            fukidashi.transform.Find("leftImage").transform.localPosition = new Vector3(-adjustGraphicSpaceSize / 2, fukidashi.transform.Find("leftImage").transform.localPosition.y, fukidashi.transform.Find("leftImage").transform.localPosition.z);
            fukidashi.transform.Find("rightImage").transform.localPosition = new Vector3(adjustGraphicSpaceSize / 2, fukidashi.transform.Find("rightImage").transform.localPosition.y, fukidashi.transform.Find("rightImage").transform.localPosition.z);

            // The total width is the tile span plus both caps. It sets the bubble's size below.
            adjustGraphicSize = adjustGraphicSpaceSize + adjustSideWidth + adjustSideWidth;

        } else if (adjustFukidashiString == "surprise" || adjustFukidashiString == "default" || adjustFukidashiString == "imagination" || adjustFukidashiString == "mecha") {

            // Single-image styles stretch one SVG to the text width. The side caps are off unless
            // the style is "surprise".
            fukidashi.transform.Find("singleImage").gameObject.SetActive(true);
            fukidashi.transform.Find("leftImage").gameObject.SetActive(false);
            fukidashi.transform.Find("rightImage").gameObject.SetActive(false);

            GameObject singleImageGameObject = fukidashi.transform.Find("singleImage").gameObject;
            singleImageGameObject.GetComponent<SVGImage> ().vectorGraphics =(SVGAsset)Resources.Load("SVG/fukidashi/" + adjustFukidashiString);

            if (adjustFukidashiString == "surprise") {

                // "surprise" adds 16 to the width and the other three add 24. For example, a width
                // of 200 gives 216 or 224.
                singleImageGameObject.GetComponent<RectTransform> ().sizeDelta = new Vector2 (adjustFukidashiWidth + 16, 50);

                adjustGraphicSize = adjustFukidashiWidth + 16;

            } else {

                // "default", "imagination" and "mecha" pad the text width by 24.
                singleImageGameObject.GetComponent<RectTransform> ().sizeDelta = new Vector2 (adjustFukidashiWidth + 24, 50);

                adjustGraphicSize = adjustFukidashiWidth + 24;
            }


            // "surprise" also shows 32 by 64 side pieces, placed 12 inside each edge. They add 40
            // to the total, so a width of 200 gives 256.
            if (adjustFukidashiString == "surprise") {

                fukidashi.transform.Find("leftImage").gameObject.SetActive(true);
                fukidashi.transform.Find("rightImage").gameObject.SetActive(true);

                fukidashi.transform.Find ("leftImage").GetComponent<SVGImage> ().vectorGraphics = (SVGAsset)Resources.Load ("SVG/fukidashi/" + adjustFukidashiString + "_side");
                fukidashi.transform.Find ("rightImage").GetComponent<SVGImage> ().vectorGraphics = (SVGAsset)Resources.Load ("SVG/fukidashi/" + adjustFukidashiString + "_side");

                fukidashi.transform.Find ("leftImage").GetComponent<RectTransform> ().sizeDelta = new Vector2 (32, 64);
                fukidashi.transform.Find ("rightImage").GetComponent<RectTransform> ().sizeDelta = new Vector2 (32, 64);

                // For example, a width of 200 puts the left side at -96 and the right side at 96.
                fukidashi.transform.Find ("leftImage").transform.localPosition = new Vector3 (-(adjustFukidashiWidth + 16) / 2 + 12, fukidashi.transform.Find("leftImage").transform.localPosition.y, fukidashi.transform.Find("leftImage").transform.localPosition.z);
                fukidashi.transform.Find ("rightImage").transform.localPosition = new Vector3 ((adjustFukidashiWidth + 16) / 2 - 12, fukidashi.transform.Find ("rightImage").transform.localPosition.y, fukidashi.transform.Find ("rightImage").transform.localPosition.z);

                // This replaces the width set above, so the side pieces are included in the
                // bubble's size.
                adjustGraphicSize = adjustFukidashiWidth + 16 + 40;
            }
        }

        // The bubble's own rect gets the computed width at a fixed height of 50.
        // changeFukidashiPositionFunction reads this width for overlap tests.
        fukidashi.GetComponent<RectTransform>().sizeDelta = new Vector2(adjustGraphicSize, 50);

        //とげ
        string adjustToge = adjustFukidashiString;

        // "default", "surprise" and "mecha" share the "normal" tail. The others load a tail named
        // after their style.
        if (adjustFukidashiString == "default" || adjustFukidashiString == "surprise" || adjustFukidashiString == "mecha") {

            adjustToge = "normal";
            fukidashi.transform.Find("togeImage").localPosition = new Vector3(fukidashi.transform.Find("togeImage").localPosition.x, -9, fukidashi.transform.Find("togeImage").localPosition.z);
            fukidashi.transform.Find("togeImage").GetComponent<RectTransform> ().sizeDelta = new Vector2 (22, 20);
        }

        // The "cry" tail moves 2 units depending on whether the tile count is odd or even: y = -7
        // for odd and -9 for even.
        if (adjustFukidashiString == "cry") {

            fukidashi.transform.Find ("togeImage").GetComponent<RectTransform> ().sizeDelta = new Vector2 (12, 20);

            // For example, 4 tiles is even, which gives y = -9, and 3 tiles gives -7.
            if (loopInt % 2 == 1) {

                fukidashi.transform.Find ("togeImage").localPosition = new Vector3 (fukidashi.transform.Find ("togeImage").localPosition.x, -7, fukidashi.transform.Find ("togeImage").localPosition.z);

            } else {

                fukidashi.transform.Find("togeImage").localPosition = new Vector3(fukidashi.transform.Find("togeImage").localPosition.x, -9, fukidashi.transform.Find("togeImage").localPosition.z);
            }

        }else if (adjustFukidashiString == "cloud") {

            // "cloud" uses a narrow 8-wide tail placed at y = -16.
            fukidashi.transform.Find ("togeImage").GetComponent<RectTransform> ().sizeDelta = new Vector2 (8, 20);
            fukidashi.transform.Find("togeImage").localPosition = new Vector3(fukidashi.transform.Find("togeImage").localPosition.x, -16, fukidashi.transform.Find("togeImage").localPosition.z);

        }else if (adjustFukidashiString == "imagination") {

            // "imagination" uses a 16-wide tail at y = -13.
            fukidashi.transform.Find ("togeImage").GetComponent<RectTransform> ().sizeDelta = new Vector2 (16, 20);
            fukidashi.transform.Find("togeImage").localPosition = new Vector3(fukidashi.transform.Find("togeImage").localPosition.x, -13, fukidashi.transform.Find("togeImage").localPosition.z);
        }

        // The tail SVG is loaded as SVG/fukidashi/<tail>_toge.
        fukidashi.transform.Find("togeImage").GetComponent<SVGImage> ().vectorGraphics = (SVGAsset)Resources.Load("SVG/fukidashi/" + adjustToge + "_toge");

        //吹き出し位置を変更
        changeFukidashiPositionFunction(fukidashi);

        //アニメーションをかける
        fukidashi.transform.localScale =  new Vector3 (0, 0, 0);
        // The bubble pops from zero scale to full scale with an overshooting ease over 0.2
        // seconds.
        iTween.ScaleTo(fukidashi, iTween.Hash("x", 1f, "y", 1f, "z", 1f, "easeType", "easeOutBack", "delay", 0f, "time", 0.2f, "isLocal", true));
    }

    //テキストスタイルを変更
    private void changeTextStyleFunction(Text t, Singleton.TextClass tc) {
        
        // Null text settings reset the text to defaults: normal style, size 13, and the default
        // color.
        if (tc != null) {

            // Bold and italic together use the combined style. Otherwise each flag alone applies,
            // or Normal.
            if (tc.bold == true && tc.italic == true) {

                t.fontStyle = FontStyle.BoldAndItalic;

            } else if (tc.bold == true) {

                t.fontStyle = FontStyle.Bold;

            } else if (tc.italic == true) {

                t.fontStyle = FontStyle.Italic;

            }else{

                t.fontStyle = FontStyle.Normal;
            }

            // Size 0 means the default of 13. Any other value is used as it is.
            if (tc.size == 0) {

                t.fontSize = this.defaultFontSizeInt;

            }else{

                t.fontSize = tc.size;
            }

            //色を変更する
            string adjustTextColorString = tc.color;
            // Only an empty color falls back to the default. An invalid color name falls through
            // to the gray below.
            if (adjustTextColorString == string.Empty) {

                adjustTextColorString = this.defaultFontColorString;
            }

            Color adjustTextColor;

            //カラーエラー回避
            if (ColorUtility.TryParseHtmlString(adjustTextColorString, out adjustTextColor)) {

                t.color = adjustTextColor;

            }else{

                // An unparseable color gives gray, 119/255 on each channel, the same as the
                // default "#777777".
                t.color = new Color(119f/255f, 119f/255f, 119f/255f);
            }

        } else {

            // With no settings, style and size are reset to their defaults and the default color
            // is parsed.
            t.fontStyle = FontStyle.Normal;
            t.fontSize = this.defaultFontSizeInt;

            //色を変更する
            Color adjustTextColor;

            //カラーエラー回避
            if (ColorUtility.TryParseHtmlString(this.defaultFontColorString, out adjustTextColor)) {

                t.color = adjustTextColor;

            }else{

                t.color = new Color(119f/255f, 119f/255f, 119f/255f);
            } 
        }

    }

    //吹き出し位置を変更
    void changeFukidashiPositionFunction(GameObject fukidashi) {

        //CharacterGameObject
        GameObject characterGameObject = characterAGameObject;

        // An unknown bubble name falls back to character A, the initial value.
        switch (fukidashi.name) {
        case "character_a":

            characterGameObject = characterAGameObject;

            break;
        case "character_b":

            characterGameObject = characterBGameObject;

            break;
        case "character_c":

            characterGameObject = characterCGameObject;

            break;
        }
            
        //パネルの位置をキャラに合わせる
        if (characterGameObject != null) {

            // A missing character leaves the bubble's x unchanged. Stacking still runs below.
            Vector2 pos = Vector2.zero;

            // The main camera projects to screen space and the UI camera converts back into the
            // canvas.
            Camera adjustUICameraComponent = uiCameraGameObject.GetComponent<Camera>();
            Camera adjustCameraComponent = mainCameraGameObject.GetComponent<Camera>();

            RectTransform adjustRectTransform = canvas.GetComponent<RectTransform> ();
            // The character's world position is projected to a screen point by the main camera.
            Vector2 adjustWorldToScreenPoint = RectTransformUtility.WorldToScreenPoint (adjustCameraComponent, characterGameObject.transform.position);

            // The screen point is mapped into the canvas rect through the UI camera, giving a
            // canvas-local position.
            RectTransformUtility.ScreenPointToLocalPointInRectangle (adjustRectTransform, adjustWorldToScreenPoint, adjustUICameraComponent, out pos);

            float panelX = pos.x;
            float panelY = pos.y;
            // Only x follows the character. y is set to 0 here and the stacking below raises it
            // when bubbles overlap.
            fukidashi.transform.localPosition = new Vector2(panelX, 0);
        }

        //距離を図る
        Dictionary<string, float> characterDictionary = new Dictionary<string, float>();

        // Absent characters get tiny distinct distances, so sorting stays stable: absent C comes
        // before absent B, which comes before absent A.
        float characterADistance = 0.0002f;
        float characterBDistance = 0.0001f;
        float characterCDistance = 0;

        if (characterAGameObject != null) {

            characterADistance = Vector3.Distance (characterAGameObject.transform.position, mainCameraGameObject.transform.position);
        }

        if (characterBGameObject != null) {

            characterBDistance = Vector3.Distance (characterBGameObject.transform.position, mainCameraGameObject.transform.position);
        }

        if (characterCGameObject != null) {
            
            characterCDistance = Vector3.Distance (characterCGameObject.transform.position, mainCameraGameObject.transform.position);
        }

        // Characters that are present use their real distance to the camera, so the nearest sorts
        // first.
        characterDictionary.Add("character_a", characterADistance);
        characterDictionary.Add("character_b", characterBDistance);
        characterDictionary.Add("character_c", characterCDistance);

        //距離の近い順に並べる
        var characterDistance = characterDictionary.OrderBy(x => x.Value);

        //移動値をセットし、近いキャラクターは前に表示されるようにする
        int sortIndex = 0;
        int count = 0;

        // The three bubble panels are found by name under the text panel and used for the overlap
        // tests.
        GameObject characterATextPanelGameObject = this.characterTextPanelGameObject.transform.Find("character_a").gameObject;
        GameObject characterBTextPanelGameObject = this.characterTextPanelGameObject.transform.Find("character_b").gameObject;
        GameObject characterCTextPanelGameObject = this.characterTextPanelGameObject.transform.Find("character_c").gameObject;

        //適用の数をカウントする
        if(characterATextPanelGameObject.activeSelf){
            // Only active bubbles count. This count chooses among the one, two and three bubble
            // layouts.
            count++;
        }

        if(characterBTextPanelGameObject.activeSelf){
            count++;
        }
            
        if(characterCTextPanelGameObject.activeSelf){
            count++;
        }

        //位置を仕組みに当てはめて調整する
        int overlapInt = 0;

        //User位置
        float userPositionX = characterATextPanelGameObject.transform.localPosition.x;

        //左端、右端
        float userPositionLeft = userPositionX - characterATextPanelGameObject.GetComponent<RectTransform>().sizeDelta.x / 2.0f;
        // Each bubble's edges are its x plus or minus half its rect width. The variable names
        // user, cat and cat2 stand for A, B and C.
        float userPositionRight = userPositionX + characterATextPanelGameObject.GetComponent<RectTransform>().sizeDelta.x / 2.0f;

        //Cat位置
        float catPositionX = characterBTextPanelGameObject.transform.localPosition.x;

        //左端、右端
        float catPositionLeft = catPositionX - characterBTextPanelGameObject.GetComponent<RectTransform>().sizeDelta.x / 2.0f;
        // B's left and right edges are computed the same way from its width.
        float catPositionRight = catPositionX + characterBTextPanelGameObject.GetComponent<RectTransform>().sizeDelta.x / 2.0f;

        //Cat位置
        float cat2PositionX = characterCTextPanelGameObject.transform.localPosition.x;

        //左端、右端
        float cat2PositionLeft = cat2PositionX - characterCTextPanelGameObject.GetComponent<RectTransform>().sizeDelta.x / 2.0f;
        float cat2PositionRight = cat2PositionX + characterCTextPanelGameObject.GetComponent<RectTransform>().sizeDelta.x / 2.0f;

        //Aが他と被っているか
        bool isAbreak = false;

        //Bが他と被っているか
        bool isBbreak = false;

        //Cが他と被っているか
        bool isCbreak = false;

        //AとBが被っているか
        if(((userPositionX < catPositionX && userPositionRight > catPositionLeft) || (userPositionX > catPositionX && userPositionLeft < catPositionRight)) &&
            characterATextPanelGameObject.activeSelf && characterBTextPanelGameObject.activeSelf){

            // Two bubbles overlap when their edges cross. For example, A at x = 0 and width 200
            // has its right edge at 100; B at x = 150 and width 120 has its left edge at 90, so
            // they overlap. Both must be active.
            overlapInt++;
            isAbreak = true;
            isBbreak = true;
        }

        //AとCが被っているか
        if(((userPositionX > cat2PositionX && userPositionLeft < cat2PositionRight) || (userPositionX < cat2PositionX && userPositionRight > cat2PositionLeft)) &&
            characterATextPanelGameObject.activeSelf && characterCTextPanelGameObject.activeSelf){

            // The A and C test uses the same edge rule. Each overlap adds to the count and marks
            // both bubbles.
            overlapInt++;
            isAbreak = true;
            isCbreak = true;
        }

        //BとCが被っているか
        if(((catPositionX < cat2PositionX && catPositionRight > cat2PositionLeft) || (catPositionX > cat2PositionX && catPositionLeft < cat2PositionRight)) &&
            characterBTextPanelGameObject.activeSelf && characterCTextPanelGameObject.activeSelf){

            // The B and C test completes the three pairs. The overlap count can reach 3.
            overlapInt++;
            isBbreak = true;
            isCbreak = true;
        }

        // Bubbles are handled nearest first. Each active one moves to sibling index 0, so farther
        // bubbles end up lower in the order and the nearest is drawn on top.
        foreach (KeyValuePair<string, float> pair in characterDistance)
        {
            // The pair's key names the bubble panel under the text panel.
            Transform adjustTransform = characterTextPanelGameObject.transform.Find(pair.Key);

            // Inactive bubbles are skipped and don't advance the stacking index.
            if (adjustTransform.gameObject.activeSelf) {

                //SiblingIndexを調整
                adjustTransform.SetSiblingIndex(0);

                //画面にキャラが1人の場合
                if (count == 1) {

                    // A single bubble sits at y = 0.
                    adjustTransform.localPosition = new Vector2(adjustTransform.localPosition.x, 0);

                //画面にキャラが2人いる場合
                } else if (count == 2) {

                    if (overlapInt == 1) {

                        // With two overlapping bubbles, y = 50 times the stacking index. The
                        // nearest stays at 0 and the other rises to 50.
                        adjustTransform.localPosition = new Vector2(adjustTransform.localPosition.x, -50 + 50 * sortIndex + 50);

                    }else{

                        // Two bubbles that don't overlap both stay at y = 0.
                        adjustTransform.localPosition = new Vector2(adjustTransform.localPosition.x, 0);
                    }

                //画面にキャラが3人いる場合
                }else if (count == 3) {

                    // With three bubbles, two or more overlaps lift every marked bubble.
                    if (overlapInt >= 2) {

                        if ((isAbreak && pair.Key == "character_a") || (isBbreak && pair.Key == "character_b") || (isCbreak && pair.Key == "character_c")) {

                            // Here y = 50 times the index minus 30. So marked bubbles step through
                            // -30, 20 and 70 from nearest to farthest; unmarked ones stay at 0.
                            adjustTransform.localPosition = new Vector2(adjustTransform.localPosition.x, -100 + 50 * sortIndex + 50 + 20);

                        }else{

                            adjustTransform.localPosition = new Vector2(adjustTransform.localPosition.x, 0);
                        }

                    } else {

                        if (overlapInt == 1) {

                            if ((isAbreak && pair.Key == "character_a") || (isBbreak && pair.Key == "character_b") || (isCbreak && pair.Key == "character_c")) {

                                // With a single overlap among three, the overlapping pair sits at
                                // 0 and 50 and the third stays at 0.
                                adjustTransform.localPosition = new Vector2(adjustTransform.localPosition.x, -50 + 50 * sortIndex + 50);

                            }else{

                                adjustTransform.localPosition = new Vector2(adjustTransform.localPosition.x, 0);
                            }

                        }else{

                            adjustTransform.localPosition = new Vector2(adjustTransform.localPosition.x, 0);
                        }

                    }
                }

                // The stacking index advances only for overlapping bubbles, so bubbles that don't
                // overlap don't push others up.
                if ((isAbreak && pair.Key == "character_a") || (isBbreak && pair.Key == "character_b") || (isCbreak && pair.Key == "character_c")) {

                    // The next overlapping bubble is placed one step higher.
                    sortIndex++;
                }
            }
        }
    }

    //時間変更
    IEnumerator countUpCoroutine()
    {
        // Runs for as long as the component exists. It is started only after a successful load,
        // because changeSunFunction needs pageClass.
        while(true){

            // The sun and sky are updated once per second instead of every frame.
            yield return new WaitForSeconds(1f);

            //太陽
            changeSunFunction();
        }
    }

    //太陽を変更
    void changeSunFunction() {

        //このページの時間帯を取得
        string timeString = pageClass.common_setting.time;
        // Sets the light angle from the time of day, then picks the skybox, stars, light and sea
        // from that angle and the weather. 0.004166667 degrees per second makes 360 degrees per
        // day, added to a base of 270.
        int nowTimeSecondInt = 0;

        // "realtime" or a blank time uses the device clock in seconds since midnight.
        if (timeString == "realtime" || timeString == string.Empty || timeString == null) {
            
            // For example, 15:00:00 gives 54000 seconds, which is 225 degrees past the 270 base.
            nowTimeSecondInt = DateTime.Now.Hour * 60 * 60 + DateTime.Now.Minute * 60 + DateTime.Now.Second;

        }else{

            // A fixed time is a whole hour. For example, "6" gives 21600 seconds, the 06:00 sun.
            nowTimeSecondInt = int.Parse(timeString) * 60 * 60;
        }

        //このページの天気を取得
        string weatherString = pageClass.common_setting.weather;

        if (weatherString == string.Empty || weatherString == null || weatherString == "random") {

            // Before any has been set there, talkFunction keeps the weather it rolled in prefs.
            weatherString = Singleton.nowWeatherString != string.Empty ? Singleton.nowWeatherString : ObscuredPrefs.GetString("weatherString");
        }

        // The star particles live on the ground panel and are switched on only on clear nights.
        GameObject adjustParticleGameObject = groundPanelGameObject.transform.Find("Particle Star").GetComponent<ParticleSystem>().gameObject;
        ParticleSystem adjustParticleSystem = groundPanelGameObject.transform.Find("Particle Star").GetComponent<ParticleSystem>();

        //Sun回転
        directionalLightGameObject.transform.localEulerAngles = new Vector3(270 + 0.004166667f * nowTimeSecondInt, 0, 0);
        // The angle is read back from the rotation, so it lands in 0 to 90 or 270 to 360. Night is
        // above 180 and covers 18:00 to 06:00; days read 0 to 90. For example, noon's raw 450
        // reads as 90.
        if (directionalLightGameObject.transform.localEulerAngles.x > 180) {

            // At night both the lens flare and the light are turned off.
            directionalLightGameObject.GetComponent<LensFlare> ().enabled = false;
            directionalLightGameObject.GetComponent<Light> ().enabled = false;

            // Cloudy, rainy and stormy nights use a darkened copy of the default sky instead of
            // stars.
            if (weatherString == "cloudy" || weatherString == "rainy" || weatherString == "storm") {

                // The default sky is set first, so it is the one copied below.
                RenderSettings.skybox = skybox_default;

                adjustParticleSystem.Stop();
                adjustParticleGameObject.SetActive(false);

                // The previous copy is destroyed before a new one is made, so a new copy each
                // second doesn't pile up.
                Destroy (skybox_overcast);
                // Copying keeps skybox_default itself unchanged by the darker tint.
                Material newSkybox = skybox_overcast = new Material (RenderSettings.skybox);
                RenderSettings.skybox = newSkybox;
                Color skyboxColor = newSkybox.GetColor ("_SkyTint");
                // A tint of -1 on each channel replaces the copy's sky tint color.
                skyboxColor.r = -1;
                skyboxColor.g = -1;
                skyboxColor.b = -1;
                newSkybox.SetColor ("_SkyTint", skyboxColor);

            } else {
            
                // Clear nights show the star particles and the star skybox.
                adjustParticleGameObject.SetActive (true);
                adjustParticleSystem.Play ();

                // The star skybox asset is used directly, without a copy.
                RenderSettings.skybox = skybox_star;
            }

            // Every night uses the night sea, whatever the weather.
            seaNormalGameObject.GetComponent<LPWAsset.LowPolyWaterScript>().material = sea_night;

        } else if (directionalLightGameObject.transform.localEulerAngles.x < 180) {

            // Daytime turns the flare and light back on and stops the stars. The weather branch
            // below may turn them off again.
            directionalLightGameObject.GetComponent<LensFlare> ().enabled = true;
            directionalLightGameObject.GetComponent<Light> ().enabled = true;

            adjustParticleSystem.Stop();
            adjustParticleGameObject.SetActive(false);

            // The default sky is applied first. The clear-day branch then edits it directly.
            RenderSettings.skybox = skybox_default;

            // Overcast days copy the sky with a -0.1 tint and hide the sun disk.
            if (weatherString == "cloudy" || weatherString == "rainy" || weatherString == "storm") {

                // As at night, the old copy is destroyed before the new one replaces it.
                Destroy (skybox_overcast);
                Material newSkybox = skybox_overcast = new Material (RenderSettings.skybox);
                RenderSettings.skybox = newSkybox;
                Color skyboxColor = newSkybox.GetColor ("_SkyTint");
                skyboxColor.r = -0.1f;
                skyboxColor.g = -0.1f;
                skyboxColor.b = -0.1f;
                newSkybox.SetColor ("_SkyTint", skyboxColor);
                // A sun size of 0 removes the sun disk from the overcast copy.
                newSkybox.SetFloat ("_SunSize", 0);

                directionalLightGameObject.GetComponent<LensFlare> ().enabled = false;
                directionalLightGameObject.GetComponent<Light> ().enabled = false;

                // The light is switched off, so this intensity only counts once it is switched
                // back on.
                directionalLightGameObject.GetComponent<Light> ().intensity = 0.3f;

                // Overcast days use the night sea as well.
                seaNormalGameObject.GetComponent<LPWAsset.LowPolyWaterScript>().material = sea_night;

            } else {

                // Clear days edit skybox_default in place, restoring the tint captured in Awake
                // and a sun size of 0.025.
                Material updateSkybox = RenderSettings.skybox;
                updateSkybox.SetColor("_SkyTint", skybox_default_color);
                // This restores the sun disk that the overcast branch set to 0.
                updateSkybox.SetFloat("_SunSize", 0.025f);

                directionalLightGameObject.GetComponent<LensFlare> ().enabled = true;
                directionalLightGameObject.GetComponent<Light> ().enabled = true;

                // Clear days set the light back on at intensity 0.5.
                directionalLightGameObject.GetComponent<Light> ().intensity = 0.5f;

                //夕方暗い
                if (directionalLightGameObject.transform.localEulerAngles.x < 20) {

                    // An angle under 20 covers the first and last 80 minutes of daylight, 06:00 to
                    // 07:20 and 16:40 to 18:00. Those times get a thicker atmosphere, an orange
                    // light and the evening sea.
                    updateSkybox.SetFloat("_AtmosphereThickness", 1.8f);
                    directionalLightGameObject.GetComponent<Light> ().color = new Color(255f/255f, 90f/255f, 0f/255f);

                    seaNormalGameObject.GetComponent<LPWAsset.LowPolyWaterScript>().material = sea_evening;

                }else{

                    // Mid-day uses the thinner atmosphere, a pale warm light and the normal sea.
                    updateSkybox.SetFloat("_AtmosphereThickness", 1.06f);
                    directionalLightGameObject.GetComponent<Light> ().color = new Color(255f/255f, 244f/255f, 214f/255f);

                    seaNormalGameObject.GetComponent<LPWAsset.LowPolyWaterScript>().material = sea_normal;
                }
            }
        }

        //現在の時間を保持
        Singleton.nowTimeHourInt = DateTime.Now.Hour;

        //海のマテリアルが変わった場合は再描画させる
        if (nowSeaMaterial != seaNormalGameObject.GetComponent<LPWAsset.LowPolyWaterScript>().material) {

            // The water script's OnEnable is called again to apply a new material. This happens
            // only when the material differs from the last one, not every second.
            seaNormalGameObject.GetComponent<LPWAsset.LowPolyWaterScript>().OnEnable();
            nowSeaMaterial = seaNormalGameObject.GetComponent<LPWAsset.LowPolyWaterScript>().material;
        }
    }

    //ミッション用のお魚をランダムで取得する
    string randomFishFunction(){

        //お魚の名前一覧
        List<string> fishNameList = I2.Loc.LocalizationManager.GetTermsList ("fish/name");

        //候補となるお魚
        List<string> candidateFishStringList = new List<string>();

        //選ばれたお魚
        List<string> randomFishStringList = new List<string>();

        // Candidates come from the localization term list, taking the third '/' part as the fish
        // name. They keep rarity 4 or 5, fish that are for sale, and fish whose type is not
        // "present".
        for (int i = 0; i < fishNameList.Count; i++) {

            // For example, a term "fish/name/x" gives "x".
            string fishString = fishNameList [i].Split ('/') [2];

            // Each fish's parameters are parsed from the JSON string stored under
            // "fish/param/<name>".
            Singleton.FishClass fc = JsonUtility.FromJson<Singleton.FishClass>(I2.Loc.ScriptLocalization.Get("fish/param/" + fishString));

            //レア度が4か5で、販売されていてプレゼント専用でないお魚
            if (fc.rare == 5 || fc.rare == 4) {

                // Fish marked not for sale or of type "present" are excluded.
                if (fc.notForSale == 0 && fc.type != "present") {

                    // Candidates that passed every filter become possible mission fish.
                    candidateFishStringList.Add (fishString);
                }
            }
        }

        //被らないように3つ選ぶ
        for (int i = 0; i < 3; i++) {

            // Picks three different fish by drawing again on duplicates. There must be at least
            // three candidates for this to finish.
            string adjustFishString = string.Empty;

            do {

                // Each draw is even across all candidates. A fish already chosen is rejected and
                // drawn again.
                adjustFishString = candidateFishStringList [UnityEngine.Random.Range (0, candidateFishStringList.Count)];

            } while (randomFishStringList.Contains (adjustFishString));

            // Each new fish is kept, so later draws can reject it.
            randomFishStringList.Add (adjustFishString);
        }

        // Builds a mission string asking for two of each fish, for example "a,2+b,2+c,2". It can
        // be split on '+' and ',' just like a story's mission.
        return randomFishStringList [0] + ",2+" + randomFishStringList [1] + ",2+" + randomFishStringList [2] + ",2";
    }

    //データの保存
    void saveDataFunction() {

        // Takes the mission items, gives the presents, and updates the character counters, hearts
        // and mission lists, saving each through Singleton. It is called when a present opens in
        // story mode and at a completed story ending.
        Debug.Log ("SAVE");

        //ミッションをクリアしていた場合
        if (missionClearBool && storyClass.mission != string.Empty && storyClass.mission != null) {

            // Each mission entry is handled. Fish counts are subtracted; heart requirements are
            // not spent.
            for (int i = 0; i < missionStringArray.Length; i++)	{
                
                // Parts are name and count, or name and "cat=N" for a heart requirement.
                string[] missionObjectOptionStringArray = missionStringArray [i].Split(',');

                // For example, "x,2" lowers the owned count of x by 2. This runs after
                // giveButtonCallback checked there were enough.
                if (missionObjectOptionStringArray [1].IndexOf ("cat") == -1) {

                    //アイテムを削除
                    Singleton.haveFishDictionary [missionObjectOptionStringArray [0]] -= long.Parse (missionObjectOptionStringArray [1]);
                }
            }

            // The inventory is saved once after all the deductions.
            Singleton.saveHaveFishFunction();
        }

        //プレゼントがあった場合
        if (storyClass.present != string.Empty && storyClass.present != null) {

            // Each present adds to an owned item, or adds a new entry and marks it as new.
            for (int i = 0; i < presentStringArray.Length; i++) {

                string[] presentObjectOptionStringArray = presentStringArray [i].Split(',');

                //既に持っているSkinならば
                if (Singleton.haveFishDictionary.ContainsKey (presentObjectOptionStringArray [0])) {

                    // For example, owning 3 and receiving "x,2" gives 5.
                    Singleton.haveFishDictionary [presentObjectOptionStringArray [0]] += long.Parse (presentObjectOptionStringArray [1]);

                //まだ持っていないSkinならば
                } else {

                    // The first copy of an item creates its entry.
                    Singleton.haveFishDictionary.Add (presentObjectOptionStringArray [0], long.Parse (presentObjectOptionStringArray [1]));

                    // A first copy is also listed as new and saved right away.
                    Singleton.haveNewFishList.Add (presentObjectOptionStringArray [0]);
                    Singleton.saveHaveNewFishFunction();
                }
            }

            // The inventory is saved once after all the presents.
            Singleton.saveHaveFishFunction();
        }

        // Loop missions don't advance the story counter, so the same story stays current.
        if (storyClass.mission != "loop") {

            //キャラクターのストーリー回数
            if (Singleton.characterStoryDictionary.ContainsKey (Singleton.storyCharacterString)) {

                // The counter picks the next story file, "<character>_<count>", in
                // initClearFunction.
                Singleton.characterStoryDictionary [Singleton.storyCharacterString] += 1;

            }else{

                // The first completion starts the counter at 1.
                Singleton.characterStoryDictionary.Add (Singleton.storyCharacterString, 1);
            }

            // The counter is saved even when the value was only added.
            Singleton.saveCharacterStoryFunction();
        }

        //キャラクターの信頼度
        if (Singleton.characterHeartDictionary.ContainsKey (Singleton.storyCharacterString)) {

            // Hearts rise by 1 for each completed story, loop stories included.
            Singleton.characterHeartDictionary [Singleton.storyCharacterString] += 1;

            //レビュー促進
            if (Singleton.characterHeartDictionary [Singleton.storyCharacterString] == 2 && ObscuredPrefs.GetInt ("reviewStory") != 1) {

                // Reaching exactly 2 hearts flags a review prompt once. The "reviewStory" pref
                // blocks later prompts.
                Singleton.reviewBool = true;

                ObscuredPrefs.SetInt ("reviewStory", 1);
                ObscuredPrefs.Save ();
            }

        }else{

            // A first heart also lists the character as new.
            Singleton.characterHeartDictionary.Add (Singleton.storyCharacterString, 1);

            //新規ねこチェック
            Singleton.haveNewCatList.Add(Singleton.storyCharacterString);
            // The new-character list is saved right away.
            Singleton.saveHaveNewCatFunction();
        }

        // Hearts are saved whichever branch ran.
        Singleton.saveCharacterHeartFunction();

        //ねこミッションリストからも削除する
        if (Singleton.haveMissionList.Contains (Singleton.storyCharacterString)) {

            // The pending mission is cleared for this character, with every copy removed.
            Singleton.haveMissionList.RemoveAll(s => s == Singleton.storyCharacterString);
            Singleton.saveHaveMissionFunction();
        }

        //お魚ミッションリストからも削除する
        if (Singleton.haveLoopMissionDictionary.ContainsKey (Singleton.storyCharacterString)) {

            // Removing the saved loop mission means the next loop story draws new fish.
            Singleton.haveLoopMissionDictionary.Remove (Singleton.storyCharacterString);
            Singleton.saveHaveLoopMissionFunction();
        }
    }
        
    //クリアウィンドウOKボタン
    public void clearOkButtonCallback() {

        // The clear button plays a click and then shows the loading panel while IndexScene loads.
        SingletonMonoBehaviour<AudioManager>.Instance.PlaySE ("click_1");

        contentsLoadPanelGameObject.SetActive (true);
        SingletonMonoBehaviour<FadeManager>.Instance.LoadAsyncLevel ("IndexScene");
        contentsLoadPanelGameObject.GetComponent<AwaBackground> ().fadeInFunction ();
    }

    //ミッションButtonのコールバック
    void initMissionFunction()
    {
        // Opens the mission panel: it hides the text, shows up to three requested items, and
        // slides in the give and not-give buttons. In story mode it also records the mission as
        // pending before the player decides.
        Debug.Log("MISSION");
        // Setting the mode to "mission" makes a next-page press do nothing except play a sound
        // until a mission button is used.
        nowModeString = "mission";

        //パネルを移動
        iTween.Stop(playerTextPanelGameObject, "move");
        // The player panel slides down and the character text and next button are hidden.
        iTween.MoveTo(playerTextPanelGameObject, iTween.Hash("y", -216f ,"easeType", "easeOutQuad", "delay", 0f, "time", 0.2f,"isLocal", true));

        characterTextPanelGameObject.SetActive(false);
        nextPageButtonGameObject.SetActive(false);

        missionPanelGameObject.SetActive(true);
        missionButtonPanelGameObject.SetActive(true);

        // Both buttons start at y = -192 and rise to -128 over 0.2 seconds. The not-give button
        // starts 0.2 seconds later.
        missionButtonPanelGameObject.transform.Find("giveButton").localPosition = new Vector3(-48, -192, 0);
        missionButtonPanelGameObject.transform.Find("notGiveButton").localPosition = new Vector3(48, -192, 0);
        // This tween raises the give button first.
        iTween.MoveTo(missionButtonPanelGameObject.transform.Find("giveButton").gameObject, iTween.Hash("y", -128, "easeType", "easeOutQuad", "delay", 0f, "time", 0.2f ,"isLocal", true));
        iTween.MoveTo(missionButtonPanelGameObject.transform.Find("notGiveButton").gameObject, iTween.Hash("y", -128, "easeType", "easeOutQuad", "delay", 0.2f, "time", 0.2f ,"isLocal", true));

        //初回のみキャンセルできないようにする
        if (Singleton.firstStoryBool) {

            // The first story disables refusing. Nothing here turns it back on.
            missionButtonPanelGameObject.transform.Find("notGiveButton").GetComponent<Button>().interactable = false;
        }

        //ミッションを持つ
        if (Singleton.storyModeString == "story" && !Singleton.haveMissionList.Contains (Singleton.storyCharacterString)) {

            // Story mode marks this character's mission as pending before the player chooses.
            // saveDataFunction clears it later.
            Singleton.haveMissionList.Add (Singleton.storyCharacterString);
            Singleton.saveHaveMissionFunction();

            //ストーリーを連続おすとバグるため先に定義
            if (!Singleton.characterStoryDictionary.ContainsKey (Singleton.storyCharacterString)) {

                // A zero counter entry means initClearFunction can always look this character up.
                Singleton.characterStoryDictionary.Add (Singleton.storyCharacterString, 0);
            }

            Singleton.saveCharacterStoryFunction();
        }

        //loopだった場合は固定ミッション
        if (storyClass.mission == "loop") {

            //リストに含まれていた場合は、
            if (Singleton.haveLoopMissionDictionary.ContainsKey (Singleton.storyCharacterString)) {

                // An unfinished loop mission reuses its saved fish, so the request stays the same
                // until it is cleared.
                missionStringArray = Singleton.haveLoopMissionDictionary [Singleton.storyCharacterString].Split ('+');

            }else{

                // A new random request asks for two each of three rare fish.
                string randomMisson = randomFishFunction();
                missionStringArray = randomMisson.Split ('+');

                //ストーリーのみ保存
                if (Singleton.storyModeString == "story") {

                    // Only story mode saves the request. Other modes draw new fish on every visit.
                    Singleton.haveLoopMissionDictionary.Add (Singleton.storyCharacterString, randomMisson);
                    Singleton.saveHaveLoopMissionFunction();
                }
            }

        //通常のストーリー
        } else {

            // An ordinary mission comes straight from the story's mission string.
            missionStringArray = storyClass.mission.Split ('+');
        }

        //ミッション内容を反映
        for (int i = 0; i < 3; i++) {
            
            // There are three fixed display slots. Entries beyond the third are not shown but
            // still count toward the panel width.
            GameObject adjustGameObject = missionPanelGameObject.transform.Find("fishPanel").Find ("fish_" + i).gameObject;

            // Slots past the end of the array are hidden.
            if (i <= missionStringArray.Length - 1) {

                // The entry is split into name and count, or name and "cat=N".
                string[] missionObjectOptionStringArray = missionStringArray[i].Split(',');

                Debug.Log (missionObjectOptionStringArray [1]);

                //猫の場合
                if (missionObjectOptionStringArray [1].IndexOf ("cat") > -1) {
                    
                    // A heart requirement shows the character's portrait in a mask instead of the
                    // fish SVG.
                    adjustGameObject.SetActive (true);

                    // The fish SVG is switched off so only the masked portrait shows.
                    adjustGameObject.GetComponent<SVGImage>().enabled = false;
                    adjustGameObject.transform.Find ("maskImage").gameObject.SetActive(true);
                    adjustGameObject.transform.Find ("maskImage").Find ("Image").GetComponent<SVGImage> ().vectorGraphics = (SVGAsset)Resources.Load("SVG/cat/" + missionObjectOptionStringArray [0]);
                    adjustGameObject.transform.Find("nameText").GetComponent<Text>().text = I2.Loc.ScriptLocalization.Get("cat_" + missionObjectOptionStringArray [0] + "/name");
                    // For example, "k,cat=3" shows "3" next to a heart icon.
                    adjustGameObject.transform.Find("numberText").GetComponent<Text>().text = missionObjectOptionStringArray [1].Split('=')[1];

                    adjustGameObject.transform.Find ("heartImage").gameObject.SetActive(true);
                    // The number is shifted left by 8 to make room for the heart.
                    adjustGameObject.transform.Find("numberText").transform.localPosition = new Vector2(adjustGameObject.transform.Find("numberText").transform.localPosition.x - 8.0f, adjustGameObject.transform.Find("numberText").transform.localPosition.y);

                //お魚の場合
                }else{
                    
                    adjustGameObject.SetActive(true);

                    // Fish entries show the fish SVG, its localized name and the count prefixed
                    // with "x".
                    adjustGameObject.GetComponent<SVGImage> ().vectorGraphics = (SVGAsset)Resources.Load("SVG/fish/" + missionObjectOptionStringArray [0]);
                    adjustGameObject.transform.Find("nameText").GetComponent<Text>().text = I2.Loc.ScriptLocalization.Get("fish/name/" + missionObjectOptionStringArray [0]);
                    // For example, "x,2" shows "x2".
                    adjustGameObject.transform.Find("numberText").GetComponent<Text>().text = "x" + missionObjectOptionStringArray [1];
                }
            }else{

                // Unused slots stay hidden.
                adjustGameObject.SetActive(false);
            }
        }

        //ウィンドウサイズを整える
        missionPanelGameObject.GetComponent<RectTransform>().sizeDelta = new Vector2(64 * missionStringArray.Length + 32 + 16 * (missionStringArray.Length - 1), 72);
        // The width set just before this is 64 per item plus 32, plus 16 between items. For
        // example, three items give 256 and one gives 96. The panel then pops in from zero scale.
        missionPanelGameObject.transform.localScale = new Vector3(0, 0, 0);
        iTween.ScaleTo(missionPanelGameObject, iTween.Hash("x", 1f, "y", 1f, "z", 1f, "easeType", "easeOutBack", "delay", 0f, "time", 0.2f, "isLocal", true));
    }

    //Present
    void initPresentFunction()
    {
        // Shows the present window listing each item. Story mode saves at once; master mode marks
        // the story read. The window's OK button leads to endStoryFunction.
        Debug.Log("PRESENT");
        // The "present" mode stops next-page presses from routing.
        nowModeString = "present";

        // All text panels are hidden while the window is open.
        characterTextPanelGameObject.SetActive(false);
        playerTextPanelGameObject.SetActive(false);
        fullTextPanelGameObject.SetActive(false);

        // The info window is shared with the not-enough message, so its text and colors are set
        // here.
        infoWindowPanelGameObject.SetActive(true);

        infoWindowPanelGameObject.transform.Find("window").Find("Text").GetComponent<Text>().text = I2.Loc.ScriptLocalization.Get("ui/story/present");
        infoWindowPanelGameObject.transform.Find("window").Find("Text").GetComponent<Text>().color = new Color(255f/255f, 129f/255f, 90f/255f);
        infoWindowPanelGameObject.transform.Find("window").Find("okButton").GetComponent<SVGImage>().color = new Color(255f/255f, 129f/255f, 90f/255f);
        // The window opens with Singleton's shared animation.
        Singleton.openWindowAnimationFunction(infoWindowPanelGameObject.transform.Find("window").gameObject);

        //プレゼントを取得
        presentStringArray = storyClass.present.Split ('+');

        // Each present fills slot fish_<i>, so the window needs as many slots as there are present
        // entries.
        for (int i = 0; i < presentStringArray.Length; i++)	{

            string[] presentObjectOptionStringArray = presentStringArray [i].Split(',');
            // The slot objects fish_0, fish_1 and so on sit under the window's fishPanel.
            Transform adjustTransform = infoWindowPanelGameObject.transform.Find("window").Find("fishPanel").Find("fish_" + i);

            adjustTransform.gameObject.SetActive(true);

            adjustTransform.Find("Image").GetComponent<SVGImage> ().vectorGraphics = (SVGAsset)Resources.Load("SVG/fish/" + presentObjectOptionStringArray [0]);
            adjustTransform.Find("nameText").GetComponent<Text>().text = I2.Loc.ScriptLocalization.Get("fish/name/" + presentObjectOptionStringArray [0]);
            // For example, "x,2" shows "x2".
            adjustTransform.Find("numberText").GetComponent<Text>().text = "x" + presentObjectOptionStringArray [1];
        }

        //データを保存
        if (Singleton.storyModeString == "story") {
            
            // Story-mode presents are saved here, before the ending. So endStoryFunction's
            // complete branch, which requires no present, doesn't save them a second time.
            saveDataFunction ();

        }else if (Singleton.storyModeString == "master") {
            
            // Master stories only mark themselves as read, so a replay skips the mission and
            // present.
            saveSnsDataFunction ();
        }
    }

    //Ending
    void endStoryFunction()
    {
        //まだすとおりーがスタート中ならば、ストップさせる
        if (Singleton.storyModeString != "story" && !shutterStartButtonGameObject.activeSelf) {
            
            // A running recording, shown by the start button being hidden, is stopped and played
            // back before leaving.
            shutterStopButtonCallback();
        }

        Debug.Log("END");
        // The "end" mode makes later next-page presses do nothing but play a sound.
        nowModeString = "end";

        // Every interactive panel is hidden before the ending is chosen.
        nextPageButtonGameObject.SetActive(false);
        missionPanelGameObject.SetActive(false);
        missionButtonPanelGameObject.SetActive(false);

        characterTextPanelGameObject.SetActive(false);
        playerTextPanelGameObject.SetActive(false);
        fullTextPanelGameObject.SetActive(false);

        //コンプリートする場合
        if (Singleton.storyModeString == "story" && missionClearBool && (storyClass.present == string.Empty || storyClass.present == null)) {

            //データを保存
            saveDataFunction ();

            //クリアかどうか
            initClearFunction ();

        } else if (Singleton.storyModeString == "master" && missionClearBool && (storyClass.present == string.Empty || storyClass.present == null)) {

            //データを保存
            saveSnsDataFunction ();

            //レビューか激励を促進
            if (!Singleton.firstStoryBool && Singleton.reviewBool != true) {
                //広告表示
                SingletonMonoBehaviour<AdmobManager>.Instance.InterstitialShow();
            } else {
                // The interstitial is skipped on the first story or while a review prompt is
                // pending. Only that path clears the first-story flag.
                Singleton.firstStoryBool = false;
            }

            // Master stories then go straight back to IndexScene.
            contentsLoadPanelGameObject.SetActive (true);
            SingletonMonoBehaviour<FadeManager>.Instance.LoadAsyncLevel ("IndexScene");
            contentsLoadPanelGameObject.GetComponent<AwaBackground> ().fadeInFunction ();

        } else {

            // This covers every other ending: a refused, failed or skipped mission, or a story
            // with a present. Story mode still checks for the clear window; other modes go back
            // with the same ad rule.
            if (Singleton.storyModeString == "story") {

                //クリアかどうか
                initClearFunction ();

            } else {

                //レビューか激励を促進
                if (!Singleton.firstStoryBool && Singleton.reviewBool != true) {
                    //広告表示
                    SingletonMonoBehaviour<AdmobManager>.Instance.InterstitialShow();
                } else {
                    // The same ad rule as above applies, then the scene goes back to IndexScene.
                    Singleton.firstStoryBool = false;
                }

                // The loading panel is shown while IndexScene loads.
                contentsLoadPanelGameObject.SetActive (true);
                SingletonMonoBehaviour<FadeManager>.Instance.LoadAsyncLevel ("IndexScene");
                contentsLoadPanelGameObject.GetComponent<AwaBackground> ().fadeInFunction ();
            }
        }
    }

    //クリア演出
    void initClearFunction() {

        //今日このキャラに始めて話した場合
        if (!Singleton.characterClearDictionary.ContainsKey (Singleton.storyCharacterString)) {

            //次のストーリーファイルがあるかどうか
            string adjustFileString = "JSON/story/" + Singleton.storyCharacterString + "_" + Singleton.characterStoryDictionary[Singleton.storyCharacterString];

            // The next story file is "JSON/story/<character>_<count>". For example, a counter of 3
            // looks for "<character>_3".
            Debug.Log (adjustFileString);

            // A missing next file on a story that isn't a loop story means the character is
            // finished, so the clear window shows. This happens once per character, kept by
            // characterClearDictionary.
            if (Resources.Load (adjustFileString) == null && Singleton.storyFileNameString.IndexOf("loop") == -1) {

                //レベルアップ演出
                clearWindowPanel.SetActive(true);

                // The window's masked image shows the character's SVG portrait.
                clearWindowPanel.transform.Find("window").transform.Find("maskImage").Find("Image").GetComponent<SVGImage> ().vectorGraphics = (SVGAsset)Resources.Load("SVG/cat/" + Singleton.storyCharacterString);

                Singleton.openWindowAnimationFunction(clearWindowPanel.transform.Find("window").gameObject);

                // The burst image spins one full turn every 10 seconds, forever.
                iTween.RotateBy(clearWindowPanel.transform.Find("window").Find("housyaImage").gameObject, iTween.Hash("z", -1, "easeType", "linear", "delay", 0f, "time", 10f ,"isLocal", true, "loopType", "loop"));

                //信頼度を加算
                if (Singleton.characterClearDictionary.ContainsKey (Singleton.storyCharacterString)) {

                    Singleton.characterClearDictionary [Singleton.storyCharacterString] = 1;

                } else {

                    Singleton.characterClearDictionary.Add (Singleton.storyCharacterString, 1);
                }

                // The clear record is saved so the window isn't shown for this character again.
                Singleton.saveCharacterClearFunction();

                //レビュー促進
                if (ObscuredPrefs.GetInt ("reviewStoryEnd") != 1) {
                    
                    // Finishing a character flags a review prompt once per install, through the
                    // "reviewStoryEnd" pref.
                    Singleton.reviewBool = true;

                    ObscuredPrefs.SetInt ("reviewStoryEnd", 1);
                    ObscuredPrefs.Save ();
                }
            
                //SE
                SingletonMonoBehaviour<AudioManager>.Instance.PlaySE ("levelup", false, false);
                // Both sounds play together with the window, with the extra flags off.
                SingletonMonoBehaviour<AudioManager>.Instance.PlaySE ("applause", false, false);

            }else{

                //レビューか激励を促進
                if (!Singleton.firstStoryBool && Singleton.reviewBool != true) {
                    //広告表示
                    SingletonMonoBehaviour<AdmobManager>.Instance.InterstitialShow();
                } else {
                    // When there is no clear window, the usual ad rule applies and the scene goes
                    // back to IndexScene.
                    Singleton.firstStoryBool = false;
                }

                // The loading panel is shown while IndexScene loads.
                contentsLoadPanelGameObject.SetActive (true);
                SingletonMonoBehaviour<FadeManager>.Instance.LoadAsyncLevel ("IndexScene");
                contentsLoadPanelGameObject.GetComponent<AwaBackground> ().fadeInFunction ();
            }

        }else{

            //レビューか激励を促進
            if (!Singleton.firstStoryBool && Singleton.reviewBool != true) {
                //広告表示
                SingletonMonoBehaviour<AdmobManager>.Instance.InterstitialShow();
            } else {
                // A character that was already cleared goes back the same way.
                Singleton.firstStoryBool = false;
            }

            // The loading panel is shown while IndexScene loads.
            contentsLoadPanelGameObject.SetActive (true);
            SingletonMonoBehaviour<FadeManager>.Instance.LoadAsyncLevel ("IndexScene");
            contentsLoadPanelGameObject.GetComponent<AwaBackground> ().fadeInFunction ();
        }
    }

    //Snsの保存
    void saveSnsDataFunction() {

        // Each story file name is added once. Its presence makes later plays of this master story
        // non-consumable in nextPageButtonCallback.
        if (!Singleton.readSnsList.Contains(Singleton.storyFileNameString)) {

            // The read list is saved right away.
            Singleton.readSnsList.Add (Singleton.storyFileNameString);
            Singleton.saveReadSnsFunction();
        }
    }

    //ClearWindowOkButton
    public void clearWindowOkButtonCallback() {

        // Closes the clear window. The ad rule is the same as on the other exit paths.
        SingletonMonoBehaviour<AudioManager>.Instance.PlaySE ("click_1");

        //レビューか激励を促進
        if (!Singleton.firstStoryBool && Singleton.reviewBool != true) {
            //広告表示
            SingletonMonoBehaviour<AdmobManager>.Instance.InterstitialShow();
        } else {
            // The interstitial is skipped on the first story or while a review prompt is pending;
            // otherwise it shows.
            Singleton.firstStoryBool = false;
        }

        contentsLoadPanelGameObject.SetActive (true);
        SingletonMonoBehaviour<FadeManager>.Instance.LoadAsyncLevel ("IndexScene");
        contentsLoadPanelGameObject.GetComponent<AwaBackground> ().fadeInFunction ();
    }

    //InfoWindowOkButtonのコールバック
    public void infoWindowOkButtonCallback() {

        // The info window is shared. After a present its OK ends the story normally. After the
        // not-enough message missionClearBool is false, so the story ends without saving.
        SingletonMonoBehaviour<AudioManager>.Instance.PlaySE ("click_1");

        // endStoryFunction picks the exit path from the mode and missionClearBool.
        endStoryFunction();
    }

    //ギブするボタンのコールバック
    public void giveButtonCallback() {
        
        // Checks each mission entry against the inventory or the heart level. If all are met the
        // story moves on to talk_b. Otherwise it lists each shortfall in the info window. Nothing
        // is deducted here; saveDataFunction does that later.
        SingletonMonoBehaviour<AudioManager>.Instance.PlaySE("click_1");

        characterTextPanelGameObject.SetActive(true);
        nextPageButtonGameObject.SetActive(true);

        missionPanelGameObject.SetActive(false);
        missionButtonPanelGameObject.SetActive(false);

        // Reset to true first. Any unmet entry sets it to false.
        missionClearBool = true;

        //集めたお魚を削除
        for (int i = 0; i < 3; i++) {

            // The shortfall list reuses the info window's fish slots, not the mission panel's.
            Transform adjustTransform = infoWindowPanelGameObject.transform.Find("window").Find("fishPanel").Find("fish_" + i);

            // Slots without a mission entry are hidden.
            if (i <= missionStringArray.Length - 1) {

                // Each entry is split into name and count, or name and "cat=N".
                string[] missionObjectOptionStringArray = missionStringArray[i].Split(',');

                // The enough flag is per entry, and the shortfall starts at 0.
                bool isFishEnoughBool = true;

                long adjustFishInt = 0;

                //おさかなだった場合
                if (missionObjectOptionStringArray [1].IndexOf ("cat") == -1) {
                    
                    // A fish not in the inventory counts as a shortfall of the full amount.
                    if (Singleton.haveFishDictionary.ContainsKey (missionObjectOptionStringArray [0])) {

                        // For example, needing 3 and owning 1 gives a shortfall of 2, shown as
                        // "-2".
                        if (Singleton.haveFishDictionary [missionObjectOptionStringArray [0]] < long.Parse (missionObjectOptionStringArray [1])) {

                            isFishEnoughBool = false;
                            missionClearBool = false;

                            // The amount missing is what the fish slot shows.
                            adjustFishInt = long.Parse (missionObjectOptionStringArray [1]) - Singleton.haveFishDictionary [missionObjectOptionStringArray [0]];
                        }

                    } else {

                        isFishEnoughBool = false;
                        missionClearBool = false;

                        // Owning none means the whole amount is missing.
                        adjustFishInt = long.Parse (missionObjectOptionStringArray [1]);
                    }
                }else{

                    // Heart requirements compare against the character's heart count. Having no
                    // hearts yet counts as a shortfall of the full amount.
                    if (Singleton.characterHeartDictionary.ContainsKey (missionObjectOptionStringArray [0])) {

                        // The number after '=' is the required heart level.
                        if (Singleton.characterHeartDictionary [missionObjectOptionStringArray [0]] < long.Parse (missionObjectOptionStringArray [1].Split('=')[1])) {

                            isFishEnoughBool = false;
                            missionClearBool = false;

                            // For example, needing 3 hearts and having 2 shows "-1".
                            adjustFishInt = long.Parse (missionObjectOptionStringArray [1].Split('=')[1]) - Singleton.characterHeartDictionary [missionObjectOptionStringArray [0]];
                        }

                    } else {
                        
                        isFishEnoughBool = false;
                        missionClearBool = false;

                        adjustFishInt = long.Parse (missionObjectOptionStringArray [1].Split('=')[1]);
                    }
                }

                //ミッションをクリアしていなかった場合
                if (!isFishEnoughBool) {

                    //猫だった場合
                    if (missionObjectOptionStringArray [1].IndexOf ("cat") > -1) {
                        
                        // Short heart entries show the masked portrait and a heart, with the
                        // number moved left 22 and set to y = 0.
                        adjustTransform.gameObject.SetActive(true);

                        adjustTransform.Find("Image").gameObject.SetActive(false);

                        adjustTransform.Find("nameText").GetComponent<Text>().text = I2.Loc.ScriptLocalization.Get("cat_" + missionObjectOptionStringArray [0] + "/name");

                        adjustTransform.Find("numberText").GetComponent<Text>().text = "-" + adjustFishInt.ToString();

                        adjustTransform.Find ("maskImage").gameObject.SetActive(true);
                        adjustTransform.Find ("maskImage").Find ("Image").GetComponent<SVGImage> ().vectorGraphics = (SVGAsset)Resources.Load("SVG/cat/" + missionObjectOptionStringArray [0]);

                        adjustTransform.Find ("heartImage").gameObject.SetActive(true);
                        // The shift uses the slot's current position.
                        adjustTransform.Find("numberText").transform.localPosition = new Vector2(adjustTransform.Find("numberText").transform.localPosition.x - 22.0f, 0);

                    //お魚だった場合
                    }else{
                        
                        // Short fish entries show the fish SVG and name with the missing amount.
                        adjustTransform.gameObject.SetActive(true);

                        adjustTransform.Find("Image").GetComponent<SVGImage> ().vectorGraphics = (SVGAsset)Resources.Load("SVG/fish/" + missionObjectOptionStringArray [0]);
                        adjustTransform.Find("nameText").GetComponent<Text>().text = I2.Loc.ScriptLocalization.Get("fish/name/" + missionObjectOptionStringArray [0]);
                        adjustTransform.Find("numberText").GetComponent<Text>().text = "-" + adjustFishInt.ToString();
                    }

                } else {
                    
                    // Entries that are met are hidden, so only what is missing is listed.
                    adjustTransform.gameObject.SetActive(false);
                }
            }else{

                // Slots beyond the mission entries are hidden.
                adjustTransform.gameObject.SetActive(false);
            }
        }

        //渡せたらそのままテキストをスタート
        if(missionClearBool){

            // A met mission switches to talk_b at 0 and routes through the page button, which
            // draws the first talk_b page.
            nowModeString = "talk_b";
            nowPageInt = 0;
            // The nested call also plays click_2.
            nextPageButtonCallback();

            // The nowModeString check below stops a second routing. That matters when talk_b is
            // empty and the nested call already moved on to the present or the ending.
            SingletonMonoBehaviour<AudioManager>.Instance.PlaySE("good");

            //ダジャレの場合のみプレゼントへ続く
            if (Singleton.storyModeString == "story" && I2.Loc.LocalizationManager.CurrentLanguageCode != "ja" && nowModeString == "talk_b") {

                //もしプレゼントがなければ
                if (storyClass.present == null || storyClass.present == string.Empty) {

                    // With no present, the story goes straight to the ending.
                    endStoryFunction();

                    //もしプレゼントがあれば
                } else {

                    initPresentFunction();
                }
            }

        //渡せるものがなければ中止し教えてあげる
        }else{

            // An unmet mission shows the not-enough message. Its OK button ends the story as
            // failed.
            infoWindowPanelGameObject.SetActive(true);

            infoWindowPanelGameObject.transform.Find("window").Find("Text").GetComponent<Text>().text = I2.Loc.ScriptLocalization.Get("ui/story/not_enough");
            infoWindowPanelGameObject.transform.Find("window").Find("Text").GetComponent<Text>().color = new Color(4f/255f, 133f/255f, 178f/255f);
            infoWindowPanelGameObject.transform.Find("window").Find("okButton").GetComponent<SVGImage>().color = new Color(4f/255f, 133f/255f, 178f/255f);

            Singleton.openWindowAnimationFunction(infoWindowPanelGameObject.transform.Find("window").gameObject);

            // The "bad" sound plays along with the not-enough message.
            SingletonMonoBehaviour<AudioManager>.Instance.PlaySE("bad");
        }
    }

    //渡さねぇよボタンのコールバック
    public void notGiveButtonCallback() {

        // Refusing ends the story without saving the mission. In story mode the clear check still
        // runs.
        SingletonMonoBehaviour<AudioManager>.Instance.PlaySE("bad");

        // False makes endStoryFunction take its incomplete branch.
        missionClearBool = false;
        endStoryFunction();
    }

    //PrevButton
    public void prevButtonCallback() {

        // Going back ends the story the same way as refusing a mission.
        SingletonMonoBehaviour<AudioManager>.Instance.PlaySE ("click_1");

        // False makes endStoryFunction take its incomplete branch.
        missionClearBool = false;
        endStoryFunction();
    }

    //ShutterStartButton
    public void shutterStartButtonCallback() {

        // Starting a recording hides the start and previous buttons. endStoryFunction uses the
        // start button's visibility to stop the recording.
        SingletonMonoBehaviour<AudioManager>.Instance.PlaySE ("click_1");

        shutterStartButtonGameObject.SetActive (false);
        prevButtonGameObject.SetActive (false);

        // Everyplay recording starts here.
        Everyplay.StartRecording();
    }

    //ShutterStopButton
    public void shutterStopButtonCallback() {

        // Stopping shows both buttons again, then plays back the recording just made.
        SingletonMonoBehaviour<AudioManager>.Instance.PlaySE ("click_1");

        shutterStartButtonGameObject.SetActive (true);
        prevButtonGameObject.SetActive (true);

        // The playback right after the stop shows the recording just made.
        Everyplay.StopRecording();
        Everyplay.PlayLastRecording();
    }

    //Ground
    void initGroundFunction() {

        // Integer Range excludes the maximum, so each starting yaw is 0 to 359 degrees.
        groundHikousenGameObject.transform.localEulerAngles = new Vector3(0, UnityEngine.Random.Range(0, 360), 0);
        groundShipGameObject.transform.localEulerAngles = new Vector3(0, UnityEngine.Random.Range(0, 360), 0);
        groundKamomeGameObject.transform.localEulerAngles = new Vector3(0, UnityEngine.Random.Range(0, 360), 0);
        groundCloudGameObject.transform.localEulerAngles = new Vector3(0, UnityEngine.Random.Range(0, 360), 0);

        // The airship makes one turn every 240 to 299 seconds, repeated.
        iTween.RotateBy(groundHikousenGameObject, iTween.Hash("y", 1, "easeType", "linear", "delay", 0f, "time", 240 + UnityEngine.Random.Range(0, 60) ,"isLocal", true, "loopType", "loop"));
        // The gulls turn the other way, one turn every 50 to 54 seconds.
        iTween.RotateBy(groundKamomeGameObject, iTween.Hash("y", -1, "easeType", "linear", "delay", 0f, "time", 50 + UnityEngine.Random.Range(0, 5) ,"isLocal", true, "loopType", "loop"));
        // The clouds turn every 480 to 539 seconds. The ship gets only its starting yaw, not a
        // spin.
        iTween.RotateBy(groundCloudGameObject, iTween.Hash("y", -1, "easeType", "linear", "delay", 0f, "time", 480 + UnityEngine.Random.Range(0, 60) ,"isLocal", true, "loopType", "loop"));

        // The boat_0 place is copied from the ship's boat after the ship's random yaw. It is
        // copied once, so pages placed at "boat_0" use that spot.
        groundPanelGameObject.transform.Find("place").Find("boat_0").position = groundShipGameObject.transform.Find("ship").Find("boat_0").position;
        groundPanelGameObject.transform.Find("place").Find("boat_0").eulerAngles = groundShipGameObject.transform.Find("ship").Find("boat_0").eulerAngles;
    }
}
