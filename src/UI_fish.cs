/*
 * Builds and runs a fish catalogue screen with a small shop. Choosing a tab rebuilds a grid of
 * thumbnails from the shared Singleton inventory, either by fish type or from the fish named in
 * current missions, and shows the share of that tab's species the player owns. Tapping an owned
 * thumbnail swaps the grid for a detail panel; the buy/sell popup there edits a quantity, checks
 * it against the "fish" balance or the owned count, and writes the result back to Singleton. The
 * back button either returns from the detail panel to the grid or leaves for IndexScene.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.Analytics;
using UnityEngine.UI;
using I2.Loc;
using TMPro;

public class UI_fish : MonoBehaviour
{
    /// <summary>
    /// Loading overlay; shown over the screen while it fades in on start and while the next scene
    /// loads on exit.
    /// </summary>
    public GameObject contentsLoadPanelGameObject;
    /// <summary>
    /// Parent of the thumbnail grid; cleared and refilled on every tab change, and its
    /// RectTransform height is resized to fit the rows.
    /// </summary>
    public GameObject contentsGameObject;

    /// <summary>
    /// The detail panel and the scroll view are never shown at the same time:
    /// thumbnailButtonCallback shows this one, prevButtonCallback shows the grid again.
    /// </summary>
    public GameObject infoPanelGameObject;
    public GameObject scrollViewGameObject;
    public GameObject headerSetGameObject;
    public GameObject footerSetGameObject;
    /// <summary>
    /// Thumbnail last tapped; its name is the fish key used for every inventory lookup, and
    /// prevButtonCallback refreshes its count text after a trade.
    /// </summary>
    public GameObject selectThumbnailGameObject;
    /// <summary>
    /// Owned percentage of the current tab, kept so prevButtonCallback can restore the header text
    /// without rebuilding the grid.
    /// </summary>
    int headerPercentInt;

    /// <summary>
    /// Unit price of the selected fish, taken from its param JSON money field; selling pays a
    /// quarter of it.
    /// </summary>
    int selectFishPriceInt;

    public GameObject buyModeButton;
    public GameObject sellModeButton;
    public GameObject buyButton;

    /// <summary>
    /// Quantity in the buy/sell popup, kept between 1 and 99 by the plus and minus buttons and
    /// reset to 1 whenever a fish or shop mode is chosen.
    /// </summary>
    int selectFishBuyNumberInt = 1;

    /// <summary>
    /// Set by changePriceFunction; buy mode clears the number flag and sell mode clears the price
    /// flag, so at most the flag of the current mode is set when buyButtonCallback checks them.
    /// </summary>
    bool priceErrorBool;
    bool numberErrorBool;

    public Money moneySet;

    /// <summary>
    /// Either "buy" or "sell"; decides prices, colours and which balance buyButtonCallback changes.
    /// </summary>
    string shopModeString = "buy";
    /// <summary>
    /// Current tab name; also the suffix of the header title term, e.g. "mission" gives
    /// "ui/fish/title_fish_mission".
    /// </summary>
    string tabModeString = "bait";

    /// <summary>
    /// Sends one custom analytics event naming this scene each time it loads.
    /// </summary>
    void Awake()
    {
        Dictionary<string, object> parameters = new Dictionary<string, object>();
        parameters.Add("scene", "UI_fish");
        Analytics.CustomEvent("Scene", parameters);
    }

    // Use this for initialization
    void Start()
    {
        // Builds the grid for the "normal" tab before the overlay fades out, so the first frame
        // already has content.
        tabButtonCallback("normal");

        SingletonMonoBehaviour<AudioManager>.Instance.StopSE();


        // The overlay is turned on and then faded out, so the scene starts covered and reveals
        // itself.
        contentsLoadPanelGameObject.SetActive(true);
        contentsLoadPanelGameObject.GetComponent<AwaBackground>().fadeOutFunction();

    }

    // Update is called once per frame
    void Update()
    {

    }

    /// <summary>
    /// ページボタンが押された時に呼ばれるイベント
    /// </summary>
    public void prevButtonCallback()
    {
        SingletonMonoBehaviour<AudioManager>.Instance.PlaySE("click_1");

        // With the detail panel open, back returns to the grid; from the grid itself, back leaves
        // the scene.
        if (infoPanelGameObject.activeSelf)
        {
            scrollViewGameObject.SetActive(true);
            infoPanelGameObject.SetActive(false);
            footerSetGameObject.SetActive(true);

            // Restores the tab header from cached state instead of rebuilding the thumbnails; the
            // mission tab shows no percentage.
            headerSetGameObject.transform.Find("Text").GetComponent<Text>().text = ScriptLocalization.Get("ui/fish/title_fish_" + tabModeString);
            headerSetGameObject.transform.Find("subText").GetComponent<Text>().text = tabModeString == "mission" ? string.Empty : headerPercentInt + "%";

            // The count may have changed through a trade, so the tapped thumbnail's number is
            // rewritten; the key is present because only owned fish get a tap listener.
            selectThumbnailGameObject.transform.Find("numText").GetComponent<Text>().text = Singleton.haveFishDictionary[selectThumbnailGameObject.name].ToString();

            headerSetGameObject.transform.Find("starPanel").gameObject.SetActive(false);
            headerSetGameObject.transform.Find("subText").gameObject.SetActive(true);

            // Recomputes the new marks, since opening a fish removes it from the new list.
            newMarkFunction();
        }
        else
        {
            // Shows the overlay again and starts its fade in while IndexScene loads
            // asynchronously.
            contentsLoadPanelGameObject.SetActive(true);
            SingletonMonoBehaviour<FadeManager>.Instance.LoadAsyncLevel("IndexScene");
            contentsLoadPanelGameObject.GetComponent<AwaBackground>().fadeInFunction();
        }

    }

    /// <summary>
    /// Rebuilds the new marks on the tab buttons from scratch: every mark is first set from the
    /// mission rule, then turned on for each tab that holds a fish still in haveNewFishList.
    /// </summary>
    void newMarkFunction()
    {
        foreach (Transform child in footerSetGameObject.transform.Find("tabButtonPanel"))
        {
            // The mission tab is marked whenever at least one mission exists, not only when there
            // are new fish.
            if (Singleton.haveMissionList.Count > 0 && child.name == "mission")
            {
                child.Find("Image").Find("newImage").gameObject.SetActive(true);
            }
            else
            {
                child.Find("Image").Find("newImage").gameObject.SetActive(false);
            }
        }

        for (var i = 0; i < Singleton.haveNewFishList.Count; i++)
        {
            // Fish data lives as JSON in the localization term "fish/param/<key>", parsed into
            // Singleton.FishClass here and everywhere else in the file.
            var fishClass = JsonUtility.FromJson<Singleton.FishClass>(ScriptLocalization.Get("fish/param/" + Singleton.haveNewFishList[i]));

            // Maps a fish type to the tab that lists it, mirroring the modeList groups in
            // tabButtonCallback: coin and himono fish live under "normal", shell and present under
            // "other", and any other type under a tab of its own name, so a "normal" fish lights
            // the "normal" tab.
            var typeString = fishClass.type;
            if (fishClass.type == "coin" || fishClass.type == "himono")
            {
                typeString = "normal";
            }
            else if (fishClass.type == "shell" || fishClass.type == "present")
            {
                typeString = "other";
            }
            Debug.Log(typeString);

            // The mapped type is used as the child name under tabButtonPanel, so every fish type
            // must resolve to an existing tab for this lookup to find one.
            footerSetGameObject.transform.Find("tabButtonPanel").Find(typeString).Find("Image").Find("newImage").gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// 個別の魚のタブが押された時に呼ばれるイベント
    /// </summary>
    /// <param name="mode">魚のタイプ</param>
    public void tabButtonCallback(string mode)
    {
        SingletonMonoBehaviour<AudioManager>.Instance.PlaySE("click_1");

        tabModeString = mode;

        newMarkFunction();

        // All tabs are reset to enabled grey first, then only the chosen tab is disabled and
        // coloured blue, so exactly one tab looks selected.
        foreach (Transform child in footerSetGameObject.transform.Find("tabButtonPanel"))
        {
            child.GetComponent<Button>().interactable = true;
            child.Find("Text").GetComponent<Text>().color = new Color(146f / 255f, 146f / 255f, 146f / 255f);
        }

        var tabButton = footerSetGameObject.transform.Find("tabButtonPanel").Find(mode).GetComponent<Button>();
        tabButton.interactable = false;
        tabButton.transform.Find("Text").GetComponent<Text>().color = new Color(52f / 255f, 120f / 255f, 246f / 255f);

        // Destroy takes effect at the end of the frame, so the old children are still under the
        // parent while the new ones are added below.
        foreach (Transform child in contentsGameObject.transform)
        {
            Destroy(child.gameObject);
        }

        //プレイヤーの個数をディクショナリにつめる
        var fishDictionary = new Dictionary<string, int>();
        // Collects every owned fish key with its rarity; only the keys are used later, to decide
        // which fish get thumbnails on non-mission tabs.
        foreach (var fish in Singleton.haveFishDictionary)
        {
            var fishClass = JsonUtility.FromJson<Singleton.FishClass>(ScriptLocalization.Get("fish/param/" + fish.Key));
            Debug.Log(fish.Key);
            fishDictionary.Add(fish.Key, fishClass.rare);
        }

        foreach (KeyValuePair<string, int> valuePair in fishDictionary)
        {
            System.Console.WriteLine(valuePair);
        }

        var modeList = new List<string>();

        // A tab can cover several fish types: "normal" lists coin, himono and normal fish, "other"
        // lists shell, other and present, and any other tab lists only its own type.
        if (mode == "normal")
        {
            modeList.Add("coin");
            modeList.Add("himono");
            modeList.Add("normal");
        }
        else if (mode == "other")
        {
            modeList.Add("shell");
            modeList.Add("other");
            modeList.Add("present");
        }
        else if (mode == "mission")
        {
            modeList.Add("mission");
        }
        else
        {
            modeList.Add(mode);
        }

        // Counts every known species of the tab's types, owned or not, as the denominator of the
        // owned percentage.
        var haveCount = 0;

        //総数取得
        var nameList = LocalizationManager.GetTermsList("fish/name");

        for (var i = 0; i < nameList.Count; i++)
        {
            // Terms are listed with their full path, so the third segment is the fish key, e.g.
            // "fish/name/aji" gives "aji".
            var key = nameList[i].Split('/')[2];

            Debug.Log(key);

            var fishClass = JsonUtility.FromJson<Singleton.FishClass>(ScriptLocalization.Get("fish/param/" + key));

            for (var j = 0; j < modeList.Count; j++)
            {
                if (fishClass.type == modeList[j])
                {
                    haveCount++;
                }
            }
        }

        var thumbnailCount = 0;

        // The mission tab lists fish asked for by current missions rather than fish by type, and
        // it is not counted toward any percentage.
        if (mode == "mission")
        {
            for (var i = 0; i < Singleton.haveMissionList.Count; i++)
            {
                // The story file name is the mission key plus "_" plus its story number from
                // characterStoryDictionary, e.g. "key_3"; loadFileFunction falls back to
                // "key_loop" when that file is absent.
                var jsonText = loadFileFunction(Singleton.haveMissionList[i] + "_" + Singleton.characterStoryDictionary[Singleton.haveMissionList[i]]);
                Singleton.StoryClass storyClass = JsonUtility.FromJson<Singleton.StoryClass>(jsonText);

                string missionString;
                // A story whose mission is "loop" takes its mission text from
                // haveLoopMissionDictionary instead of the story file.
                if (storyClass.mission != "loop")
                {
                    missionString = storyClass.mission;
                }
                else
                {
                    missionString = Singleton.haveLoopMissionDictionary[Singleton.haveMissionList[i]];
                }

                // Mission text is a "+"-separated list of entries, each a comma list whose first
                // field is an object key; an entry like "aji,2+x,cat1" yields only "aji", because
                // entries whose second field contains "cat" are skipped.
                var missionArray = missionString.Split('+');

                for (var j = 0; j < missionArray.Length; j++)
                {
                    var missionObjectOptionArray = missionArray[j].Split(',');

                    //ミッションに登場する魚を追加
                    if (missionObjectOptionArray[1].IndexOf("cat") == -1 && ScriptLocalization.Get("fish/name/" + missionObjectOptionArray[0]) != string.Empty)
                    {
                        // Passing the mission key makes the thumbnail show that character's mask
                        // image instead of a new mark.
                        addThumbnailFunction(missionObjectOptionArray[0], Singleton.haveMissionList[i]);
                        thumbnailCount++;
                    }
                }
            }
        }
        else
        {
            // The outer loop over modeList groups thumbnails by type in list order, so the
            // "normal" tab shows coin fish first, then himono, then normal.
            for (var i = 0; i < modeList.Count; i++)
            {
                foreach (var fish in fishDictionary)
                {
                    var fishClass = JsonUtility.FromJson<Singleton.FishClass>(ScriptLocalization.Get("fish/param/" + fish.Key));

                    if (modeList[i] == fishClass.type && ScriptLocalization.Get("fish/name/" + fish.Key) != string.Empty)
                    {
                        addThumbnailFunction(fish.Key);
                        thumbnailCount++;
                    }
                }
            }
        }

        // Four thumbnails per 108-unit row plus a 10-unit margin, e.g. 9 thumbnails give
        // CeilToInt(2.25) = 3 rows and a height of 334.
        contentsGameObject.GetComponent<RectTransform>().sizeDelta = new Vector2(408, 10 + 108 * Mathf.CeilToInt(1.0f * thumbnailCount / 4.0f));

        headerSetGameObject.transform.Find("Text").GetComponent<Text>().text = ScriptLocalization.Get("ui/fish/title_fish_" + mode);

        if (mode == "mission")
        {
            headerSetGameObject.transform.Find("subText").GetComponent<Text>().text = string.Empty;
        }
        else
        {
            // Owned thumbnails over all species of these types, floored, e.g. 3 owned out of 12
            // gives 25%.
            headerPercentInt = (int)Mathf.Floor((float)thumbnailCount / (float)haveCount * 100.0f);

            // Keeps the percentage from going below zero.
            if (headerPercentInt < 0)
            {
                headerPercentInt = 0;
            }

            headerSetGameObject.transform.Find("subText").GetComponent<Text>().text = headerPercentInt + "%";
        }

        // The empty text appears only when no thumbnail was added for this tab.
        if (thumbnailCount > 0)
        {
            scrollViewGameObject.transform.Find("emptyText").gameObject.SetActive(false);
        }
        else
        {
            scrollViewGameObject.transform.Find("emptyText").gameObject.SetActive(true);
        }

        //リストのスクロール位置初期化
        contentsGameObject.transform.localPosition = new Vector2(contentsGameObject.transform.localPosition.x, 0);
    }

    /// <summary>
    /// Returns the story JSON text for a file name such as "key_3", read from Resources/JSON/story
    /// and falling back to "key_loop" when the numbered file is not there.
    /// </summary>
    string loadFileFunction(string fileName = "")
    {
        // The mode is set to "story" just before it is tested, so the Resources branch is the one
        // taken here.
        Singleton.storyModeString = "story";
        Debug.Log(fileName);
        var filePath = string.Empty;
        if (Singleton.storyModeString == "story")
        {
            filePath = "JSON/story/" + fileName;

            // A numbered story that does not exist means the character's loop story applies; the
            // part of the name before the first "_" selects it.
            if (Resources.Load(filePath) == null)
            {
                filePath = "JSON/story/" + fileName.Split('_')[0] + "_loop";

                var textAsset = Resources.Load(filePath) as TextAsset;
                Debug.Log(textAsset.text);
                return textAsset.text;
            }
            else
            {
                var textAsset = Resources.Load(filePath) as TextAsset;
                Debug.Log(textAsset.text);
                return textAsset.text;
            }
        }
        else
        {

            // Reads a saved story from persistentDataPath/story/<mode>/<name>.json; a read failure
            // returns the text "ERROR".
            filePath = Application.persistentDataPath + "/story/" + Singleton.storyModeString + "/" + fileName + ".json";

            string content;
            try
            {
                content = System.IO.File.ReadAllText(filePath);
            }
            catch (System.IO.IsolatedStorage.IsolatedStorageException)
            {
                print("ReadFile was not found!!");
                return "ERROR";
            }
            catch (System.IO.IOException)
            {
                print("ReadFile Error!!");
                return "ERROR";
            }

            return content;
        }
    }

    /// <summary>
    /// Opens the detail panel for a tapped thumbnail: fills name, count, info text, image and
    /// rarity stars, and resets the shop popup to buy mode with quantity 1, hidden below the panel.
    /// </summary>
    void thumbnailButtonCallback(GameObject go)
    {
        SingletonMonoBehaviour<AudioManager>.Instance.PlaySE("click_1");

        // Stored so later trades and prevButtonCallback know which fish key and thumbnail they act
        // on.
        selectThumbnailGameObject = go;

        scrollViewGameObject.SetActive(false);
        infoPanelGameObject.SetActive(true);
        footerSetGameObject.SetActive(false);

        headerSetGameObject.transform.Find("Text").GetComponent<Text>().text = ScriptLocalization.Get("fish/name/" + selectThumbnailGameObject.name);

        infoPanelGameObject.transform.Find("havePanel").Find("numberTextMesh").GetComponent<TextMeshProUGUI>().text = Singleton.haveFishDictionary[selectThumbnailGameObject.name].ToString();

        infoPanelGameObject.transform.Find("infoPanel").Find("infoText").GetComponent<Text>().text = ScriptLocalization.Get("fish/info/" + selectThumbnailGameObject.name);

        var fishClass = JsonUtility.FromJson<Singleton.FishClass>(ScriptLocalization.Get("fish/param/" + selectThumbnailGameObject.name));

        infoPanelGameObject.transform.Find("fishImage").GetComponent<SVGImporter.SVGImage>().vectorGraphics = Resources.Load("SVG/fish/" + selectThumbnailGameObject.name) as SVGImporter.SVGAsset;
        // Scales above 1 are clamped to 1, so large fish are shrunk by their scale but small ones
        // are never enlarged.
        if (fishClass.scale < 1.0f)
        {
            infoPanelGameObject.transform.Find("fishImage").localScale = new Vector3(fishClass.scale, fishClass.scale, fishClass.scale);
        }
        else
        {
            infoPanelGameObject.transform.Find("fishImage").localScale = new Vector3(1.0f, 1.0f, 1.0f);
        }

        headerSetGameObject.transform.Find("starPanel").gameObject.SetActive(true);
        headerSetGameObject.transform.Find("subText").gameObject.SetActive(false);

        // Six stars, star_0 to star_5, are lit up to and including the rarity index, e.g. rare 2
        // lights star_0 through star_2 and leaves three off.
        for (var i = 0; i < 6; i++)
        {
            if (i <= fishClass.rare)
            {
                headerSetGameObject.transform.Find("starPanel").Find("star_" + i).GetComponent<SVGImporter.SVGImage>().vectorGraphics = Resources.Load("SVG/star_on") as SVGImporter.SVGAsset;
            }
            else
            {
                headerSetGameObject.transform.Find("starPanel").Find("star_" + i).GetComponent<SVGImporter.SVGImage>().vectorGraphics = Resources.Load("SVG/star_off") as SVGImporter.SVGAsset;
            }
        }

        //購入UIアクティベート
        shopModeString = "buy";

        // Price and quantity are reset here so a previous fish's values never carry over into the
        // popup.
        selectFishPriceInt = fishClass.money;

        selectFishBuyNumberInt = 1;

        // Buy and sell tabs return to the same height; changePriceFunction later raises the active
        // one by 6 units.
        infoPanelGameObject.transform.Find("buySellPanel").Find("buyButton").localPosition = new Vector2(-77f, 0f);
        infoPanelGameObject.transform.Find("buySellPanel").Find("sellButton").localPosition = new Vector2(77f, 0f);

        buyModeButton.GetComponent<Button>().interactable = true;
        sellModeButton.GetComponent<Button>().interactable = true;

        // Places the popup at y -112, the same closed spot that buyCloseCallback animates it back
        // to; shopModeCallback slides it up to -4.
        infoPanelGameObject.transform.Find("buySellPanel").transform.localPosition = new Vector3(0, -112f, 0);

        selectFishBuyNumberInt = 1;

        // Fish flagged notForSale and all himono fish show the not-for-sale notice.
        if (fishClass.notForSale == 1 || fishClass.type == "himono")
        {
            infoPanelGameObject.transform.Find("notForSellPanel").gameObject.SetActive(true);
        }
        else
        {
            infoPanelGameObject.transform.Find("notForSellPanel").gameObject.SetActive(false);
        }


        // The "fish" entry is the balance that purchases spend and sales add to, so its own detail
        // page hides the owned count.
        if (selectThumbnailGameObject.name == "fish")
        {
            infoPanelGameObject.transform.Find("havePanel").gameObject.SetActive(false);
        }
        else
        {
            infoPanelGameObject.transform.Find("havePanel").gameObject.SetActive(true);
        }

        // The popup is hidden for the balance entry and for fish that cannot be traded, so the
        // trade buttons are unreachable there.
        if (selectThumbnailGameObject.name == "fish" || fishClass.notForSale == 1 || fishClass.type == "himono")
        {
            infoPanelGameObject.transform.Find("buySellPanel").gameObject.SetActive(false);
        }
        else
        {
            infoPanelGameObject.transform.Find("buySellPanel").gameObject.SetActive(true);
        }

        // Viewing a fish clears its new state: every copy of its key leaves the list, the
        // thumbnail mark is hidden, and the list is saved.
        Singleton.haveNewFishList.RemoveAll(s => s == selectThumbnailGameObject.name);
        selectThumbnailGameObject.transform.Find("newImage").gameObject.SetActive(false);
        Singleton.saveHaveNewFishFunction();
    }

    /// <summary>
    /// Raises the quantity by one, capped at 99, and refreshes the price.
    /// </summary>
    public void buyPlusButtonCallback()
    {
        SingletonMonoBehaviour<AudioManager>.Instance.PlaySE("click_1");

        selectFishBuyNumberInt += 1;

        if (selectFishBuyNumberInt > 99)
        {
            selectFishBuyNumberInt = 99;
        }

        changePriceFunction();
    }

    /// <summary>
    /// Lowers the quantity by one, never below 1, and refreshes the price.
    /// </summary>
    public void buyNegativeButtonCallback()
    {
        SingletonMonoBehaviour<AudioManager>.Instance.PlaySE("click_1");

        selectFishBuyNumberInt -= 1;

        if (selectFishBuyNumberInt < 1)
        {
            selectFishBuyNumberInt = 1;
        }
        changePriceFunction();
    }

    /// <summary>
    /// Recomputes the popup for the current shop mode: shows quantity and total, colours the active
    /// tab, and sets the error flag that buyButtonCallback checks.
    /// </summary>
    void changePriceFunction()
    {
        if (shopModeString == "buy")
        {
            infoPanelGameObject.transform.Find("buySellPanel").Find("infoPanel").Find("numberTextMesh").GetComponent<TextMeshProUGUI>().text = selectFishBuyNumberInt.ToString();
            // Buy total is unit price times quantity, e.g. 30 x 3 = 90.
            infoPanelGameObject.transform.Find("buySellPanel").Find("infoPanel").Find("priceTextMesh").GetComponent<TextMeshProUGUI>().text = (selectFishPriceInt * selectFishBuyNumberInt).ToString();

            infoPanelGameObject.transform.Find("buySellPanel").Find("tabLineImage").GetComponent<Image>().color = new Color(1.0f, 129.0f / 255.0f, 90.0f / 255.0f);

            infoPanelGameObject.transform.Find("buySellPanel").Find("buyButton").localPosition = new Vector2(-77f, 6f);
            infoPanelGameObject.transform.Find("buySellPanel").Find("sellButton").localPosition = new Vector2(77f, 0f);

            buyButton.transform.GetComponent<Image>().color = new Color(1.0f, 129.0f / 255.0f, 90.0f / 255.0f);

            buyModeButton.GetComponent<Button>().interactable = false;
            sellModeButton.GetComponent<Button>().interactable = true;

            // A buy total above the "fish" balance sets priceErrorBool and turns the price red.
            if (Singleton.haveFishDictionary["fish"] < selectFishPriceInt * selectFishBuyNumberInt)
            {
                priceErrorBool = true;
                infoPanelGameObject.transform.Find("buySellPanel").Find("infoPanel").Find("priceTextMesh").GetComponent<TextMeshProUGUI>().color = new Color(1f, 0, 0);
            }
            else
            {
                priceErrorBool = false;
                infoPanelGameObject.transform.Find("buySellPanel").Find("infoPanel").Find("priceTextMesh").GetComponent<TextMeshProUGUI>().color = new Color(1f, 1f, 1f);
            }

            numberErrorBool = false;
            infoPanelGameObject.transform.Find("buySellPanel").Find("infoPanel").Find("numberTextMesh").GetComponent<TextMeshProUGUI>().color = new Color(1f, 1f, 1f);
        }
        else
        {
            infoPanelGameObject.transform.Find("buySellPanel").Find("infoPanel").Find("numberTextMesh").GetComponent<TextMeshProUGUI>().text = selectFishBuyNumberInt.ToString();
            // Sell value is a quarter of the buy total, floored, e.g. 30 x 3 = 90 gives 22.
            infoPanelGameObject.transform.Find("buySellPanel").Find("infoPanel").Find("priceTextMesh").GetComponent<TextMeshProUGUI>().text = Mathf.Floor(selectFishPriceInt * selectFishBuyNumberInt / 4.0f).ToString();

            infoPanelGameObject.transform.Find("buySellPanel").Find("tabLineImage").GetComponent<Image>().color = new Color(4.0f / 255.0f, 133.0f / 255.0f, 178.0f / 255.0f);

            infoPanelGameObject.transform.Find("buySellPanel").Find("buyButton").localPosition = new Vector2(-77f, 0);
            infoPanelGameObject.transform.Find("buySellPanel").Find("sellButton").localPosition = new Vector2(77f, 6f);

            buyButton.transform.GetComponent<Image>().color = new Color(4.0f / 255.0f, 133.0f / 255.0f, 178.0f / 255.0f);

            buyModeButton.GetComponent<Button>().interactable = true;
            sellModeButton.GetComponent<Button>().interactable = false;

            // The owned count defaults to 0 when the fish is not in the inventory, so any sale
            // quantity of 1 or more is marked as an error.
            long haveNumberInt = 0;
            //図鑑に登録されてないとぬるぽ落ち回避
            if (Singleton.haveFishDictionary.ContainsKey(selectThumbnailGameObject.name))
            {
                haveNumberInt = (long)Singleton.haveFishDictionary[selectThumbnailGameObject.name];
            }

            // Selling more than is owned sets numberErrorBool and turns the quantity red.
            if (selectFishBuyNumberInt > haveNumberInt)
            {
                numberErrorBool = true;
                infoPanelGameObject.transform.Find("buySellPanel").Find("infoPanel").Find("numberTextMesh").GetComponent<TextMeshProUGUI>().color = new Color(1f, 0, 0);
            }
            else
            {
                numberErrorBool = false;
                infoPanelGameObject.transform.Find("buySellPanel").Find("infoPanel").Find("numberTextMesh").GetComponent<TextMeshProUGUI>().color = new Color(1f, 1f, 1f);
            }

            priceErrorBool = false;
            infoPanelGameObject.transform.Find("buySellPanel").Find("infoPanel").Find("priceTextMesh").GetComponent<TextMeshProUGUI>().color = new Color(1f, 1f, 1f);
        }

        // Refreshes the money display after each recalculation.
        moneySet.setMoneyFunction();
    }

    /// <summary>
    /// Any mode other than "buy" is treated as "sell"; the quantity is reset to 1, the popup
    /// recalculated, and slid up into view over 0.4 seconds.
    /// </summary>
    public void shopModeCallback(string mode)
    {
        SingletonMonoBehaviour<AudioManager>.Instance.PlaySE("click_1");


        if (mode == "buy")
        {
            shopModeString = "buy";
        }
        else
        {
            shopModeString = "sell";
        }

        selectFishBuyNumberInt = 1;

        changePriceFunction();

        //ポップアップ移動
        iTween.MoveTo(infoPanelGameObject.transform.Find("buySellPanel").gameObject, iTween.Hash("y", -4, "easeType", "easeOutQuad", "delay", 0f, "time", 0.4f, "isLocal", true));
    }

    /// <summary>
    /// Either shakes the panels tied to the failed check, or performs the trade, saves it and
    /// returns to the grid.
    /// </summary>
    public void buyButtonCallback()
    {
        // The shake is four 0.1 second x-scale tweens started at delays 0, 0.1, 0.2 and 0.3,
        // ending near 0.4 seconds; the last one calls errorShakeEndFunction to restore scale 1.
        if (priceErrorBool || numberErrorBool)
        {
            SingletonMonoBehaviour<AudioManager>.Instance.PlaySE("bad");
            iTween.ScaleTo(infoPanelGameObject.transform.Find("buySellPanel").gameObject, iTween.Hash("x", 1.1f, "easeType", "easeOutQuad", "delay", 0f, "time", 0.1f, "isLocal", true));
            iTween.ScaleTo(infoPanelGameObject.transform.Find("buySellPanel").gameObject, iTween.Hash("x", 1f, "easeType", "easeOutQuad", "delay", 0.1f, "time", 0.1f, "isLocal", true));

            iTween.ScaleTo(infoPanelGameObject.transform.Find("buySellPanel").gameObject, iTween.Hash("x", 1.1f, "easeType", "easeOutQuad", "delay", 0.2f, "time", 0.1f, "isLocal", true));
            //おわったら元に戻す
            iTween.ScaleTo(infoPanelGameObject.transform.Find("buySellPanel").gameObject,
                iTween.Hash(
                    "x", 1f,
                    "easeType", "easeOutQuad",
                    "delay", 0.3f,
                    "time", 0.1f,
                    "isLocal", true,
                    "oncompletetarget", this.gameObject, "oncomplete", "errorShakeEndFunction")
            );

            // The money display shakes only for a price error and the owned panel only for a
            // quantity error, pointing at the value that blocked the trade.
            if (priceErrorBool)
            {
                iTween.ScaleTo(moneySet.gameObject, iTween.Hash("x", 1.1f, "easeType", "easeOutQuad", "delay", 0f, "time", 0.1f, "isLocal", true));
                iTween.ScaleTo(moneySet.gameObject, iTween.Hash("x", 1f, "easeType", "easeOutQuad", "delay", 0.1f, "time", 0.1f, "isLocal", true));

                iTween.ScaleTo(moneySet.gameObject, iTween.Hash("x", 1.1f, "easeType", "easeOutQuad", "delay", 0.2f, "time", 0.1f, "isLocal", true));
                //おわったら元に戻す
                iTween.ScaleTo(moneySet.gameObject,
                    iTween.Hash(
                        "x", 1f,
                        "easeType", "easeOutQuad",
                        "delay", 0.3f,
                        "time", 0.1f,
                        "isLocal", true)
                );
            }
            if (numberErrorBool)
            {
                iTween.ScaleTo(infoPanelGameObject.transform.Find("havePanel").gameObject, iTween.Hash("x", 1.1f, "easeType", "easeOutQuad", "delay", 0f, "time", 0.1f, "isLocal", true));
                iTween.ScaleTo(infoPanelGameObject.transform.Find("havePanel").gameObject, iTween.Hash("x", 1f, "easeType", "easeOutQuad", "delay", 0.1f, "time", 0.1f, "isLocal", true));

                iTween.ScaleTo(infoPanelGameObject.transform.Find("havePanel").gameObject, iTween.Hash("x", 1.1f, "easeType", "easeOutQuad", "delay", 0.2f, "time", 0.1f, "isLocal", true));
                //おわったら元に戻す
                iTween.ScaleTo(infoPanelGameObject.transform.Find("havePanel").gameObject,
                    iTween.Hash(
                        "x", 1f,
                        "easeType", "easeOutQuad",
                        "delay", 0.3f,
                        "time", 0.1f,
                        "isLocal", true)
                );
            }

        }
        else
        {
            SingletonMonoBehaviour<AudioManager>.Instance.PlaySE("coin");

            if (shopModeString == "buy")
            {
                
                var parameters = new Dictionary<string, object>();
                parameters.Add("shop", "fish");
                parameters.Add("item", selectThumbnailGameObject.name);
                parameters.Add("mode", "buy");
                Analytics.CustomEvent("Shop", parameters);
                
                // A buy adds the quantity to the fish count and takes the full total from the
                // "fish" balance.
                Singleton.haveFishDictionary[selectThumbnailGameObject.name] += selectFishBuyNumberInt;

                Singleton.haveFishDictionary["fish"] -= selectFishPriceInt * selectFishBuyNumberInt;
            }
            else
            {
                
                var parameters = new Dictionary<string, object>();
                parameters.Add("shop", "fish");
                parameters.Add("item", selectThumbnailGameObject.name);
                parameters.Add("mode", "sell");
                Analytics.CustomEvent("Shop", parameters);
                
                // A sale takes the quantity from the fish count and adds a floored quarter of the
                // total to the balance, matching the price shown in sell mode.
                Singleton.haveFishDictionary[selectThumbnailGameObject.name] -= selectFishBuyNumberInt;

                Singleton.haveFishDictionary["fish"] += (int)Mathf.Floor(selectFishPriceInt * selectFishBuyNumberInt / 4.0f);
            }


            infoPanelGameObject.transform.Find("havePanel").Find("numberTextMesh").GetComponent<TextMeshProUGUI>().text = Singleton.haveFishDictionary[selectThumbnailGameObject.name].ToString();


            // Inventory is saved before the popup is recalculated, so the saved state always
            // includes the trade.
            Singleton.saveHaveFishFunction();

            // Recalculating with the new counts updates the error flags before the popup closes.
            changePriceFunction();


            buyCloseCallback();
            // The detail panel is still open here, so this returns to the grid and refreshes the
            // tapped thumbnail's count.
            prevButtonCallback();
        }
    }

    /// <summary>
    /// Called when the last shake tween finishes; puts all three shaken objects back to scale 1 in
    /// case the overlapping tweens left one slightly off.
    /// </summary>
    public void errorShakeEndFunction()
    {
        infoPanelGameObject.transform.Find("buySellPanel").localScale = new Vector3(1, 1, 1);
        infoPanelGameObject.transform.Find("havePanel").localScale = new Vector3(1, 1, 1);
        moneySet.transform.localScale = new Vector3(1, 1, 1);
    }

    /// <summary>
    /// Puts both shop tabs back to the same height, enables both mode buttons and slides the popup
    /// down to y -112 over 0.4 seconds.
    /// </summary>
    public void buyCloseCallback()
    {
        SingletonMonoBehaviour<AudioManager>.Instance.PlaySE("click_1");

        infoPanelGameObject.transform.Find("buySellPanel").Find("buyButton").localPosition = new Vector2(-77f, 0f);
        infoPanelGameObject.transform.Find("buySellPanel").Find("sellButton").localPosition = new Vector2(77f, 0f);

        buyModeButton.GetComponent<Button>().interactable = true;
        sellModeButton.GetComponent<Button>().interactable = true;

        //ポップアップ閉じる
        iTween.MoveTo(infoPanelGameObject.transform.Find("buySellPanel").gameObject, iTween.Hash("y", -112, "easeType", "easeOutQuad", "delay", 0f, "time", 0.4f, "isLocal", true));
    }

    /// <summary>
    /// Creates one grid thumbnail from the prefab, named after the fish key; a non-empty chara
    /// marks it as a mission entry and picks the cat image for its mask.
    /// </summary>
    void addThumbnailFunction(string key, string chara = "")
    {
        var fishClass = JsonUtility.FromJson<Singleton.FishClass>(ScriptLocalization.Get("fish/param/" + key));
        GameObject prefab = Instantiate(Resources.Load("Prefabs/UI/thumbnailButton")) as GameObject;
        prefab.name = key;
        // Setting parent keeps the world transform, so the local scale is reset to 1 and the local
        // position to zero afterwards to fit the grid layout.
        prefab.transform.parent = contentsGameObject.transform;
        prefab.transform.localScale = new Vector3(1, 1, 1);

        Debug.Log(fishClass.scale + "-" + key);

        // Same scale rule as the detail panel: scales below 1 shrink the image, larger ones are
        // clamped to 1.
        if (fishClass.scale < 1.0f)
        {
            prefab.transform.Find("Image").localScale = new Vector3(fishClass.scale, fishClass.scale, fishClass.scale);
        }
        else
        {
            prefab.transform.Find("Image").localScale = new Vector3(1f, 1f, 1f);
        }

        prefab.transform.localPosition = new Vector3(0, 0, 0);
        prefab.transform.Find("Image").GetComponent<SVGImporter.SVGImage>().vectorGraphics = Resources.Load("SVG/fish/" + key) as SVGImporter.SVGAsset;
        prefab.transform.Find("nameText").GetComponent<Text>().text = ScriptLocalization.Get("fish/name/" + key);

        //図鑑に登録されていたらロック解除
        if (Singleton.haveFishDictionary.ContainsKey(key))
        {
            prefab.transform.Find("numText").GetComponent<Text>().text = Singleton.haveFishDictionary[key].ToString();


            // Only owned fish get a tap listener, so unowned fish, including those in missions,
            // cannot open the detail panel.
            prefab.GetComponent<Button>().onClick.AddListener(() =>
            {
                thumbnailButtonCallback(prefab);
            });
        }
        else
        {
            // Unowned fish show the "not have" text instead of a count.
            prefab.transform.Find("numText").GetComponent<Text>().text = ScriptLocalization.Get("ui/fish/not_have");
        }


        // The balance entry hides its count text.
        if (key == "fish")
        {
            prefab.transform.Find("numText").gameObject.SetActive(false);
        }

        //ミッション用ならマスク画像に
        if (chara != string.Empty)
        {
            prefab.transform.Find("maskImageLine").gameObject.SetActive(true);

            prefab.transform.Find("maskImage").gameObject.SetActive(true);
            prefab.transform.Find("maskImage").Find("Image").GetComponent<SVGImporter.SVGImage>().vectorGraphics = Resources.Load("SVG/cat/" + chara) as SVGImporter.SVGAsset;
        }
        else
        {

            //就いたことのない魚だったら
            if (Singleton.haveNewFishList.Contains(key))
            {
                prefab.transform.Find("newImage").gameObject.SetActive(true);
            }
            else
            {
                prefab.transform.Find("newImage").gameObject.SetActive(false);
            }
        }


    }
}
