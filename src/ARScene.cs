/*
 * Runs an ARKit camera scene that shows a miniature park of placed goods with characters seated on
 * them, and lets the user take a photo or record a video. Start starts the AR session and calls
 * initParkFunction. That method may draw a new character-to-seat lineup in ObscuredPrefs, applies
 * any pending called character, then instantiates each placed goods prefab and seats the matching
 * characters with animations and hand props. The button callbacks share cameraModeString and
 * switch the shutter, back and mode buttons on and off. A photo goes through capture, a two-second
 * delay and a share sheet, while video starts and stops Everyplay recording.
 */
using System.Collections.Generic;
using System.IO;
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;
using SocialConnector;
using SVGImporter;
using UnityEngine.UI;
using UnityEngine.XR.iOS;

public class ARScene : MonoBehaviour {
    public GameObject contentsLoadPanelGameObject;
    public GameObject loadingPanelGameObject;

    public UnityARCameraManager arCameraManager;
    public GameObject mainCameraGameObject;

    public GameObject generatePlanes;

    public GameObject goodsPanelGameObject;

    int currentOptionIndex;
    int currentAlignmentIndex;
    int currentPlaneIndex;

    public GameObject shutterButtonGameObject;
    public GameObject prevButtonGameObject;
    public GameObject titleImageGameObject;
    public GameObject windowGameObject;

    public GameObject cameraStillVideoButtonGameObject;

    /// <summary>
    /// Marker whose local position the shutter moves to while a video is recording; when idle, the
    /// shutter sits at (0, -127, 0).
    /// </summary>
    public GameObject shutterButtonPosition;

    private int gridTotalX = 5;
    private int gridTotalY = 5;
    /// <summary>
    /// Cell size of the park grid, used in initParkFunction to turn a goods grid point into a local
    /// position on the goods panel.
    /// </summary>
    private int gridSingleX = 8;
    private int gridSingleY = 8;
    /// <summary>
    /// Only read in initParkCharacterPropsFunction, where the value "winter" rules out the uchiwa
    /// motion; with "summer" any motion in that list can be picked.
    /// </summary>
    private string seasonStr = "summer";

    /// <summary>
    /// Sends a custom analytics event naming this scene when the component wakes, before Start
    /// runs.
    /// </summary>
    void Awake() {
        UnityEngine.Analytics.Analytics.CustomEvent("Scene", new Dictionary<string, object>{{"scene", "ARScene"}});
    }

    UnityARSessionRunOption[] runOptions = new UnityARSessionRunOption[4];
    UnityARAlignment[] alignmentOptions = new UnityARAlignment[3];
    UnityARPlaneDetection[] planeOptions = new UnityARPlaneDetection[4];

    void Start() {
        // Records the active scene name in Singleton.nowSceneString.
        Singleton.nowSceneString = "ARScene";

        // ARKit
        runOptions[0] =
            UnityARSessionRunOption.ARSessionRunOptionResetTracking | UnityARSessionRunOption.ARSessionRunOptionRemoveExistingAnchors;
        runOptions[1] = UnityARSessionRunOption.ARSessionRunOptionResetTracking;
        runOptions[2] = UnityARSessionRunOption.ARSessionRunOptionRemoveExistingAnchors;
        runOptions[3] = 0;
        alignmentOptions[0] = UnityARAlignment.UnityARAlignmentCamera;
        alignmentOptions[1] = UnityARAlignment.UnityARAlignmentGravity;
        alignmentOptions[2] = UnityARAlignment.UnityARAlignmentGravityAndHeading;
        planeOptions[0] = UnityARPlaneDetection.Horizontal;
        planeOptions[1] = UnityARPlaneDetection.None;
        // Starts the ARKit session with its default configuration before the park content is
        // built.
        UnityARSessionNativeInterface.GetARSessionNativeInterface().Run();

        // Builds the park under goodsPanelGameObject before the panel is scaled and turned below,
        // so every placed child scales and turns with the panel.
        initParkFunction();

        // Shrinks the park to 0.015 of its modelled size, so an 8-unit grid cell becomes 0.12
        // units, and turns it 180 degrees about the vertical axis.
        goodsPanelGameObject.transform.localScale = new Vector3(0.015f, 0.015f, 0.015f);
        goodsPanelGameObject.transform.localEulerAngles = new Vector3(0, 180, 0);

        // Shows the load panel at full alpha and fades it to 0 over 0.4 s; AwaBackground
        // deactivates it when the fade ends.
        contentsLoadPanelGameObject.SetActive(true);
        contentsLoadPanelGameObject.GetComponent<AwaBackground>().fadeOutFunction();

        // The shooting controls start hidden; closeWindowButtonCallback shows them when a window
        // is closed.
        shutterButtonGameObject.SetActive(false);
        prevButtonGameObject.SetActive(false);

        cameraStillVideoButtonGameObject.SetActive(false);
    }

    /// <summary>
    /// Leaves the scene by pausing the AR session, requesting an async load of IndexScene, then
    /// fading the load panel in. The load is requested first because AwaBackground's fade-in
    /// completion sets allowSceneActivation on FadeManager's async operation. The new scene
    /// therefore activates only after the 0.4 s fade ends.
    /// </summary>
    public void prevButtonCallback() {
        SingletonMonoBehaviour<AudioManager>.Instance.PlaySE("click_1");

        UnityARSessionNativeInterface.GetARSessionNativeInterface().Pause();

        //フェード
        contentsLoadPanelGameObject.SetActive(true);

        SingletonMonoBehaviour<FadeManager>.Instance.LoadAsyncLevel("IndexScene");

        contentsLoadPanelGameObject.GetComponent<AwaBackground>().fadeInFunction();
    }

    /// <summary>
    /// Hides the window passed in by the UI event and shows the back, mode and shutter controls,
    /// with the shutter reset to its idle position (0, -127, 0).
    /// </summary>
    public void closeWindowButtonCallback(GameObject go) {
        SingletonMonoBehaviour<AudioManager>.Instance.PlaySE("click_1");

        go.SetActive(false);

        prevButtonGameObject.SetActive(true);
        cameraStillVideoButtonGameObject.SetActive(true);
        shutterButtonGameObject.SetActive(true);
        shutterButtonGameObject.transform.localPosition = new Vector3(0, -127f, 0);
    }

    /// <summary>
    /// Shared capture mode, "still" or "video"; shutterButtonCallback branches on it and
    /// cameraStillVideoButtonCallback flips it.
    /// </summary>
    private string cameraModeString = "still";

    /// <summary>
    /// Selects photo mode: resets the shutter to a white shoot image at full size and idle
    /// position, then passes "still" to cameraStillVideoButtonCallback, which only updates the mode
    /// button highlights. Passing a non-empty mode keeps that method from calling back here.
    /// </summary>
    public void stillButtonCallback() {
        SingletonMonoBehaviour<AudioManager>.Instance.PlaySE("click_1");

        cameraModeString = "still";

        shutterButtonGameObject.SetActive(true);
        shutterButtonGameObject.transform.Find("shootImage").GetComponent<SVGImage>().color = new Color(1, 1, 1);
        shutterButtonGameObject.transform.localScale = new Vector3(1, 1, 1);
        shutterButtonGameObject.transform.localPosition = new Vector3(0, -127f, 0);

        cameraStillVideoButtonGameObject.SetActive(true);
        cameraStillVideoButtonCallback(cameraModeString);
    }

    /// <summary>
    /// Mirrors stillButtonCallback for video mode with a tinted shoot image;
    /// cameraStillVideoButtonCallback("video") leaves the mode at "video" and highlights the video
    /// button.
    /// </summary>
    public void videoButtonCallback() {
        SingletonMonoBehaviour<AudioManager>.Instance.PlaySE("click_1");

        cameraModeString = "video";

        shutterButtonGameObject.SetActive(true);
        shutterButtonGameObject.transform.Find("shootImage").GetComponent<SVGImage>().color =
            new Color(252 / 255f, 81 / 255f, 29 / 255f);
        shutterButtonGameObject.transform.localScale = new Vector3(1, 1, 1);
        shutterButtonGameObject.transform.localPosition = new Vector3(0, -127f, 0);

        cameraStillVideoButtonGameObject.SetActive(true);
        cameraStillVideoButtonCallback(cameraModeString);
    }

    /// <summary>
    /// Flips the capture mode. With an empty mode it flips cameraModeString, updates the bgImage
    /// highlights and calls the matching button callback. With a named mode it first sets
    /// cameraModeString to the opposite value, so the flip lands on the named mode. For example,
    /// "still" first sets "video", then the else branch sets "still" and highlights the still
    /// button. The nested call always passes a named mode, so the two methods don't call each other
    /// endlessly.
    /// </summary>
    public void cameraStillVideoButtonCallback(string mode = "") {
        SingletonMonoBehaviour<AudioManager>.Instance.PlaySE("click_1");

        if ("" != mode) {
            if ("still" == mode)
                cameraModeString = "video";
            else
                cameraModeString = "still";
        }

        if (cameraModeString == "still") {
            cameraModeString = "video";
            cameraStillVideoButtonGameObject.transform.Find("videoButton")
                .Find("bgImage")
                .gameObject.SetActive(true);
            cameraStillVideoButtonGameObject.transform.Find("stillButton")
                .Find("bgImage")
                .gameObject.SetActive(false);

            // Only the call without an argument goes through the button callback, which resets the
            // shutter and calls back here with a named mode.
            if ("" == mode)
                videoButtonCallback();
        }
        else {
            cameraModeString = "still";
            cameraStillVideoButtonGameObject.transform.Find("videoButton")
                .Find("bgImage")
                .gameObject.SetActive(false);
            cameraStillVideoButtonGameObject.transform.Find("stillButton")
                .Find("bgImage")
                .gameObject.SetActive(true);

            if ("" == mode)
                stillButtonCallback();
        }
    }

    /// <summary>
    /// In video mode, an active shoot image marks the idle state, so a press starts or stops
    /// Everyplay recording depending on it. In still mode, a press hides the controls and captures
    /// a screenshot.
    /// </summary>
    public void shutterButtonCallback() {
        if ("video" == cameraModeString) {
            SingletonMonoBehaviour<AudioManager>.Instance.PlaySE("click_2");

            //ビデオ
            if (shutterButtonGameObject.transform.Find("shootImage").gameObject.activeSelf) {
                // Starting a recording swaps in the stop image, hides the mode and back buttons,
                // and shrinks the shutter to 0.64 at shutterButtonPosition's local position.
                Everyplay.StartRecording();

                shutterButtonGameObject.transform.Find("stopImage").gameObject.SetActive(true);
                shutterButtonGameObject.transform.Find("shootImage").gameObject.SetActive(false);
                cameraStillVideoButtonGameObject.SetActive(false);
                prevButtonGameObject.SetActive(false);
                shutterButtonGameObject.transform.localScale = new Vector3(0.64f, 0.64f, 0.64f);
                shutterButtonGameObject.transform.localPosition =
                    new Vector3(shutterButtonPosition.transform.localPosition.x
                                 , shutterButtonPosition.transform.localPosition.y
                                 , shutterButtonPosition.transform.localPosition.z);
            }
            else {
                // Stopping plays back the last recording, restores the idle controls, and adds one
                // to "useArInt" before checking the "use_ar" achievement.
                Everyplay.StopRecording();
                Everyplay.PlayLastRecording();

                shutterButtonGameObject.transform.Find("stopImage").gameObject.SetActive(false);
                shutterButtonGameObject.transform.Find("shootImage").gameObject.SetActive(true);
                cameraStillVideoButtonGameObject.SetActive(true);
                prevButtonGameObject.SetActive(true);
                shutterButtonGameObject.transform.localScale = new Vector3(1, 1, 1);
                shutterButtonGameObject.transform.localPosition = new Vector3(0, -127f, 0);

                //チェック
                ObscuredPrefs.SetInt("useArInt", (ObscuredPrefs.GetInt("useArInt") + 1));
                ObscuredPrefs.Save();

                Singleton.checkAchieveFunction("use_ar");
            }
        }
        else {
            //写真
            SingletonMonoBehaviour<AudioManager>.Instance.PlaySE("camera");

            // Hides the controls and shows the title image before the capture coroutine starts;
            // sharePhotoFunction reverses this after sharing.
            cameraStillVideoButtonGameObject.SetActive(false);
            shutterButtonGameObject.SetActive(false);
            prevButtonGameObject.SetActive(false);
            titleImageGameObject.SetActive(true);

            // The capture runs as a coroutine; endCaptureFunction runs when it finishes.
            StartCoroutine(ScreenshotCaptor.Capture("ss.png", endCaptureFunction));
        }

        return;
    }

    /// <summary>
    /// Shows the loading panel and, through Invoke by method name, runs sharePhotoFunction 2
    /// seconds later; renaming that method breaks the call without a compile error.
    /// </summary>
    private void endCaptureFunction() {
        loadingPanelGameObject.SetActive(true);
        Invoke("sharePhotoFunction", 2f);
    }

    /// <summary>
    /// Opens the share sheet with the captured image, then restores the shooting controls and hides
    /// the title image. It then adds one to "useArInt" and "sharePhotoInt", saving and checking an
    /// achievement after each, and finally requests iOS permissions.
    /// </summary>
    private void sharePhotoFunction() {
        loadingPanelGameObject.SetActive(false);

        // The localized share_photo text is the format string; the app name, share URL and hashtag
        // fill placeholders 0, 1 and 2 in that order. The URL argument is empty, and the image is
        // ss.png under persistentDataPath, the file name given to the capture.
        SocialConnector.SocialConnector.Share(
            string.Format(I2.Loc.ScriptLocalization.Get("ui/common/share_photo") //text message
                , I2.Loc.ScriptLocalization.Get("info/app_name_full"),
                I2.Loc.ScriptLocalization.Get("info/share_url"),
                I2.Loc.ScriptLocalization.Get("ui/common/hashtag")),
            "", //url
            Path.Combine(GetImgPath, "ss.png"));
        //image

        cameraStillVideoButtonGameObject.SetActive(true);
        shutterButtonGameObject.SetActive(true);
        prevButtonGameObject.SetActive(true);
        titleImageGameObject.SetActive(false);

        //チェック
        ObscuredPrefs.SetInt("useArInt", (ObscuredPrefs.GetInt("useArInt") + 1));
        ObscuredPrefs.Save();

        Singleton.checkAchieveFunction("use_ar");

        ObscuredPrefs.SetInt("sharePhotoInt", (ObscuredPrefs.GetInt("sharePhotoInt") + 1));
        ObscuredPrefs.Save();

        Singleton.checkAchieveFunction("share_photo");

        //許可
        UnityiOS.RequestPermissions();
    }

    /// <summary>
    /// Directory the shared screenshot ss.png is read from.
    /// </summary>
    private string GetImgPath {
        get { return Application.persistentDataPath; }
    }

    //パーク
    private void initParkFunction() {
        // One character per three player levels plus one, capped at 6. Level 7 gives floor(7 / 3)
        // + 1 = 3; level 20 gives 7, which is capped to 6.
        int parkCatCount = Mathf.FloorToInt(Singleton.playerLevelInt / 3f) + 1;

        if (parkCatCount > 6)
            parkCatCount = 6;

        // A new lineup is drawn only when the stored "parkCharacterTime" value is 0 or above 1800,
        // and drawing calls setTimeFunction on that key. Otherwise the saved "parkCharacterKey" is
        // reused as it is.
        ulong baseTime = Singleton.getTimeFunction("parkCharacterTime");

        if (0 == baseTime || 1800 < baseTime)
        {
            //設定時間の更新
            Singleton.setTimeFunction("parkCharacterTime");

            //ランダムグッズリスト
            var goodsRandomList = new List<string>();
            // Each free seat becomes one entry "goodsKey+position=pN". Each goods key maps to a
            // decrypted string of '+'-separated positions, and each non-empty position adds one
            // entry per seat up to the goods' capacity. A capacity of 2 at one position gives two
            // entries ending in =p0 and =p1.
            foreach (var pair in Singleton.goodsPositionDictionary) {
                var goods = JsonUtility.FromJson<Singleton.GoodsClass>(I2.Loc.ScriptLocalization.Get("shop_goods/param/" + pair.Key));
                var goodsPositionArray = pair.Value.GetDecrypted().Split('+');
                for (int n = 0 ; n < goodsPositionArray.Length ; n++)
                    if ("" != goodsPositionArray[n]) {
                        for (int i = 0 ; i < goods.capacity ; i++)
                            goodsRandomList.Add(pair.Key + "+" + goodsPositionArray[n] + "=p" + i);
                    }
            }
            goodsRandomList.Shuffle();
            // The count is lowered to the number of seats so the indexing below stays in range;
            // with no goods it becomes 0 and an empty lineup string is stored.
            if (parkCatCount >= goodsRandomList.Count)
                parkCatCount = goodsRandomList.Count;

            //ランダムキャラリスト
            var commingCatsArray =
                ObscuredPrefs.GetString("comeCatList").Split(',');
            var charaRandomList = new List<string>();
            charaRandomList.AddRange(commingCatsArray);

            // Candidates come from the comma-separated "comeCatList", where even an empty string
            // splits into one empty entry. The first occurrence of the main character key is
            // removed, so that character is not drawn for the park.
            charaRandomList.Remove(ObscuredPrefs.GetString("mainCharacterKey"));
            charaRandomList.Shuffle();
            // Capped again by the number of candidates, so both shuffled lists can be indexed up
            // to parkCatCount - 1.
            if (parkCatCount >= charaRandomList.Count)
                parkCatCount = charaRandomList.Count;

            //表示グッズコピー
            var parkCharacterKeyString = "";
            // The stored lineup is "cat&goods+position=pN" entries joined by "@".
            for (int i = 0 ; i < parkCatCount ; i++) {
                // Pairs the i-th shuffled character with the i-th shuffled seat; no "@" follows
                // the last entry, so 3 entries carry 2 separators.
                if (goodsRandomList.Count - 1 >= i) {
                    parkCharacterKeyString += charaRandomList[i] + "&" + goodsRandomList[i];

                    if (i != parkCatCount - 1 && parkCatCount != 1)
                        parkCharacterKeyString += "@";
                }
            }

            ObscuredPrefs.SetString("parkCharacterKey", parkCharacterKeyString);
            ObscuredPrefs.Save();
        }

        //チェック
        var parkCachtacterKeyList = new List<string>();
        // An empty stored lineup splits into a single empty string, which is why later checks test
        // that the first entry is non-empty rather than testing the list count.
        parkCachtacterKeyList.AddRange(ObscuredPrefs.GetString("parkCharacterKey").Split('@'));

        // A pending called character is stored as "name=time"; the part after '=' must parse as a
        // ulong or ulong.Parse throws.
        string callCharacterString = ObscuredPrefs.GetString("callCharacter");

        if ("" != callCharacterString) {
            var callCharacterArray = callCharacterString.Split('=');
            var deleteTime = ulong.Parse(callCharacterArray[1]);

            // Once getTimeFunction("callCharacterTime") exceeds the stored time, the called
            // character is put into the lineup if it is missing, and the request is cleared either
            // way. Before that point the request stays pending.
            if (Singleton.getTimeFunction("callCharacterTime") > deleteTime) {
                //表示
                if (parkCachtacterKeyList.Count > 0 && "" != parkCachtacterKeyList[0]) {
                    // insertEnabled turns true when the called character already owns a lineup
                    // entry. Only while it stays false does that character take over the first
                    // entry's seat, keeping that entry's goods and position part, after which the
                    // lineup is rejoined with "@" and saved.
                    var insertEnabled = false;
                    for (var i = 0 ; i < parkCachtacterKeyList.Count ; i++) {
                        if (parkCachtacterKeyList[i].Split('&')[0] == callCharacterArray[0])
                            insertEnabled = true;
                    }

                    if (!insertEnabled) {
                        parkCachtacterKeyList[0] = callCharacterArray[0] + "&" + parkCachtacterKeyList[0].Split('&')[1];
                        var parkCharacterKeyString = "";
                        for (var i = 0 ; i < parkCachtacterKeyList.Count ; i++) {
                            parkCharacterKeyString += parkCachtacterKeyList[i];
                            if ((i != parkCachtacterKeyList.Count - 1) && 1 != parkCachtacterKeyList.Count)
                                parkCharacterKeyString += "@";
                        }

                        ObscuredPrefs.SetString("parkCharacterKey", parkCharacterKeyString);
                        ObscuredPrefs.Save();
                    }
                }

                //削除
                ObscuredPrefs.SetString("callCharacter", "");
                ObscuredPrefs.Save();
            }
        }

        // Places every goods item. Each position string has the form "x,y:dx,dy:direction": a grid
        // point, an extra offset and a yaw in degrees.
        foreach (var pair in Singleton.goodsPositionDictionary) {
            var goodsPositionArray = pair.Value.GetDecrypted().Split('+');
            for (int n = 0 ; n < goodsPositionArray.Length ; n++)
                if ("" != goodsPositionArray[n]) {
                    var singleGoodsPositionArray = goodsPositionArray[n].Split(':');

                    var positionPointArray = singleGoodsPositionArray[0].Split(',');
                    var positionPointX = float.Parse(positionPointArray[0]);
                    var positionPointY = float.Parse(positionPointArray[1]);

                    var deltaPositionArray = singleGoodsPositionArray[1].Split(',');
                    var deltaPositionX = float.Parse(deltaPositionArray[0]);
                    var deltaPositionY = float.Parse(deltaPositionArray[1]);

                    var directionInt = int.Parse(singleGoodsPositionArray[2]);

                    // The goods parameters are JSON stored in the localization table; the first
                    // and third values of the comma-separated size are used for the x and z shift
                    // below.
                    var goods = JsonUtility.FromJson<Singleton.GoodsClass>(I2.Loc.ScriptLocalization.Get("shop_goods/param/" + pair.Key));
                    var goodsSizeArray = goods.size.Split(',');

                    // Instantiated from Resources by goods key, with its scale reset to 1 before
                    // it is parented to the goods panel.
                    var goodsPrefab =
                        Instantiate(Resources.Load("Prefabs/goods/" + pair.Key)) as GameObject;
                    goodsPrefab.transform.localScale = new Vector3(1f, 1f, 1f);
                    goodsPrefab.transform.parent = goodsPanelGameObject.transform;

                    // Turns a grid point into a panel-local position with 8-unit cells: x = -3.5 +
                    // 8 * px + dx and z = -8 * py - dy. For px = 1, py = 2, dx = 0.5 and dy = 1
                    // this gives x = 5 and z = -17; y stays 0.
                    var goodsPosition = new Vector3(-(gridSingleX / 2f - 0.5f) + (positionPointX * gridSingleX) +
                                                     deltaPositionX,
                        0,
                        (-positionPointY * gridSingleY) - deltaPositionY);

                    // Shifts the item by half its size minus half a cell, using size[0] along x
                    // and size[2] along z, swapped for 90 and 270 degree turns. With size "3,1,2"
                    // at 0 degrees, the example above moves to x = 5 - 1 = 4 and z = -17 + 0.5 =
                    // -16.5.
                    if (0 == directionInt || 180 == directionInt) {
                        goodsPrefab.transform.localPosition = new Vector3(goodsPosition.x -
                                                                          (float.Parse(goodsSizeArray[0]) / 2f -
                                                                           0.5f),
                            goodsPosition.y,
                            goodsPosition.z + (float.Parse(goodsSizeArray[2]) / 2f - 0.5f));
                    }
                    else if (90 == directionInt || 270 == directionInt) {
                        goodsPrefab.transform.localPosition = new Vector3(goodsPosition.x -
                                                                          (float.Parse(goodsSizeArray[2]) / 2f -
                                                                           0.5f),
                            goodsPosition.y,
                            goodsPosition.z + (float.Parse(goodsSizeArray[0]) / 2f - 0.5f));
                    }

                    // Names the instance "key=n", where n is its index in the split position list.
                    goodsPrefab.name = pair.Key + "=" + n;

                    //キャラ
                    for (var i = 0 ; i < goods.capacity ; i++) {
                        // For each seat pN, finds the lineup character whose entry names this
                        // goods key, this exact position string and this seat. The search is
                        // skipped when the lineup is empty, and if several entries match, the last
                        // one wins.
                        var insertResult = false;
                        var charaKeyString = "";

                        for (int t = 0 ; t < parkCachtacterKeyList.Count && "" != parkCachtacterKeyList[0] ; t++) {
                            var parkCachtacterKeyArray = parkCachtacterKeyList[t].Split('&');
                            var parkCachtecterPositionArray = parkCachtacterKeyArray[1].Split('+');
                            var positionPrefabArray = parkCachtecterPositionArray[1].Split('=');

                            if (goodsPositionArray[n] == positionPrefabArray[0] &&
                                pair.Key == parkCachtecterPositionArray[0] &&
                                "p" + i == positionPrefabArray[1]) {
                                insertResult = true;
                                charaKeyString = parkCachtacterKeyArray[0];
                            }
                        }

                        //天気
                        if (1 == goods.sunny_only) {
                            // Goods with sunny_only set stay empty in rainy, storm or snowy
                            // weather, even if the lineup assigns a character.
                            if ("rainy" == Singleton.nowWeatherString || "storm" == Singleton.nowWeatherString ||
                                "snowy" == Singleton.nowWeatherString)
                                insertResult = false;
                        }

                        if (insertResult) {
                            // The character becomes a child of the goods item, placed at the world
                            // position of seat marker "pN" with that marker's local yaw. The
                            // goods' own direction is applied only after all seats are filled, so
                            // seated characters turn with it.
                            var charaPrefab = getRandomCharacterFunction(charaKeyString);
                            charaPrefab.transform.parent = goodsPrefab.transform;
                            charaPrefab.transform.position = goodsPrefab.transform.Find("p" + i).transform.position;
                            charaPrefab.transform.localEulerAngles = new Vector3(0,
                                goodsPrefab.transform.Find("p" + i).transform.localEulerAngles.y,
                                0);

                            // A "rotate_N" child, if present, is given the character's hips bone.
                            // Seesaw seats also get a fixed character yaw, 180 for seat 1 and 0
                            // for seat 0, and they need that child to exist.
                            if (null != goodsPrefab.transform.Find("rotate_" + i))
                                goodsPrefab.transform.Find("rotate_" + i).GetComponent<GoodsRotate>().hipsTransform =
                                    charaPrefab.transform.Find("metarig").Find("hips");
                            if (pair.Key == "seesaw" && 1 == i) {
                                goodsPrefab.transform.Find("rotate_" + i).GetComponent<GoodsRotate>().hipsTransform =
                                    charaPrefab.transform.Find("metarig").Find("hips");
                                goodsPrefab.transform.Find("rotate_" + i).GetComponent<GoodsRotate>()
                                    .characterRotateY = 180;
                            }
                            else if (pair.Key == "seesaw" && 0 == i) {
                                goodsPrefab.transform.Find("rotate_" + i).GetComponent<GoodsRotate>().hipsTransform =
                                    charaPrefab.transform.Find("metarig").Find("hips");
                                goodsPrefab.transform.Find("rotate_" + i).GetComponent<GoodsRotate>()
                                    .characterRotateY = 0;
                            }

                            // Turns every animator parameter off and collects the names, so only
                            // the motion chosen below is left on.
                            var parameterBoolList = new List<string>();
                            foreach (var parameter in charaPrefab.GetComponent<Animator>().parameters) {
                                charaPrefab.GetComponent<Animator>().SetBool(parameter.name, false);
                                parameterBoolList.Add(parameter.name);
                            }

                            // A seat-specific "key_N" motion is preferred over the goods-wide
                            // "key" motion. Variants "+r0", "+r1", ... are counted up to the first
                            // gap, and one is chosen with Random.Range, whose int upper bound is
                            // exclusive. With "key+r0" to "key+r2" present, the count is 3 and one
                            // of r0, r1 or r2 is set; with no variants, the plain name is used.
                            var motionKeyString = "";
                            if (parameterBoolList.Contains(pair.Key + "_" + i) ||
                                parameterBoolList.Contains(pair.Key + "_" + i + "+r0")) {
                                var parameterBoolTempInt = 0;
                                while (parameterBoolList.Contains(pair.Key + "_" + i + "+r" + parameterBoolTempInt)) {
                                    parameterBoolTempInt++;
                                }

                                if (0 == parameterBoolTempInt)
                                    motionKeyString = pair.Key + "_" + i;
                                else
                                    motionKeyString = pair.Key + "_" + i + "+r" + Random.Range(0, parameterBoolTempInt);
                            }
                            else {
                                var parameterBoolTempInt = 0;
                                while (parameterBoolList.Contains(pair.Key + "+r" + parameterBoolTempInt)) {
                                    parameterBoolTempInt++;
                                }

                                if (0 == parameterBoolTempInt)
                                    motionKeyString = pair.Key;
                                else
                                    motionKeyString = pair.Key + "+r" + Random.Range(0, parameterBoolTempInt);
                            }

                            charaPrefab.GetComponent<Animator>().SetBool(motionKeyString, true);

                            //props
                            if (1 == goods.props) {
                                // Goods with props set handle three cases. The four listed "+r1"
                                // motions keep their own prop. In snowy, cloudy, rainy or storm
                                // weather, the umbrella motion is used (on maruta, only seat 0
                                // gets it). Otherwise a random handheld motion is added. Other
                                // goods pass the chosen motion, so a prop is added only if that
                                // motion maps to one.
                                if ("sheet+r1" == motionKeyString || "parasol_blue+r1" == motionKeyString ||
                                    "parasol_red+r1" == motionKeyString || "parasol_yellow+r1" == motionKeyString)
                                    initParkCharacterPropsFunction(charaPrefab, motionKeyString);
                                else if ("snowy" == Singleton.nowWeatherString || "cloudy" == Singleton.nowWeatherString ||
                                         "rainy" == Singleton.nowWeatherString || "storm" == Singleton.nowWeatherString) {
                                    if ("maruta" == pair.Key && 0 == i || "maruta" != pair.Key)
                                        initParkCharacterPropsFunction(charaPrefab, "u+upper_kasa_loop");
                                }
                                else
                                    initParkCharacterPropsFunction(charaPrefab, "");
                            }
                            else
                                initParkCharacterPropsFunction(charaPrefab, motionKeyString);
                        }
                    }

                    // Applied last so the seated characters, being children, rotate with the goods
                    // item.
                    goodsPrefab.transform.localEulerAngles = new Vector3(0, directionInt, 0);
                }
        }
    }

    /// <summary>
    /// Instantiates a character: a random key from "comeCatList", replaced by chara when chara is
    /// non-empty. The model path is the localized "cat_&lt;key&gt;/model" entry, falling back to
    /// "custom/&lt;key&gt;" when that entry is empty or null. The instance is named after the key
    /// and textured from that key's folder.
    /// </summary>
    private GameObject getRandomCharacterFunction(string chara = "") {
        var commingCatsArray = ObscuredPrefs.GetString("comeCatList").Split(',');
        string getStr = commingCatsArray[Random.Range(0, commingCatsArray.Length)];
        if (chara != string.Empty) {
            getStr = chara;
        }

        var model = I2.Loc.ScriptLocalization.Get("cat_" + getStr + "/model");
        if (model == string.Empty || model == null) {
            model = "custom/" + getStr;
        }

        var charaPrefab =
            Instantiate(Resources.Load("Prefabs/cat/" + model)) as GameObject;

        charaPrefab.transform.localScale = new Vector3(1f, 1f, 1f);
        charaPrefab.name = getStr;
        charaPrefab.transform.localPosition = new Vector3(0, 0, 0);

        changeCharacterTextureFunction(charaPrefab, getStr);

        return charaPrefab;
    }

    /// <summary>
    /// Textures each direct child that has a Renderer. Materials whose name contains "body" get
    /// Textures/cat/&lt;key&gt;/body, and those containing "face" get face_&lt;texture&gt;, where
    /// an empty texture means "default". Matching materials are renamed to "body" or "face", and a
    /// name containing both counts as body.
    /// </summary>
    void changeCharacterTextureFunction(GameObject mainPrefab, string key = "", string texture = "default") {
        var finalTexture = texture;
        if (finalTexture == string.Empty) {
            finalTexture = "default";
        }

        Debug.Log(texture);
        foreach (Transform s in mainPrefab.transform) {
            if (null != s.GetComponent<Renderer>()) {
                Material[] materialArray = s.GetComponent<Renderer>().materials;

                for (int i = 0; i < materialArray.Length; i++) {
                    if (-1 != materialArray[i].name.IndexOf("body")) {
                        materialArray[i].name = "body";
                        materialArray[i].mainTexture =
                            (Texture) Resources.Load("Textures/cat/" + key + "/" + "body");
                    }
                    else if (-1 != materialArray[i].name.IndexOf("face")) {
                        materialArray[i].name = "face";
                        materialArray[i].mainTexture =
                            (Texture) Resources.Load("Textures/cat/" + key + "/" + "face_" + finalTexture);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Turns on one motion and attaches its hand prop. The motion is move when given; otherwise it
    /// is drawn at random from the list below, and drawn again while it is the uchiwa motion and
    /// seasonStr is "winter". The prop name then follows from the motion, and motions without a
    /// mapping get no prop.
    /// </summary>
    void initParkCharacterPropsFunction(GameObject go, string move = "") {
        string[] propsMotionArray = {
            "u+talk_upper_phone", "u+talk_upper_phone_use", "u+props_upper_cup_loop", "u+props_upper_glass_loop",
            "u+props_upper_ice_loop", "u+props_upper_icetriple_loop", "u+props_upper_kushi_loop",
            "u+props_upper_uchiwa_loop"
        };

        string motionString = propsMotionArray[Random.Range(0, propsMotionArray.Length)];
        do {
            motionString = propsMotionArray[Random.Range(0, propsMotionArray.Length)];
        } while (motionString == "u+props_upper_uchiwa_loop" && seasonStr == "winter");

        if (move != string.Empty) {
            motionString = move;
        }

        go.GetComponent<Animator>().SetBool(motionString, true);

        string propsString = "";
        if ("u+props_upper_uchiwa_loop" == motionString || "shichirin" == motionString) {
            string[] propsUchiwaColorArray = {"uchiwa_mint", "uchiwa_pink", "uchiwa_red", "uchiwa_yellow"};
            propsString = propsUchiwaColorArray[Random.Range(0, propsUchiwaColorArray.Length)];
        }
        else if ("upper_kasa_loop" == motionString || "u+upper_kasa_loop" == motionString) {
            string[] propsKasaArray = {"kasa_b", "kasa_b_shima", "kasa_r", "kasa_r_shima", "kasa_y", "kasa_y_shima"};
            propsString = propsKasaArray[Random.Range(0, propsKasaArray.Length)];
        }
        else if ("stage+r0" == motionString || "stage+r2" == motionString) {
            string[] penlightColorArray = {"penlight_pink", "penlight_orange", "penlight_mint", "penlight_green"};
            propsString = penlightColorArray[Random.Range(0, penlightColorArray.Length)];
        }
        else if ("stage_0+r1" == motionString || "stage_0+r2" == motionString) {
            propsString = "microphone";
        }
        else if ("stage+r3" == motionString) {
            propsString = "penlight_set";
        }
        else if ("u+talk_upper_phone" == motionString || "u+talk_upper_phone_use" == motionString)
            propsString = "smartphone";
        else if ("bbq+r0" == motionString) {
            propsString = "sara";
        }
        else if ("bbq+r1" == motionString) {
            propsString = "tongu";
        }
        else {
            switch (motionString) {
                case "u+props_upper_cup_loop":
                    propsString = "cup";
                    break;
                case "u+props_upper_glass_loop":
                    string[] glassArray = {"glass2_orange", "glass_blue", "glass_orange"};
                    propsString = glassArray[Random.Range(0, glassArray.Length)];
                    break;
                case "u+props_upper_ice_loop":
                    string[] iceArray = {"ice_choko", "ice_ichigo", "ice_maccya", "ice_vanira"};
                    propsString = iceArray[Random.Range(0, iceArray.Length)];
                    break;
                case "u+props_upper_icetriple_loop":
                    propsString = "ice_triple";
                    break;
                case "u+props_upper_kushi_loop":
                    propsString = "kushi_fish";
                    break;
                case "u+props_upper_uchiwa_loop":
                    string[] uchiwaArray = {"uchiwa_mint", "uchiwa_pink", "uchiwa_red", "uchiwa_yellow"};
                    propsString = uchiwaArray[Random.Range(0, uchiwaArray.Length)];
                    break;
            }
        }

        // Places the props prefab at the right hand bone with an identity local transform and
        // activates only the child named by propsString. The metarig bone chain and that child
        // must exist, or Find returns null and the next access throws.
        if ("" != propsString) {
            var meta_handR_Transform = go.transform.Find("metarig").Find("hips").Find("spine").Find("chest")
                .Find("shoulder_R").Find("upper_arm_R").Find("forearm_R").Find("hand_R");

            var propsPrefab =
                Instantiate(Resources.Load("Prefabs/props/props")) as GameObject;
            propsPrefab.name = "props";
            propsPrefab.transform.parent = meta_handR_Transform;
            propsPrefab.transform.localScale = new Vector3(1, 1, 1);
            propsPrefab.transform.localPosition = new Vector3(0, 0, 0);
            propsPrefab.transform.localEulerAngles = new Vector3(0, 0, 0);

            meta_handR_Transform.Find("props").Find(propsString).gameObject.SetActive(true);

            // stage+r0 also puts a copy of the chosen penlight in the left hand, at a fixed local
            // offset and rotation, with the right-hand copy's scale.
            if ("stage+r0" == motionString) {
                var meta_handL_Transform = go.transform.Find("metarig").Find("hips").Find("spine").Find("chest")
                    .Find("shoulder_L").Find("upper_arm_L").Find("forearm_L").Find("hand_L");
                var propsPrefabL =
                    GameObject.Instantiate(
                        meta_handR_Transform.Find("props").Find(propsString).gameObject);
                propsPrefabL.transform.parent = meta_handL_Transform;
                propsPrefabL.transform.localPosition = new Vector3(-0.142f, 0.349f, 0.034f);
                propsPrefabL.transform.localScale = meta_handR_Transform.Find("props").Find(propsString).localScale;
                propsPrefabL.transform.localEulerAngles = new Vector3(-90, 0, 0);
            }
        }
    }
}
