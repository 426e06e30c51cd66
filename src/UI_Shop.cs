/*
 * Runs the shop screen: it lists bait, goods, object and item entries as thumbnail buttons, opens
 * an info panel for the chosen entry, and buys or sells it against the fish balance held in
 * Singleton. Entry data is JSON stored in localization terms such as shop_goods/param/<key>; goods
 * and objects share one term list and are told apart by capacity, where zero means object. On
 * Start, Singleton.shopModeString chooses between the full shop and an install mode that lists
 * only owned goods and sends a click to GoodsScene. tabButtonCallback builds the grid,
 * thumbnailButtonCallback fills the selection fields that the price and purchase methods read, and
 * a one-second coroutine redraws the timers.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using I2.Loc;
using TMPro;
using SVGImporter;
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine.Analytics;

public class UI_shop : MonoBehaviour {

    /// <summary>
    /// Loading overlay. Awake fades it out, and every scene change in this class activates it again
    /// and fades it in before the next scene loads.
    /// </summary>
    public GameObject contentsLoadPanelGameObject = null;
    public GameObject contentsGameObject = null;
    public GameObject infoPanelGameObject = null;
    /// <summary>
    /// Temporary parent used to position the 3D goods model in the info panel. The model is then
    /// moved under goodsInfoGameObject.
    /// </summary>
    public GameObject infoPanelDummyGameObject = null;
    public GameObject scrollViewGameObject = null;
    public GameObject headerSetGameObject = null;
    public GameObject footerSetGameObject = null;
    /// <summary>
    /// Thumbnail the player last clicked. Its name is the entry key that haveNumberFunction,
    /// changePriceFunction and buyButtonFunction read, so thumbnailButtonCallback must run before
    /// any of them.
    /// </summary>
    public GameObject selectThumbnailGameObject = null;
    int headerPercentInt = 0;
    /// <summary>
    /// Unit price of the selected entry, copied from the money field of its JSON. Totals and sell
    /// payouts are computed from it.
    /// </summary>
    int selectFishPriceInt = 0;
    /// <summary>
    /// Seconds of time that one unit of the selected bait or item adds. Purchases multiply it by
    /// the quantity.
    /// </summary>
    long selectFishTimeLong = 0;
    /// <summary>
    /// Buy or sell state of the info panel ("buy" or "sell"). It is separate from
    /// Singleton.shopModeString, which selects the scene mode.
    /// </summary>
    string shopModeString = "buy"; // 買うか売るか判定用
    public GameObject buyModeButton = null;
    public GameObject sellModeButton = null;
    public GameObject buyOnlyModeButton = null;
    public GameObject buyButton = null;
    /// <summary>
    /// Thumbnails of the current tab. tabButtonCallback recreates the list on each tab change,
    /// addThumbnailFunction appends to it, and countUpFunction walks it to redraw timers.
    /// </summary>
    List<GameObject> contentsGameObjectList = null;
    /// <summary>
    /// Current tab, one of "bait", "goods", "object" or "item". Most branches in this class switch
    /// on it.
    /// </summary>
    string tabModeString = "bait";
    /// <summary>
    /// Quantity to buy or sell. The plus and minus callbacks keep it within 1..99, and opening an
    /// entry or switching between buy and sell resets it to 1.
    /// </summary>
    int selectFishBuyNumberInt = 1;
    public GameObject buyWindowGameObject = null;
    /// <summary>
    /// The two error flags are recomputed by changePriceFunction. buyButtonCallback checks them and
    /// refuses the trade while either is set.
    /// </summary>
    bool priceErrorBool = false;
    bool numberErrorBool = false;
    public GameObject goodsInfoGameObject = null;
    /// <summary>
    /// Owned limit of the selected goods or object, taken from GoodsClass.limit. It holds 10 until
    /// the first goods entry is opened.
    /// </summary>
    int maxGoodsInt = 10;
    public Money moneySet = null;
    /// <summary>
    /// Set in Start when both the goods count and the object count have reached their Singleton
    /// limits. While it is true, tabButtonCallback leaves the header buy and install buttons as
    /// they are.
    /// </summary>
    bool goodsFullBool = false;

    void OnDestroy() {

    }

    //ゲームが起動したら一回だけ
    void Awake() {
        // Logs the scene visit and then fades the loading overlay out, so the shop appears with a
        // fade.
        Analytics.CustomEvent("Scene", new Dictionary<string, object> {{"scene", "UI_shop"}});
        contentsLoadPanelGameObject.SetActive(true);
        contentsLoadPanelGameObject.GetComponent<AwaBackground>().fadeOutFunction();
    }

    //ゲームが起動したら一回だけ
    void Start() {
        // goodsチェック
        int hasGoodCount = 0;
        // Counts the used entries of every owned goods key. Each value is a "+"-joined string with
        // one entry per owned unit, and only non-empty entries are counted.
        // thumbnailButtonCallback treats the empty entries as free slots.
        int hasObjCount = 0;
        foreach(var elem in Singleton.goodsPositionDictionary) {
            var _goodsPositionArray = elem.Value.GetDecrypted().Split("+"[0]);
            for(int i = 0; i < _goodsPositionArray.Length; i++) {
                if(_goodsPositionArray[i] != string.Empty) {
                    // The key's JSON is parsed for each used entry. A capacity of 0 counts the
                    // entry as an object, and anything else counts it as goods.
                    var _goodsClass = JsonUtility.FromJson<Singleton.GoodsClass>(ScriptLocalization.Get("shop_goods/param/" + elem.Key));
                    if(_goodsClass.capacity == 0) {
                        hasObjCount++;
                    } else {
                        hasGoodCount++;
                    }
                }
            }
        }
        // Both limits must be reached. With only one of them full, the install-mode branch below
        // hides that tab instead.
        if(hasGoodCount >= Singleton.maxGoodsInt && hasObjCount >= Singleton.maxObjectInt) {
            goodsFullBool = true;
        }
        // An empty mode, "directGoods" or "directObject" opens the full shop, on the bait tab or
        // directly on the goods or object tab. The mode is then cleared, so a later reload starts
        // on bait unless a header button sets it again.
        if(Singleton.shopModeString == string.Empty || Singleton.shopModeString == "directGoods" || Singleton.shopModeString == "directObject") {
            if(Singleton.shopModeString == "directGoods") {
                tabButtonCallback("goods");
            } else if(Singleton.shopModeString == "directObject") {
                tabButtonCallback("object");
            } else {
                tabButtonCallback("bait");
            }
            Singleton.shopModeString = string.Empty;
        } else {
            // Install mode. A category that is at its limit loses its tab, and the other category
            // opens. For example, if goods are full, the mode becomes "object" and the goods tab
            // is hidden.
            if(hasGoodCount >= Singleton.maxGoodsInt) {
                Singleton.shopModeString = "object";
                footerSetGameObject.transform.Find("tabButtonPanel").transform.Find("goods").gameObject.SetActive(false);
            } else if(hasObjCount >= Singleton.maxObjectInt) {
                Singleton.shopModeString = "goods";
                footerSetGameObject.transform.Find("tabButtonPanel").transform.Find("object").gameObject.SetActive(false);
            }
            // Bait and item tabs are hidden in install mode. tabButtonCallback reads the
            // visibility of the bait tab to know which header button to show.
            footerSetGameObject.transform.Find("tabButtonPanel").transform.Find("bait").gameObject.SetActive(false);
            footerSetGameObject.transform.Find("tabButtonPanel").transform.Find("item").gameObject.SetActive(false);
            string _changeTabString = string.Empty;
            if(Singleton.shopModeString == "object") {
                // Singleton.shopModeString must equal "goods" before tabButtonCallback runs,
                // because that method filters the list to owned keys only in that mode.
                Singleton.shopModeString = "goods";
                _changeTabString = "object";
                tabButtonCallback("object");
            } else {
                Singleton.shopModeString = "goods";
                _changeTabString = "goods";
                tabButtonCallback("goods");
            }
        }
        // Stops any sound effect still playing. The tab call above has just played a click.
        SingletonMonoBehaviour<AudioManager>.Instance.StopSE();
        // カウントアップ処理
        StartCoroutine(countUpCoroutine());
        // Records this scene as the current one in shared state for other scenes to read.
        Singleton.nowSceneString = "UI_shop";
    }

    // ベイトカウントダウン用コルーチン
    IEnumerator countUpCoroutine() {
        // Loops for as long as this MonoBehaviour runs coroutines. Each pass only redraws the rows
        // from the Singleton values; it does not change any remaining time itself.
        while(true) {
            yield return new WaitForSeconds(1);
            countUpFunction();
        }
    }

    // カウントダウン処理
    void countUpFunction() {
        // On the bait tab, the row whose name matches Singleton.selectBaitKeyString is marked as
        // in use with its remaining time. The other rows show their price.
        if(tabModeString == "bait") {
            for(int i = 0; i < contentsGameObjectList.Count; i++) {
                if(contentsGameObjectList[i].name == Singleton.selectBaitKeyString) {
                    // Remaining seconds become zero-padded hours and minutes. For example, 5400
                    // gives 5400/60/60 = 1 and 5400/60%60 = 30, shown as "01:30". Hours above 99
                    // keep all their digits.
                    string _hourString = Mathf.Floor((long)Singleton.selectBaitTimeLong / 60 / 60).ToString();
                    string _minString = Mathf.Floor((long)Singleton.selectBaitTimeLong / 60 % 60).ToString();
                    if(_hourString.Length < 2) {
                        _hourString = "0" + _hourString;
                    }
                    if(_minString.Length < 2) {
                        _minString = "0" + _minString;
                    }
                    if(Singleton.selectBaitKeyString == "normal") {
                        contentsGameObjectList[i].transform.Find("timeImage").gameObject.SetActive(false);
                    } else {
                        contentsGameObjectList[i].transform.Find("timeImage").gameObject.SetActive(false);
                        contentsGameObjectList[i].transform.Find("timeImage").Find("TextMesh").GetComponent<TextMeshProUGUI>().text = _hourString + ":" + _minString;
                    }
                    contentsGameObjectList[i].transform.Find("fishIconImage").gameObject.SetActive(false);
                    contentsGameObjectList[i].transform.Find("numText").gameObject.SetActive(false);
                    contentsGameObjectList[i].transform.Find("useText").gameObject.SetActive(true);
                    contentsGameObjectList[i].transform.Find("checkImage").gameObject.SetActive(true);
                    // The "normal" bait has no time limit, so its in-use row shows the localized
                    // "unlimited" text instead of a timer.
                    if(contentsGameObjectList[i].name == "normal") {
                        contentsGameObjectList[i].transform.Find("useText").GetComponent<Text>().text = ScriptLocalization.Get("ui/shop/unlimited");
                    } else {
                        contentsGameObjectList[i].transform.Find("useText").GetComponent<Text>().text = _hourString + ":" + _minString;
                    }
                } else {
                    contentsGameObjectList[i].transform.Find("timeImage").gameObject.SetActive(false);
                    contentsGameObjectList[i].transform.Find("fishIconImage").gameObject.SetActive(true);
                    contentsGameObjectList[i].transform.Find("numText").gameObject.SetActive(true);
                    contentsGameObjectList[i].transform.Find("useText").gameObject.SetActive(false);
                    contentsGameObjectList[i].transform.Find("checkImage").gameObject.SetActive(false);
                    // The "normal" row also hides its price icon and number when it is not the
                    // selected bait.
                    if(contentsGameObjectList[i].name == "normal") {
                        contentsGameObjectList[i].transform.Find("fishIconImage").gameObject.SetActive(false);
                        contentsGameObjectList[i].transform.Find("numText").gameObject.SetActive(false);
                    }
                }
            }
        } else if(tabModeString == "item") {
            // On the item tab, a row with a positive remaining time in haveShopItemDictionary
            // shows that time as in use. A row whose time is zero or below shows its price again.
            // Rows with no dictionary entry keep their prefab defaults.
            for(int i = 0; i < contentsGameObjectList.Count; i++) {
                if(Singleton.haveShopItemDictionary.ContainsKey(contentsGameObjectList[i].name)) {
                    long _timeLong = (long)Singleton.haveShopItemDictionary[contentsGameObjectList[i].name];
                    if(_timeLong > 0) {
                        string _hourString = Mathf.Floor(_timeLong / 60 / 60).ToString();
                        string _minString = Mathf.Floor(_timeLong / 60 % 60).ToString();
                        if(_hourString.Length < 2) {
                            _hourString = "0" + _hourString;
                        }
                        if(_minString.Length < 2) {
                            _minString = "0" + _minString;
                        }
                        contentsGameObjectList[i].transform.Find("timeImage").gameObject.SetActive(false);
                        contentsGameObjectList[i].transform.Find("timeImage").Find("TextMesh").GetComponent<TextMeshProUGUI>().text = _hourString + ":" + _minString;
                        contentsGameObjectList[i].transform.Find("fishIconImage").gameObject.SetActive(false);
                        contentsGameObjectList[i].transform.Find("numText").gameObject.SetActive(false);
                        contentsGameObjectList[i].transform.Find("useText").gameObject.SetActive(true);
                        contentsGameObjectList[i].transform.Find("checkImage").gameObject.SetActive(true);
                        contentsGameObjectList[i].transform.Find("useText").GetComponent<Text>().text = _hourString + ":" + _minString;
                    } else {
                        contentsGameObjectList[i].transform.Find("timeImage").gameObject.SetActive(false);
                        contentsGameObjectList[i].transform.Find("fishIconImage").gameObject.SetActive(true);
                        contentsGameObjectList[i].transform.Find("numText").gameObject.SetActive(true);
                        contentsGameObjectList[i].transform.Find("useText").gameObject.SetActive(false);
                        contentsGameObjectList[i].transform.Find("checkImage").gameObject.SetActive(false);
                    }
                }
            }
        }
    }

    void Update() {

    }

    /// <summary>
    /// Reloads this scene as the full shop. The direct modes make Start open the same goods or
    /// object tab. Any other tab clears the mode, so Start opens bait.
    /// </summary>
    public void headerBuyButtonCallback() {
        SingletonMonoBehaviour<AudioManager>.Instance.PlaySE("click_1", false, false);
        if(tabModeString == "goods") {
            Singleton.shopModeString = "directGoods";
        } else if(tabModeString == "object") {
            Singleton.shopModeString = "directObject";
        } else {
            Singleton.shopModeString = string.Empty;
        }
        contentsLoadPanelGameObject.SetActive(true);
        SingletonMonoBehaviour<FadeManager>.Instance.LoadAsyncLevel("UI_shop");
        contentsLoadPanelGameObject.GetComponent<AwaBackground>().fadeInFunction();
    }

    public void headerInstallButtonCallback() {
        SingletonMonoBehaviour<AudioManager>.Instance.PlaySE("click_1", false, false);
        // Reloads the scene in install mode. An existing non-empty mode is kept, so Start's
        // install branch still receives it.
        if(Singleton.shopModeString == string.Empty) {
            Singleton.shopModeString = "goods";
        }
        contentsLoadPanelGameObject.SetActive(true);
        SingletonMonoBehaviour<FadeManager>.Instance.LoadAsyncLevel("UI_shop");
        contentsLoadPanelGameObject.GetComponent<AwaBackground>().fadeInFunction();
    }

    //タブの選択 エサ、グッズ、オブジェクト、アイテム
    public void tabButtonCallback(string mode) {
        // Plays the click, then decides the header buttons. When the bait tab is hidden (install
        // mode), only the buy button is shown to return to the full shop. Otherwise the goods and
        // object tabs show the install button, and the bait and item tabs show neither button.
        SingletonMonoBehaviour<AudioManager>.Instance.PlaySE("click_1", false, false);
        tabModeString = mode;
        if(!goodsFullBool) {
            if(!footerSetGameObject.transform.Find("tabButtonPanel").transform.Find("bait").gameObject.activeSelf) {
                headerSetGameObject.transform.Find("installButton").gameObject.SetActive(false);
                headerSetGameObject.transform.Find("buyButton").gameObject.SetActive(true);
            } else {
                if(mode == "goods" || mode == "object") {
                    headerSetGameObject.transform.Find("buyButton").gameObject.SetActive(false);
                    headerSetGameObject.transform.Find("installButton").gameObject.SetActive(true);
                } else {
                    headerSetGameObject.transform.Find("buyButton").gameObject.SetActive(false);
                    headerSetGameObject.transform.Find("installButton").gameObject.SetActive(false);
                }
            }
        }
        // The new-item marks on the tabs are refreshed everywhere except in install mode.
        if(Singleton.shopModeString != "goods") {
            newMarkFunction();
        }
        // Every tab is reset to enabled with the normal text colour. Then the chosen tab is
        // disabled and recoloured so that it reads as selected.
        foreach(Transform child in footerSetGameObject.transform.Find("tabButtonPanel")) {
            child.GetComponent<Button>().interactable = true;
            child.Find("Text").GetComponent<Text>().color = new Color(0.57254905f, 0.57254905f, 0.57254905f);
        }
        var _button = footerSetGameObject.transform.Find("tabButtonPanel").Find(mode).GetComponent<Button>();
        _button.interactable = false;
        _button.transform.Find("Text").GetComponent<Text>().color = new Color(0.20392157f, 0.47058824f, 0.9647059f);
        // The list is replaced and the old thumbnails are destroyed. Unity performs Destroy at the
        // end of the frame, so the old children remain under contentsGameObject until then.
        contentsGameObjectList = new List<GameObject> { };
        foreach(Transform child in contentsGameObject.transform) {
            Destroy(child.gameObject);
        }
        tabModeString = mode;
        // Terms have the form "shop_<tab>/name/<key>", so index 2 of the split is the entry key.
        // The object tab reads the goods term list, because both share the shop_goods data.
        var _termsList = LocalizationManager.GetTermsList("shop_" + mode + "/name");
        if(mode == "object") {
            _termsList = LocalizationManager.GetTermsList("shop_goods/name");
        }
        // _n counts the thumbnails requested. It sets the content height to 10 + 108 × ceil(_n/4),
        // so 5 thumbnails give 2 rows and a height of 226, and it decides whether the empty text
        // shows.
        int _n = 0;
        if(mode == "goods") {
            // The goods tab starts with the land-purchase tile. It is built with item-mode data,
            // and addThumbnailFunction may skip it.
            addThumbnailFunction("add_ground", "item");
            _n++;
        }
        for(int i = 0; i < _termsList.Count; i++) {
            string[] _nameArray = _termsList[i].Split("/"[0]);
            if(mode == "object" || mode == "goods") {
                // In install mode, only keys already present in goodsPositionDictionary are
                // listed. Each must also be within the player's level and match the tab by
                // capacity.
                if(Singleton.shopModeString == "goods") {
                    if(Singleton.goodsPositionDictionary.ContainsKey(_nameArray[2])) {
                        var _goodsClass = JsonUtility.FromJson<Singleton.GoodsClass>(ScriptLocalization.Get("shop_goods/param/" + _nameArray[2]));
                        if(_goodsClass.level <= (long)Singleton.playerLevelInt) {
                            if(mode == "object" && _goodsClass.capacity == 0) {
                                addThumbnailFunction(_nameArray[2]);
                                _n++;
                            } else if(mode == "goods" && _goodsClass.capacity > 0) {
                                addThumbnailFunction(_nameArray[2]);
                                _n++;
                            }
                        }
                    }
                } else {
                    // In the full shop, every goods entry within the player's level is listed.
                    // Capacity 0 goes to the object tab and a positive capacity goes to the goods
                    // tab.
                    var _levelDictionary = JsonUtility.FromJson<Singleton.GoodsClass>(ScriptLocalization.Get("shop_goods/param/" + _nameArray[2]));
                    if(_levelDictionary.level <= (long)Singleton.playerLevelInt) {
                        if(mode == "object" && _levelDictionary.capacity == 0) {
                            addThumbnailFunction(_nameArray[2]);
                            _n++;
                        } else if(mode == "goods" && _levelDictionary.capacity > 0) {
                            addThumbnailFunction(_nameArray[2]);
                            _n++;
                        }
                    }
                }
            } else {
                // Bait and item tabs list every term. addThumbnailFunction applies the level check
                // itself.
                addThumbnailFunction(_nameArray[2]);
                _n++;
            }
        }
        // contentsのサイズ変更
        contentsGameObject.GetComponent<RectTransform>().sizeDelta = new Vector2(408, 10 + (108 * (Mathf.CeilToInt(_n / 4f))));
        headerSetGameObject.transform.Find("subText").GetComponent<Text>().text = string.Empty;
        // The header shows the tab title, and the sub text is cleared.
        headerSetGameObject.transform.Find("Text").GetComponent<Text>().text = ScriptLocalization.Get("ui/shop/title_" + mode);
        // Draws the timers and in-use marks at once, instead of waiting up to one second for the
        // coroutine.
        countUpFunction();
        if(_n > 0) {
            scrollViewGameObject.transform.Find("emptyText").gameObject.SetActive(false);
        } else {
            scrollViewGameObject.transform.Find("emptyText").gameObject.SetActive(true);
        }
        // Scrolls the content back to the top. prevButtonCallback restores its own saved position
        // after calling this method.
        contentsGameObject.transform.localPosition = new Vector2(contentsGameObject.transform.localPosition.x, 0);

    }
    void newMarkFunction() {
        // The goods and object tabs get a new mark when some entry of their category has a level
        // equal to the player level and is not yet in haveShopGoodsDictionary. The other tabs
        // always have the mark hidden.
        foreach(Transform child in footerSetGameObject.transform.Find("tabButtonPanel")) {
            child.GetComponent<Button>().interactable = true;
            if(child.name == "goods" || child.name == "object") {
                var _termsList = LocalizationManager.GetTermsList("shop_goods/param");
                int _maxLevel = 0;
                bool _newBool = false;
                for(int i = 0; i < _termsList.Count; i++) {
                    var _levelDictionary = JsonUtility.FromJson<Singleton.GoodsClass>(ScriptLocalization.Get(_termsList[i]));
                    // The category is split by capacity, as elsewhere: a positive capacity counts
                    // for goods and zero for objects.
                    if(child.name == "goods" && _levelDictionary.capacity > 0 || child.name == "object" && _levelDictionary.capacity == 0) {
                        int _oneLevel = _levelDictionary.level;
                        if(_maxLevel < _oneLevel) {
                            _maxLevel = _oneLevel;
                        }
                        if(_oneLevel == Singleton.playerLevelInt) {
                            if(!Singleton.haveShopGoodsDictionary.ContainsKey(_termsList[i].Split("/"[0])[2])) {
                                _newBool = true;
                            }
                        }
                    }
                }
                // The mark is hidden when no entry of the player's exact level is unowned, or when
                // every entry's level is below the player level.
                if(_maxLevel < Singleton.playerLevelInt || !_newBool) {
                    child.Find("Image").Find("newImage").gameObject.SetActive(false);
                } else {
                    child.Find("Image").Find("newImage").gameObject.SetActive(true);
                }
            } else {
                child.Find("Image").Find("newImage").gameObject.SetActive(false);
            }
        }
    }
    public void prevButtonCallback() {
        // Works as a back button. From the info panel it returns to the grid of the same tab; from
        // the grid it leaves the scene.
        SingletonMonoBehaviour<AudioManager>.Instance.PlaySE("click_1", false, false);
        // goodsInfomationにいたら元に戻す、いなかったらhomeに戻る
        if(infoPanelGameObject.activeSelf) {
            scrollViewGameObject.SetActive(true);
            infoPanelGameObject.SetActive(false);
            footerSetGameObject.SetActive(true);
            headerSetGameObject.transform.Find("Text").GetComponent<Text>().text = ScriptLocalization.Get("ui/fish/title_" + tabModeString);
            headerSetGameObject.transform.Find("subText").GetComponent<Text>().text = string.Empty;
            // tabButtonCallback scrolls to the top, so the position is saved before the call and
            // restored after it. The player then lands back where they were in the list.
            var _scrollPosition = contentsGameObject.transform.localPosition;
            tabButtonCallback(tabModeString);
            contentsGameObject.transform.localPosition = _scrollPosition;
            // Removes the rotating goods model created for the info panel.
            foreach(Transform child in goodsInfoGameObject.transform) {
                Destroy(child.gameObject);
            }
        } else {
            // Install mode returns to GoodsScene with goodsModeString set to "goods". The full
            // shop returns to IndexScene.
            if(Singleton.shopModeString == "goods") {
                Singleton.goodsModeString = "goods";
                contentsLoadPanelGameObject.SetActive(true);
                SingletonMonoBehaviour<FadeManager>.Instance.LoadAsyncLevel("GoodsScene");
                contentsLoadPanelGameObject.GetComponent<AwaBackground>().fadeInFunction();
            } else {
                contentsLoadPanelGameObject.SetActive(true);
                SingletonMonoBehaviour<FadeManager>.Instance.LoadAsyncLevel("IndexScene");
                contentsLoadPanelGameObject.GetComponent<AwaBackground>().fadeInFunction();
            }
        }
    }

    //商品の中を見る
    void thumbnailButtonCallback(GameObject go) {
        // Handles a thumbnail click. The land tile opens GoodsScene in land mode. In install mode
        // the entry goes to placement. Otherwise the click opens the info panel and fills the
        // selection fields used by the price and trade methods.
        SingletonMonoBehaviour<AudioManager>.Instance.PlaySE("click_1", false, false);
        if(go.name == "add_ground") {
            Singleton.goodsModeString = "land";
            SingletonMonoBehaviour<FadeManager>.Instance.LoadLevel("GoodsScene", 0.4f);
            return;
        }
        selectThumbnailGameObject = go;
        if(Singleton.shopModeString == "goods") {
            string _positionString = "ng";
            int _positionInt = 0;
            // Finds the first empty entry, which is the first free slot. For example, "p1++"
            // splits to ["p1","",""], so index 1 is chosen and goodsListString becomes "<key>=1".
            var _positionArray = Singleton.goodsPositionDictionary[selectThumbnailGameObject.name].GetDecrypted().Split("+"[0]);
            for(int i = 0; i < _positionArray.Length; i++) {
                if(_positionArray[i] == string.Empty) {
                    _positionString = "ok";
                    break;
                } else {
                    _positionInt++;
                }
            }
            // With no free slot, the thumbnail shakes twice on x (1.1 and back, 0.1 s each) and no
            // scene change happens.
            if(_positionString == "ng") {
                Debug.Log("設置済み");
                iTween.ScaleTo(go, iTween.Hash("x", 1.1f, "easeType", "easeOutQuad", "delay", 0f, "time", 0.1f, "isLocal", true));
                iTween.ScaleTo(go, iTween.Hash("x", 1, "easeType", "easeOutQuad", "delay", 0.1f, "time", 0.1f, "isLocal", true));
                iTween.ScaleTo(go, iTween.Hash("x", 1.1f, "easeType", "easeOutQuad", "delay", 0.2f, "time", 0.1f, "isLocal", true));
                iTween.ScaleTo(go, iTween.Hash("x", 1, "easeType", "easeOutQuad", "delay", 0.3f, "time", 0.1f, "isLocal", true));
            } else {
                Singleton.goodsModeString = "list";
                Singleton.goodsListString = selectThumbnailGameObject.name + "=" + _positionInt;
                SingletonMonoBehaviour<FadeManager>.Instance.LoadLevel("GoodsScene", 0.4f);
            }
        } else {
            scrollViewGameObject.SetActive(false);
            infoPanelGameObject.SetActive(true);
            footerSetGameObject.SetActive(false);
            Singleton.ShopClass _shopClass;
            Singleton.GoodsClass _itemDictionary;
            string _sizeString = string.Empty;
            int _notForSale = 0;
            // Goods and objects set the limit, price and sale flag from GoodsClass. They hide the
            // SVG picture and show a 3D model instead.
            if(tabModeString == "goods" || tabModeString == "object") {
                _itemDictionary = JsonUtility.FromJson<Singleton.GoodsClass>(ScriptLocalization.Get("shop_goods/param/" + selectThumbnailGameObject.name));
                maxGoodsInt = _itemDictionary.limit;
                selectFishPriceInt = _itemDictionary.money;
                _notForSale = _itemDictionary.notForSale;
                infoPanelGameObject.transform.Find("fishImage").GetComponent<SVGImage>().enabled = false;
                foreach(Transform child in goodsInfoGameObject.transform) {
                    Destroy(child.gameObject);
                }
                // The size text "x,y,z" is fitted into a 264-by-198 area using the larger of x and
                // z against y. For example, "2,1,3" gives xz = 3 > 1, so the scale is 88 and the
                // model height is 88. It is then raised by (198-88)/2 = 55.
                float _x = float.Parse(_itemDictionary.size.Split(","[0])[0]);
                float _y = float.Parse(_itemDictionary.size.Split(","[0])[1]);
                float _z = float.Parse(_itemDictionary.size.Split(","[0])[2]);
                float _xz = _x;
                if(_x < _z) {
                    _xz = _z;
                }
                float _scale = 0;
                if(_xz > _y) {
                    _scale = 264 / _xz;
                } else {
                    _scale = 198 / _y;
                }
                float _haveY = _y * _scale;
                // The model is placed under the dummy panel first. Setting transform.parent keeps
                // the world position, so the offset computed here carries over when the model
                // moves under goodsInfoGameObject.
                GameObject _goodsGameObject = Instantiate(Resources.Load("Prefabs/goods/" + selectThumbnailGameObject.name)) as GameObject;
                _goodsGameObject.transform.parent = infoPanelDummyGameObject.transform.Find("fishImage");
                _goodsGameObject.transform.localScale = new Vector3(_scale, _scale, _scale);
                _goodsGameObject.transform.localPosition = new Vector3(0, (198 - _haveY) / 2, 100);
                _goodsGameObject.name = "object";
                _goodsGameObject.transform.parent = goodsInfoGameObject.transform ;
                _goodsGameObject.transform.localPosition = new Vector3(_goodsGameObject.transform.localPosition.x , _goodsGameObject.transform.localPosition.y , 50);
                _goodsGameObject.transform.localEulerAngles = new Vector3(-20 , 0 , 0);
                Debug.Log(selectThumbnailGameObject.name);
                // Spins the model one full turn every 15 s, looping, around its local y axis.
                iTween.RotateBy(_goodsGameObject, iTween.Hash("y", 1, "easeType", "linear", "delay", 0f, "time", 15f, "isLocal", true, "loopType", "loop"));
                // Shows the footprint as x by z from the same size text, with the sunny-only note
                // appended when that flag is 1.
                _sizeString = _itemDictionary.size.Split(","[0])[0] + "x" + _itemDictionary.size.Split(","[0])[2];
                if(_itemDictionary.sunny_only == 1) {
                    _sizeString = _sizeString + ScriptLocalization.Get("ui/shop/goods_sunny_only");
                }
            } else {
                // Bait and item entries take their time, price and sale flag from ShopClass and
                // show their SVG picture.
                _shopClass = JsonUtility.FromJson<Singleton.ShopClass>(ScriptLocalization.Get("shop_" + tabModeString + "/param/" + selectThumbnailGameObject.name));
                selectFishTimeLong = _shopClass.time;
                selectFishPriceInt = _shopClass.money;
                _notForSale = _shopClass.notForSale;
                infoPanelGameObject.transform.Find("fishImage").GetComponent<SVGImage>().enabled = true;
                infoPanelGameObject.transform.Find("fishImage").GetComponent<SVGImage>().vectorGraphics = Resources.Load("SVG/shop/" + tabModeString + "/" + selectThumbnailGameObject.name) as SVGAsset;
            }
            // The owned count or remaining time is shown before the price text, which needs the
            // same selection.
            haveNumberFunction();
            if(tabModeString == "object" || tabModeString == "goods") {
                infoPanelGameObject.transform.Find("infoPanel").Find("infoText").GetComponent<Text>().text = string.Format(ScriptLocalization.Get("ui/shop/goods_size"), _sizeString);
                headerSetGameObject.transform.Find("Text").GetComponent<Text>().text = ScriptLocalization.Get("shop_goods/name/" + selectThumbnailGameObject.name);
            } else {
                infoPanelGameObject.transform.Find("infoPanel").Find("infoText").GetComponent<Text>().text = ScriptLocalization.Get("shop_" + tabModeString + "/info/" + selectThumbnailGameObject.name);
                headerSetGameObject.transform.Find("Text").GetComponent<Text>().text = ScriptLocalization.Get("shop_" + tabModeString + "/name/" + selectThumbnailGameObject.name);
            }
            // Each opened entry starts in buy mode with quantity 1. The buy/sell panel sits at y
            // -112 until shopModeCallback slides it up.
            shopModeString = "buy";
            selectFishBuyNumberInt = 1;
            changePriceFunction();
            infoPanelGameObject.transform.Find("buySellPanel").Find("buyButton").localPosition = new Vector2(-77, 0);
            infoPanelGameObject.transform.Find("buySellPanel").Find("sellButton").localPosition = new Vector2(77, 0);
            buyModeButton.GetComponent<Button>().interactable = true;
            sellModeButton.GetComponent<Button>().interactable = true;
            infoPanelGameObject.transform.Find("buySellPanel").transform.localPosition = new Vector3(0, -112, 0);
            selectFishBuyNumberInt = 1;
            // The not-for-sale panel appears only for goods and item entries. Bait and the
            // "normal" entry never show it.
            if(_notForSale == 1 && tabModeString != "bait" && selectThumbnailGameObject.name != "normal") {
                infoPanelGameObject.transform.Find("notForSellPanel").gameObject.SetActive(true);
            } else {
                infoPanelGameObject.transform.Find("notForSellPanel").gameObject.SetActive(false);
            }
        }
    }

    //数量表示
    void haveNumberFunction() {
        // Goods and objects show buy and sell buttons plus owned/limit. The count is the number of
        // "+"-separated entries, so "p1++" shows 3/limit. Bait and item show only a buy button and
        // a remaining time.
        if(tabModeString == "goods" || tabModeString == "object") {
            buyModeButton.SetActive(true);
            sellModeButton.SetActive(true);
            buyOnlyModeButton.SetActive(false);
            infoPanelGameObject.transform.Find("havePanel").Find("Text").GetComponent<Text>().text = ScriptLocalization.Get("ui/fish/have");
            if(Singleton.goodsPositionDictionary.ContainsKey(selectThumbnailGameObject.name)) {
                infoPanelGameObject.transform.Find("havePanel").Find("numberTextMesh").GetComponent<TextMeshProUGUI>().text = Singleton.goodsPositionDictionary[selectThumbnailGameObject.name].GetDecrypted().Split("+"[0]).Length.ToString() + "/" + maxGoodsInt;
            } else {
                infoPanelGameObject.transform.Find("havePanel").Find("numberTextMesh").GetComponent<TextMeshProUGUI>().text = "0/" + maxGoodsInt;
            }
        } else {
            buyModeButton.SetActive(false);
            sellModeButton.SetActive(false);
            buyOnlyModeButton.SetActive(true);
            string _hourString = string.Empty;
            string _minString = string.Empty;
            if(tabModeString == "bait") {
                // Only the selected bait has a remaining time. Any other bait, and a selected bait
                // whose time is at or below zero, shows 00:00.
                if(selectThumbnailGameObject.name == Singleton.selectBaitKeyString) {
                    if((long)Singleton.selectBaitTimeLong > 0) {
                        _hourString = Mathf.Floor((long)Singleton.selectBaitTimeLong / 60 / 60).ToString();
                        _minString = Mathf.Floor((long)Singleton.selectBaitTimeLong / 60 % 60).ToString();
                    } else {
                        _hourString = _minString = "00";
                    }
                } else {
                    _hourString = _minString = "00";
                }
            } else if(tabModeString == "item") {
                // An item shows its stored time when it is positive, and 00:00 when it is missing
                // or at or below zero.
                if(Singleton.haveShopItemDictionary.ContainsKey(selectThumbnailGameObject.name)) {
                    long _showTimerTime = (long)Singleton.haveShopItemDictionary[selectThumbnailGameObject.name];
                    if(_showTimerTime > 0) {
                        _hourString = Mathf.Floor(_showTimerTime / 60 / 60).ToString();
                        _minString = Mathf.Floor(_showTimerTime / 60 % 60).ToString();
                    } else {
                        _hourString = _minString = "00";
                    }
                } else {
                    _hourString = _minString = "00";
                }
            }
            // Single digits are zero-padded, so 1 hour 5 minutes shows as "01:05".
            if(_hourString.Length < 2) {
                _hourString = "0" + _hourString;
            }
            if(_minString.Length < 2) {
                _minString = "0" + _minString;
            }
            infoPanelGameObject.transform.Find("havePanel").Find("Text").GetComponent<Text>().text = ScriptLocalization.Get("ui/shop/bait_time");
            infoPanelGameObject.transform.Find("havePanel").Find("numberTextMesh").GetComponent<TextMeshProUGUI>().text = _hourString + ":" + _minString;
        }
    }

    // ＋ボタンが押されたら数量を増減させる
    public void buyPlusButtonCallback() {
        SingletonMonoBehaviour<AudioManager>.Instance.PlaySE("click_1", false, false);
        // Raises the quantity, capped at 99, and recomputes the price, time and error flags.
        selectFishBuyNumberInt++;
        if(selectFishBuyNumberInt > 99) {
            selectFishBuyNumberInt = 99;
        }
        changePriceFunction();
    }

    // ー買うボタンが押されたら数量を増減させる
    public void buyNegativeButtonCallback() {
        SingletonMonoBehaviour<AudioManager>.Instance.PlaySE("click_1", false, false);
        // Lowers the quantity, never below 1, and recomputes the price, time and error flags.
        selectFishBuyNumberInt--;
        if(selectFishBuyNumberInt < 1) {
            selectFishBuyNumberInt = 1;
        }
        changePriceFunction();
    }

    string getTimeStringFunction(int nowTimerTime) {
        // Turns seconds into localized hours and minutes, counting any leftover seconds as one
        // more minute. For example, 3700 gives 1 hour and floor(61.67)%60 = 1 minute, plus 1
        // because 3700%60 = 40, so the result is "1<hour> 2<min>". An input of 0 returns an empty
        // string.
        int _nowHourInt = Mathf.FloorToInt((nowTimerTime / 60f) / 60f);
        int _nowMinInt = Mathf.FloorToInt((nowTimerTime / 60f)) % 60;
        if(nowTimerTime % 60 != 0) {
            _nowMinInt++;
        }
        string _showTimeString = string.Empty;
        if(_nowHourInt > 0) {
            _showTimeString = _showTimeString + _nowHourInt + ScriptLocalization.Get("ui/setting/hour");
        }
        if(_nowMinInt > 0) {
            if(_nowHourInt > 0) {
                _showTimeString = _showTimeString + " ";
            }
            _showTimeString = _showTimeString + _nowMinInt + ScriptLocalization.Get("ui/setting/min");
        }
        return _showTimeString;
    }

    // 数量または買う売るが変更されたら表示を変更する
    void changePriceFunction() {
        // Buy mode shows the quantity, the total price (price × quantity) and the time bought
        // (time × quantity). It then sets the error flags that buyButtonCallback checks.
        if(shopModeString == "buy") {
            infoPanelGameObject.transform.Find("buySellPanel").Find("infoPanel").Find("numberTextMesh").GetComponent<TextMeshProUGUI>().text = selectFishBuyNumberInt.ToString();
            infoPanelGameObject.transform.Find("buySellPanel").Find("infoPanel").Find("priceTextMesh").GetComponent<TextMeshProUGUI>().text = (selectFishPriceInt * selectFishBuyNumberInt).ToString();
            buyOnlyModeButton.transform.Find("timeImage").Find("Text").GetComponent<Text>().text = getTimeStringFunction((int)(selectFishTimeLong * selectFishBuyNumberInt));
            infoPanelGameObject.transform.Find("buySellPanel").Find("buyButton").localPosition = new Vector2(-77, 6);
            infoPanelGameObject.transform.Find("buySellPanel").Find("sellButton").localPosition = new Vector2(77, 0);
            // The "normal" bait is free and unlimited. Its button reads "use", and the owned panel
            // and money display are hidden.
            if(tabModeString == "bait" && selectThumbnailGameObject.name == "normal") {
                buyOnlyModeButton.transform.Find("timeImage").Find("Text").GetComponent<Text>().text = ScriptLocalization.Get("ui/shop/unlimited");
                buyOnlyModeButton.transform.Find("Text").GetComponent<Text>().text = ScriptLocalization.Get("ui/common/button/use");
                infoPanelGameObject.transform.Find("havePanel").gameObject.SetActive(false);
                moneySet.gameObject.SetActive(false);
                infoPanelGameObject.transform.Find("notForSellPanel").gameObject.SetActive(false);
            } else {
                buyOnlyModeButton.transform.Find("Text").GetComponent<Text>().text = ScriptLocalization.Get("ui/common/button/buy");
                infoPanelGameObject.transform.Find("havePanel").gameObject.SetActive(true);
                moneySet.gameObject.SetActive(true);
                infoPanelGameObject.transform.Find("notForSellPanel").gameObject.SetActive(false);
            }
            infoPanelGameObject.transform.Find("buySellPanel").Find("tabLineImage").GetComponent<Image>().color = new Color(1, 0.5058824f, 0.3529412f);
            buyButton.transform.GetComponent<Image>().color = new Color(1, 0.5058824f, 0.3529412f);
            buyModeButton.GetComponent<Button>().interactable = false;
            sellModeButton.GetComponent<Button>().interactable = true;
            // A price error occurs when the fish balance is below the total. For example, a
            // balance of 250 against 3 × 100 turns the price red and blocks the purchase.
            if((long)Singleton.haveFishDictionary["fish"] < (selectFishPriceInt * selectFishBuyNumberInt)) {
                priceErrorBool = true;
                infoPanelGameObject.transform.Find("buySellPanel").Find("infoPanel").Find("priceTextMesh").GetComponent<TextMeshProUGUI>().color = new Color(1, 0, 0);
            } else {
                priceErrorBool = false;
                infoPanelGameObject.transform.Find("buySellPanel").Find("infoPanel").Find("priceTextMesh").GetComponent<TextMeshProUGUI>().color = new Color(1, 1, 1);
            }
            if(tabModeString == "goods" || tabModeString == "object") {
                int _haveNumber = 0;
                if(Singleton.goodsPositionDictionary.ContainsKey(selectThumbnailGameObject.name)) {
                    _haveNumber = Singleton.goodsPositionDictionary[selectThumbnailGameObject.name].GetDecrypted().Split("+"[0]).Length;
                }
                // A count error occurs when the owned count plus the quantity exceeds the entry's
                // limit. For example, a limit of 10 with 9 owned and 2 to buy gives 11 > 10.
                if(maxGoodsInt < selectFishBuyNumberInt + _haveNumber) {
                    numberErrorBool = true;
                    infoPanelGameObject.transform.Find("buySellPanel").Find("infoPanel").Find("numberTextMesh").GetComponent<TextMeshProUGUI>().color = new Color(1, 0, 0);
                } else {
                    numberErrorBool = false;
                    infoPanelGameObject.transform.Find("buySellPanel").Find("infoPanel").Find("numberTextMesh").GetComponent<TextMeshProUGUI>().color = new Color(1, 1, 1);
                }
            } else {
                numberErrorBool = false;
                infoPanelGameObject.transform.Find("buySellPanel").Find("infoPanel").Find("numberTextMesh").GetComponent<TextMeshProUGUI>().color = new Color(1, 1, 1);
            }
        } else {
            infoPanelGameObject.transform.Find("buySellPanel").Find("infoPanel").Find("numberTextMesh").GetComponent<TextMeshProUGUI>().text = selectFishBuyNumberInt.ToString();
            // Sell mode pays a quarter of the price, rounded down. For example, price 150 × 3 =
            // 450 gives floor(112.5) = 112.
            infoPanelGameObject.transform.Find("buySellPanel").Find("infoPanel").Find("priceTextMesh").GetComponent<TextMeshProUGUI>().text = Mathf.Floor(selectFishPriceInt * selectFishBuyNumberInt / 4f).ToString();
            infoPanelGameObject.transform.Find("buySellPanel").Find("tabLineImage").GetComponent<Image>().color = new Color(0.015686275f, 0.52156866f, 0.69803923f);
            infoPanelGameObject.transform.Find("buySellPanel").Find("buyButton").localPosition = new Vector2(-77, 0);
            infoPanelGameObject.transform.Find("buySellPanel").Find("sellButton").localPosition = new Vector2(77, 6);
            buyButton.transform.GetComponent<Image>().color = new Color(0.015686275f, 0.52156866f, 0.69803923f);
            buyModeButton.GetComponent<Button>().interactable = true;
            sellModeButton.GetComponent<Button>().interactable = false;
            if(tabModeString == "goods" || tabModeString == "object") {
                int _haveNumber = 0;
                if(Singleton.goodsPositionDictionary.ContainsKey(selectThumbnailGameObject.name)) {
                    _haveNumber = Singleton.goodsPositionDictionary[selectThumbnailGameObject.name].GetDecrypted().Split("+"[0]).Length;
                }
                // Selling more units than are owned sets the count error. Money cannot fail when
                // selling, so the price error is cleared.
                if(selectFishBuyNumberInt > _haveNumber) {
                    numberErrorBool = true;
                    infoPanelGameObject.transform.Find("buySellPanel").Find("infoPanel").Find("numberTextMesh").GetComponent<TextMeshProUGUI>().color = new Color(1, 0, 0);
                } else {
                    numberErrorBool = false;
                    infoPanelGameObject.transform.Find("buySellPanel").Find("infoPanel").Find("numberTextMesh").GetComponent<TextMeshProUGUI>().color = new Color(1, 1, 1);
                }
            }
            priceErrorBool = false;
            infoPanelGameObject.transform.Find("buySellPanel").Find("infoPanel").Find("priceTextMesh").GetComponent<TextMeshProUGUI>().color = new Color(1, 1, 1);
        }
        // Refreshes the money display after each recalculation.
        moneySet.setMoneyFunction();
    }

    // 買うか売るで処理が変わる
    public void shopModeCallback(string mode) {
        // Switches between buy and sell. On the "normal" bait, this button applies the bait
        // directly through buyButtonCallback instead.
        SingletonMonoBehaviour<AudioManager>.Instance.PlaySE("click_1", false, false);
        if(tabModeString == "bait" && selectThumbnailGameObject.name == "normal") {
            buyButtonCallback();
        } else {
            if(mode == "buy") {
                shopModeString = "buy";
            } else {
                shopModeString = "sell";
            }
            // The quantity resets to 1 and the panel slides up from -112 to -4 over 0.4 s.
            selectFishBuyNumberInt = 1;
            changePriceFunction();
            iTween.MoveTo(infoPanelGameObject.transform.Find("buySellPanel").gameObject, iTween.Hash("y", -4, "easeType", "easeOutQuad", "delay", 0f, "time", 0.4f, "isLocal", true));
        }
    }

    public void buyButtonCallback() {
        // A blocked trade plays the error sound and shakes the panel. The money display also
        // shakes on a price error, and the owned panel also shakes on a count error.
        if(priceErrorBool || numberErrorBool) {
            SingletonMonoBehaviour<AudioManager>.Instance.PlaySE("bad", false, false);
            iTween.ScaleTo(infoPanelGameObject.transform.Find("buySellPanel").gameObject, iTween.Hash("x", 1.1f, "easeType", "easeOutQuad", "delay", 0f, "time", 0.1f, "isLocal", true));
            iTween.ScaleTo(infoPanelGameObject.transform.Find("buySellPanel").gameObject, iTween.Hash("x", 1, "easeType", "easeOutQuad", "delay", 0.1f, "time", 0.1f, "isLocal", true));
            iTween.ScaleTo(infoPanelGameObject.transform.Find("buySellPanel").gameObject, iTween.Hash("x", 1.1f, "easeType", "easeOutQuad", "delay", 0.2f, "time", 0.1f, "isLocal", true));
            // Only the last tween of the panel calls errorShakeEndFunction. It resets all three
            // shaken objects to scale 1.
            iTween.ScaleTo(infoPanelGameObject.transform.Find("buySellPanel").gameObject, iTween.Hash("x", 1, "easeType", "easeOutQuad", "delay", 0.3f, "time", 0.1f, "isLocal", true, "oncompletetarget", gameObject, "oncomplete", "errorShakeEndFunction"));
            if(priceErrorBool) {
                iTween.ScaleTo(moneySet.gameObject, iTween.Hash("x", 1.1f, "easeType", "easeOutQuad", "delay", 0f, "time", 0.1f, "isLocal", true));
                iTween.ScaleTo(moneySet.gameObject, iTween.Hash("x", 1, "easeType", "easeOutQuad", "delay", 0.1f, "time", 0.1f, "isLocal", true));
                iTween.ScaleTo(moneySet.gameObject, iTween.Hash("x", 1.1f, "easeType", "easeOutQuad", "delay", 0.2f, "time", 0.1f, "isLocal", true));
                iTween.ScaleTo(moneySet.gameObject, iTween.Hash("x", 1, "easeType", "easeOutQuad", "delay", 0.3f, "time", 0.1f, "isLocal", true));
            }
            if(numberErrorBool) {
                iTween.ScaleTo(infoPanelGameObject.transform.Find("havePanel").gameObject, iTween.Hash("x", 1.1f, "easeType", "easeOutQuad", "delay", 0f, "time", 0.1f, "isLocal", true));
                iTween.ScaleTo(infoPanelGameObject.transform.Find("havePanel").gameObject, iTween.Hash("x", 1, "easeType", "easeOutQuad", "delay", 0.1f, "time", 0.1f, "isLocal", true));
                iTween.ScaleTo(infoPanelGameObject.transform.Find("havePanel").gameObject, iTween.Hash("x", 1.1f, "easeType", "easeOutQuad", "delay", 0.2f, "time", 0.1f, "isLocal", true));
                iTween.ScaleTo(infoPanelGameObject.transform.Find("havePanel").gameObject, iTween.Hash("x", 1, "easeType", "easeOutQuad", "delay", 0.3f, "time", 0.1f, "isLocal", true));
            }
        } else {
            // The coin sound plays before any confirmation. Buying a bait different from the
            // current non-"normal" bait asks for confirmation first, and windowOkButton then
            // completes the purchase.
            SingletonMonoBehaviour<AudioManager>.Instance.PlaySE("coin", false, false);
            if(tabModeString == "bait") {
                if(Singleton.selectBaitKeyString == "normal" || Singleton.selectBaitKeyString == selectThumbnailGameObject.name) {
                    buyButtonFunction();
                } else {
                    buyWindowGameObject.transform.Find("window").Find("Text").GetComponent<Text>().text = "エサを変更しますか？";
                    buyWindowGameObject.SetActive(true);
                } 
            } else {
                buyButtonFunction();
            }
        }
    }

    public void errorShakeEndFunction() {
        // Ensures every shaken object ends at its normal size, even if an x-scale tween was
        // interrupted.
        infoPanelGameObject.transform.Find("buySellPanel").localScale = new Vector3(1, 1, 1);
        infoPanelGameObject.transform.Find("havePanel").localScale = new Vector3(1, 1, 1);
        moneySet.transform.localScale = new Vector3(1, 1, 1);
    }

    public void buyButtonFunction() {
        // Performs the trade for the current selection and saves it. Buying deducts price ×
        // quantity. Selling removes entries from the goods position data and pays a quarter of the
        // price, rounded down.
        if(shopModeString == "buy") {
            Analytics.CustomEvent("Shop", new Dictionary<string, object> { { "shop", tabModeString }, { "item", selectThumbnailGameObject.name }, { "mode", "buy" } });
            Singleton.haveFishDictionary["fish"] = (long)Singleton.haveFishDictionary["fish"] - (selectFishPriceInt * selectFishBuyNumberInt);
            if(tabModeString == "bait") {
                // Buying more of the same bait adds time × quantity to the remaining time. Buying
                // a different bait replaces the key and starts from time × quantity alone.
                if(selectThumbnailGameObject.name == Singleton.selectBaitKeyString) {
                    Singleton.selectBaitTimeLong = Singleton.selectBaitTimeLong + (selectFishTimeLong * selectFishBuyNumberInt);
                } else {
                    Singleton.selectBaitKeyString = selectThumbnailGameObject.name;
                    Singleton.selectBaitTimeLong = selectFishTimeLong * selectFishBuyNumberInt;
                }
                // Records a new item start time and saves both bait and item data after a bait
                // purchase.
                Singleton.setTimeFunction("itemStartTime");
                Singleton.saveHaveShopBaitFunction();
                Singleton.saveHaveShopItemFunction();
            } else if(tabModeString == "item") {
                // Item time adds to any existing entry or creates a new entry with time ×
                // quantity. It is then saved like bait.
                if(Singleton.haveShopItemDictionary.ContainsKey(selectThumbnailGameObject.name)) {
                    Singleton.haveShopItemDictionary[selectThumbnailGameObject.name] = (long)Singleton.haveShopItemDictionary[selectThumbnailGameObject.name] + (selectFishTimeLong * selectFishBuyNumberInt);
                } else {
                    Singleton.haveShopItemDictionary.Add(selectThumbnailGameObject.name, selectFishTimeLong * selectFishBuyNumberInt);
                }
                Singleton.setTimeFunction("itemStartTime");
                Singleton.saveHaveShopBaitFunction();
                Singleton.saveHaveShopItemFunction();
            } else if(tabModeString == "goods" || tabModeString == "object") {
                // Marks the key as ever bought, which affects newMarkFunction.
                if(!Singleton.haveShopGoodsDictionary.ContainsKey(selectThumbnailGameObject.name)) {
                    Singleton.haveShopGoodsDictionary.Add(selectThumbnailGameObject.name, 1);
                }
                Singleton.saveHaveShopGoodsFunction();
                // Each unit bought appends one empty entry. "p1" with 2 bought becomes "p1++",
                // which splits to ["p1","",""].
                if(Singleton.goodsPositionDictionary.ContainsKey(selectThumbnailGameObject.name)) {
                    for(int i = 0; i < selectFishBuyNumberInt; i++) {
                        Singleton.goodsPositionDictionary[selectThumbnailGameObject.name] = Singleton.goodsPositionDictionary[selectThumbnailGameObject.name] + "+";
                    }
                } else {
                    // A new key gets quantity − 1 separators. For 3 bought this gives "++", which
                    // splits into 3 empty entries; for 1 bought it gives "", which still splits
                    // into one entry.
                    string _positionString = string.Empty;
                    for(int i = 0; i < selectFishBuyNumberInt; i++) {
                        if(i != 0) {
                            _positionString = _positionString + "+";
                        }
                    }
                    Singleton.goodsPositionDictionary.Add(selectThumbnailGameObject.name, _positionString);
                }
                Singleton.saveGoodsPositionFunction();
                // アチーブメント獲得
                Singleton.checkAchieveFunction("get_goods");
                Singleton.checkAchieveFunction("get_object");
            }
        } else {
            Analytics.CustomEvent("Shop", new Dictionary<string, object> { { "shop", tabModeString }, { "item", selectThumbnailGameObject.name }, { "mode", "sell" } });
            // Selling reads the key's position data, so it expects a goods or object entry that
            // already exists.
            var _positionArray = Singleton.goodsPositionDictionary[selectThumbnailGameObject.name].GetDecrypted().Split("+"[0]);
            string _haveString = string.Empty;
            // Keeps the entries from index n to the end and writes them from last to first. For
            // example, [a,b,c,d] with 1 sold gives "d+c+b".
            for(int i = _positionArray.Length - 1; i >= selectFishBuyNumberInt; i--) {
                _haveString += _positionArray[i];
                if(i != selectFishBuyNumberInt && _positionArray.Length - selectFishBuyNumberInt != 0) {
                    _haveString += "+";
                }
            }
            // When every unit is sold, the key is removed instead of being stored as an empty
            // string, which would still split into one entry.
            if(_positionArray.Length > selectFishBuyNumberInt) {
                Singleton.goodsPositionDictionary[selectThumbnailGameObject.name] = _haveString;
            } else {
                Singleton.goodsPositionDictionary.Remove(selectThumbnailGameObject.name);
            }
            Singleton.saveGoodsPositionFunction();
            Singleton.haveFishDictionary["fish"] = (long)Singleton.haveFishDictionary["fish"] + (int)Mathf.Floor(selectFishPriceInt * selectFishBuyNumberInt / 4f);
        }
        // Saves the balance, recomputes the flags against the new balance, lowers the panel and
        // refreshes the owned display. prevButtonCallback then returns to the grid, because the
        // info panel is still active.
        Singleton.saveHaveFishFunction();
        changePriceFunction();
        buyCloseCallback();
        haveNumberFunction();
        prevButtonCallback();
    }

    // ウィンドウを閉じる
    public void buyCloseCallback() {
        // Puts the buy and sell buttons back at rest and slides the panel down to y -112 over 0.4
        // s.
        SingletonMonoBehaviour<AudioManager>.Instance.PlaySE("click_1", false, false);
        infoPanelGameObject.transform.Find("buySellPanel").Find("buyButton").localPosition = new Vector2(-77, 0);
        infoPanelGameObject.transform.Find("buySellPanel").Find("sellButton").localPosition = new Vector2(77, 0);
        buyModeButton.GetComponent<Button>().interactable = true;
        sellModeButton.GetComponent<Button>().interactable = true;
        iTween.MoveTo(infoPanelGameObject.transform.Find("buySellPanel").gameObject, iTween.Hash("y", -112, "easeType", "easeOutQuad", "delay", 0f, "time", 0.4f, "isLocal", true));
    }

    public void windowOkButton() {
        if(tabModeString == "goods" || tabModeString == "object") {
            Debug.Log("せっち");
        } else {
            // Confirms the bait change prompted by buyButtonCallback, performs the purchase and
            // closes the prompt.
            buyButtonFunction();
            buyWindowGameObject.SetActive(false);
        }
    }

    public void windowCloseButton() {
        // Cancels the bait-change prompt without buying.
        buyWindowGameObject.SetActive(false);
    }

    void addThumbnailFunction(string key, string mode = "") {
        // The land tile is skipped once 25 lands are owned, or while the item tab is active.
        if(key == "add_ground") {
            if(Singleton.haveLandList.Count >= 25 || tabModeString == "item") {
                return;
            }
        }
        // A non-empty mode overrides the tab when choosing which param data to read. The land tile
        // uses this to read shop_item data while the goods tab is active.
        string _modeString = tabModeString;
        if(mode != string.Empty) {
            _modeString = mode;
        }
        Singleton.ShopClass _shopClass;
        Singleton.GoodsClass _levelDictionary;
        string _moneyString = string.Empty;
        int _level = 0;
        if(_modeString == "object") {
            _levelDictionary = JsonUtility.FromJson<Singleton.GoodsClass>(ScriptLocalization.Get("shop_goods/param/" + key));
        } else {
            _levelDictionary = JsonUtility.FromJson<Singleton.GoodsClass>(ScriptLocalization.Get("shop_" + _modeString + "/param/" + key));
        }
        _moneyString = _levelDictionary.money.ToString();
        _level = _levelDictionary.level;
        // levelに合わせて反応させる
        if(_level > Singleton.playerLevelInt) {
            return;
        }
        // A fresh thumbnail is named by its key, because the click handlers and countUpFunction
        // identify the entry through that name.
        GameObject prefab = Instantiate(Resources.Load("Prefabs/UI/thumbnailShopButton")) as GameObject;
        prefab.name = key;
        prefab.transform.parent = contentsGameObject.transform;
        prefab.transform.localScale = new Vector3(1, 1, 1);
        prefab.transform.localPosition = new Vector3(0, 0, 0);
        // A tab-built goods or object shows a small spinning model, fitted like the info panel but
        // into 90 by 68. For example, "2,1,3" gives a scale of 30, reduced to 21, and a y offset
        // of (68-30)/2+13 = 32.
        if(mode == string.Empty && (_modeString == "goods" || _modeString == "object")) {
            float _x = float.Parse(_levelDictionary.size.Split(","[0])[0]);
            float _y = float.Parse(_levelDictionary.size.Split(","[0])[1]);
            float _z = float.Parse(_levelDictionary.size.Split(","[0])[2]);
            float _xz = _x;
            if(_x < _z) {
                _xz = _z;
            }
            float _scale = 0;
            if(_xz > _y) {
                _scale = 90 / _xz;
            } else {
                _scale = 68 / _y;
            }
            float _haveY = _y * _scale;
            GameObject _goodsGameObject = Instantiate(Resources.Load("Prefabs/goods/" + key)) as GameObject;
            _goodsGameObject.transform.parent = prefab.transform.Find("Image");
            _goodsGameObject.transform.localScale = new Vector3(_scale * 0.7f, _scale * 0.7f, _scale * 0.7f);
            _goodsGameObject.transform.localPosition = new Vector3(0, ((68 - _haveY) / 2) + 13, -100);
            _goodsGameObject.transform.localEulerAngles = new Vector3(-20, 0, 0);
            _goodsGameObject.name = "object";
            iTween.RotateBy(_goodsGameObject, iTween.Hash("y", 1, "easeType", "linear", "delay", 0f, "time", 15f, "isLocal", true, "loopType", "loop"));
            prefab.transform.Find("nameText").GetComponent<Text>().text = ScriptLocalization.Get("shop_goods/name/" + key);
        } else {
            // Other entries, including the land tile, show their SVG picture and name. The price
            // is then read again from ShopClass.
            _shopClass = JsonUtility.FromJson<Singleton.ShopClass>(ScriptLocalization.Get("shop_" + _modeString + "/param/" + key));
            _moneyString = _shopClass.money.ToString();
            prefab.transform.Find("Image").GetComponent<SVGImage>().vectorGraphics = Resources.Load("SVG/shop/" + _modeString + "/" + key) as SVGAsset;
            prefab.transform.Find("nameText").GetComponent<Text>().text = ScriptLocalization.Get("shop_" + _modeString + "/name/" + key);
        }
        if(key == "add_ground") {
            // The land price grows with owned land, as the land count × defaultGroundPrice. With 4
            // lands, that is 4 × defaultGroundPrice.
            prefab.transform.Find("numText").GetComponent<Text>().text = (Singleton.haveLandList.Count * Singleton.defaultGroundPrice).ToString();
        } else {
            prefab.transform.Find("numText").GetComponent<Text>().text = _moneyString;
        }
        // The listener captures this thumbnail, so each button reports itself to
        // thumbnailButtonCallback.
        prefab.GetComponent<Button>().onClick.AddListener(() => {
            thumbnailButtonCallback(prefab);
        });
        contentsGameObjectList.Add(prefab);
        // 新規設置可能グッズ発見チェック
        if((_modeString == "goods" || _modeString == "object") && _level == Singleton.playerLevelInt && !Singleton.goodsPositionDictionary.ContainsKey(key)) {
            // A goods or object of exactly the player's level with no position data gets the new
            // mark. Every other goods or object hides its owned badge instead.
            prefab.transform.Find("newImage").gameObject.SetActive(true);
        } else if(_modeString == "goods" || _modeString == "object") {
            prefab.transform.Find("haveImage").gameObject.SetActive(false);
            if(!Singleton.goodsPositionDictionary.ContainsKey(key)) {
                prefab.transform.Find("haveImage").Find("TextMesh").GetComponent<TextMeshProUGUI>().text = "0";
            } else {
                prefab.transform.Find("haveImage").Find("TextMesh").GetComponent<TextMeshProUGUI>().text = Singleton.goodsPositionDictionary[key].GetDecrypted().Split("+"[0]).Length.ToString();
            }
            // Install mode replaces the price with free/total entries. For example, "p1++" shows
            // "2/3". Install mode only lists keys present in goodsPositionDictionary, so this
            // lookup finds the key.
            if(Singleton.shopModeString == "goods") {
                prefab.transform.Find("numText").gameObject.SetActive(false);
                prefab.transform.Find("fishIconImage").gameObject.SetActive(false);
                prefab.transform.Find("haveNumText").gameObject.SetActive(true);
                var _positionArray = Singleton.goodsPositionDictionary[key].GetDecrypted().Split("+"[0]);
                int _restInt = 0;
                for(int i = 0; i < _positionArray.Length; i++) {
                    if(_positionArray[i] == string.Empty) {
                        _restInt++;
                    }
                }
                prefab.transform.Find("haveNumText").GetComponent<Text>().text = _restInt +"/"+ Singleton.goodsPositionDictionary[key].GetDecrypted().Split("+"[0]).Length.ToString();
            }
        }
        if(_modeString == "goods" || _modeString == "object") {
            if(_levelDictionary.sunny_only == 1) {
                // Goods and objects flagged sunny-only show the sun icon on their thumbnail.
                prefab.transform.Find("sunnyImage").gameObject.SetActive(true);
            }
        }
    }

}
