/*
 * Runs the story-making scene, a Unity MonoBehaviour that lets a user or developer build a story
 * page by page with dropdown-driven settings for characters, text, props and background. Awake
 * copies the debug flag, keeps the scene's current skybox and starts the loading fade. Start then
 * picks master or user mode, fills dropdownKeyListDictionary, sets up every dropdown, reloads a
 * saved develop sheet if one exists, and opens the first phase and character tab. getStoryRequest
 * downloads the develop sheet as JSON, and saveFileFunction stores it under
 * Application.persistentDataPath, where loadFileFunction reads it back later. A sticker layout
 * swaps the editor UI for record controls and reroutes the canvas camera while recording.
 */
using System.Collections;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Analytics;
using UnityStandardAssets.ImageEffects;
using CodeStage.AntiCheat.ObscuredTypes;
using SVGImporter;

public partial class MakeScene : MonoBehaviour
{
    [Space (20)]
    public GameObject xPanelGameObject;
    /// <summary>
    /// Recorder started by stickerVideoButtonCallback when a sticker video begins.
    /// </summary>
    public ScreenRecorder screenRecorder;
    [Space (20)]
    public GameObject groundHikousenGameObject;
    public GameObject groundShipGameObject;
    public GameObject groundKamomeGameObject;
    public GameObject groundCloudGameObject;

    private int setStoryMoneyInt = 30;
    private Dictionary<string, string> randomPropsADictionary = new Dictionary<string, string>();
    private Dictionary<string, string> randomPropsBDictionary = new Dictionary<string, string>();
    private Dictionary<string, string> randomPropsCDictionary = new Dictionary<string, string>();
    private string oldGoodsAString = string.Empty;
    private string oldGoodsBString = string.Empty;
    private string oldGoodsCString = string.Empty;
    private string oldGoodsMoveAString = string.Empty;
    private string oldGoodsMoveBString = string.Empty;
    private string oldGoodsMoveCString = string.Empty;

    [Space (20)]
    public GameObject contentsLoadPanelGameObject;

    [Space (20)]
    public Color skybox_default_color;
    /// <summary>
    /// Replaced in Awake by RenderSettings.skybox, so any material assigned in the Inspector is not
    /// kept.
    /// </summary>
    public Material skybox_default;
    public Material skybox_cloudy;
    public Material skybox_sunset;
    public Material skybox_star;
    // The overcast sky's copy of skybox_default, destroyed when the next copy replaces it.
    Material skybox_overcast;
    public Material nowSeaMaterial;
    public Material sea_normal;
    public Material sea_night;
    public Material sea_evening;
    public GameObject seaNormalGameObject;

    [Space (20)]
    public GameObject stickerVideoButtonGameObject;
    public GameObject stickerStillButtonGameObject;
    public GameObject stickerPrevButtonGameObject;
    /// <summary>
    /// When true, Start switches to the sticker layout and Update stops moving the speech bubbles.
    /// </summary>
    private bool stickerBool = false;

    [Space (20)]
    private ObscuredBool developBool = false;
    List<string> fishDropdownKeyList = new List<string>();
    List<string> missionCatDropdownKeyList = new List<string>();
    private string nowSelectCharacterString = "character_a";
    /// <summary>
    /// Together with nowPageInt, picks the page that getNowPageClassFunction returns; it must be
    /// "talk_a" or "talk_b" for a page to be found.
    /// </summary>
    private string nowPhaseString = "talk_a";
    private int nowPageInt = 0;
    private int maxPageInt = 49;
    private int maxTotalPageInt = 49;
    private bool changeSpreadSheetBool = false;
    private string shareUrlString = string.Empty;
    
    [Space (20)]
    public GameObject uiCameraGameObject;
    public GameObject mainCameraGameObject;
    public GameObject canvas;
    public GameObject groundPanelGameObject;
    public GameObject characterPanelGameObject;
    public GameObject cameraPanelGameObject;
    public GameObject directionalLightGameObject;
    GameObject characterAGameObject;
    GameObject characterBGameObject;
    GameObject characterCGameObject;
    public Material groundMaterial;
    public Material mountainMaterial;
    private Vector3 oldCameraPosition = new Vector3(0, 0, 0);

    private List<string> charaAMoveList = new List<string>();
    private List<string> charaBMoveList = new List<string>();
    private List<string> charaCMoveList = new List<string>();

    [Space (20)]
    private bool italicBool = false;
    private bool boldBool = false;
    private int defaultFontSizeInt = 13;
    private string defaultFontColorString = "#777777";
    private int fontSizeInt = 13;
    private string fontColorString = "#777777";

    [Space (20)]
    public Image stillColorImage;
    public SVGImage stillImage;

    [Space (20)]
    public GameObject characterTextPanelGameObject;
    public GameObject playerTextPanelGameObject;
    public GameObject fullTextPanelGameObject;
    public Image colorOutInImage;

    [Space (20)]
    public GameObject characterTabPanelImage;
    public GameObject characterTabPanelGameObject;

    [Space (20)]
    public GameObject characterInfoPanelImage;
    public GameObject characterInfoPanelGameObject;
    public GameObject textInfoPanelGameObject;

    [Space (20)]
    public GameObject commonInfoPanelImage;
    public GameObject commonInfoPanelGameObject;
    public GameObject backgroundInfoPanelImage;
    public GameObject backgroundInfoPanelGameObject;
    
    [Space (20)]
    public Text pageText;
    public GameObject nextPageButtonGameObject;
    public GameObject prevPageButtonGameObject;

    [Space (20)]
    public GameObject missionPresentPanelGameObject;
    public GameObject menuButtonPanelGameObject;
    public GameObject menuButtonGameObject;
    public GameObject doneTextButtonGameObject;
    
    [Space (20)]
    public GameObject logPanelGameObject;
    public GameObject coverGameObject;
    public GameObject postPanelGameObject;
    public GameObject sharePanelGameObject;
    public GameObject windowPanelGameObject;
    private string oldFukidashiTextString = string.Empty;

    [Space (20)]
    public InputField text0InputField;
    public InputField text1InputField;
    public InputField text2InputField;
    public InputField textPlayerInputField;
    public InputField textFullInputField;
    private InputField nowSelectInputField;
    private int nowSelectInputFieldCaretPosition;

    /// <summary>
    /// Replaced in Start with a story whose talk_a and talk_b lists are empty, so page lookups
    /// start at zero pages.
    /// </summary>
    private Singleton.StoryClass storyClass = new Singleton.StoryClass();
    /// <summary>
    /// Stays null until a downloaded or saved develop sheet is parsed, either in saveFileFunction
    /// or in Start.
    /// </summary>
    private DevelopClass developClass;

    /// <summary>
    /// Filled in Start with the key lists below. Dictionary.Add throws on a key it already holds,
    /// so the filling must happen only once per instance.
    /// </summary>
    public Dictionary<string, List<string>> dropdownKeyListDictionary = new Dictionary<string, List<string>>();
    /// <summary>
    /// Each key list starts with placeholder entries such as "empty" or "default". The dictionary
    /// keeps a reference to the same list object, so entries added to a list later can also be seen
    /// through dropdownKeyListDictionary.
    /// </summary>
    List<string> characterDropdownKeyList = new List<string>
    {
        "empty", 
        "empty"
    };
    List<string> faceDropdownKeyList = new List<string>
    {
        "default"
    };
    List<string> fukidashiDropdownKeyList = new List<string>
    {
        "empty"
    };
    List<string> goodsDropdownKeyList = new List<string>
    {
        "empty", 
        "empty"
    };
    List<string> moveDropdownKeyList = new List<string>
    {
        "default"
    };
    List<string> moveUpperDropdownKeyList = new List<string>
    {
        ""
    };
    List<string> stillDropdownKeyList = new List<string>
    {
        "empty"
    };
    List<string> effectDropdownKeyList = new List<string>
    {
        "empty"
    };
    List<string> bgmDropdownKeyList = new List<string>
    {
        "main"
    };
    List<string> seDropdownKeyList = new List<string>
    {
        "stop"
    };
    List<string> sizeDropdownKeyList = new List<string>
    {
        "default"
    };
    List<string> colorDropdownKeyList = new List<string>
    {
        "default"
    };
    List<string> tagDropdownKeyList = new List<string>
    {
        "empty"
    };
    List<string> placeDropdownKeyList = new List<string>
    {
        "default"
    };
    List<string> timeDropdownKeyList = new List<string>
    {
        "realtime"
    };
    List<string> weatherDropdownKeyList = new List<string>
    {
        "random"
    };
    List<string> seasonDropdownKeyList = new List<string>
    {
        "realtime"
    };
    List<string> rotateDropdownKeyList = new List<string>
    {
        "default"
    };
    List<string> zoomDropdownKeyList = new List<string>
    {
        "default"
    };

    /// <summary>
    /// Coroutine that downloads the develop sheet as JSON. The yield waits until the request
    /// finishes. A transport error, or a body that is exactly "ERROR", ends the coroutine without
    /// saving; any other body goes to saveFileFunction under the name "develop".
    /// </summary>
    IEnumerator getStoryRequest()
    {
        StringBuilder url = new StringBuilder("https://script.google.com/macros/s/YOUR_SCRIPT_ID/exec");
        // The using block disposes the request once the coroutine leaves it, on every exit path
        // including the early yield breaks.
        using (WWW www = new WWW(url.ToString()))
        {
            yield return www;
            if (!string.IsNullOrEmpty(www.error))
            {
                Debug.LogError("www Error:" + www.error);
                yield break;
            }
            if (www.text == "ERROR")
            {
                Debug.LogError("www Error:" + www.error);
                yield break;
            }
            else
            {
                saveFileFunction(www.text, "develop");
            }
        }
    }

    /// <summary>
    /// Parses jsonText, serializes it again with JsonUtility and overwrites
    /// persistentDataPath/&lt;fn&gt;.json. Writing the re-serialized object rather than the raw
    /// text keeps only the fields the target class declares. Only IsolatedStorage and IO exceptions
    /// are caught here; any other exception, including one from JSON parsing, passes to the caller.
    /// </summary>
    void saveFileFunction (string jsonText = "", string fn = "develop")
    {
        try
        {
            // The "develop" branch also stores the parsed sheet in developClass and rebuilds the
            // "spreadsheet" dropdown. Any other name is treated as a story and is only written to
            // disk, with no in-memory state changed.
            if (fn == "develop")
            {
                string fileName = Application.persistentDataPath + "/" + fn + ".json";
                DevelopClass developTempClass = JsonUtility.FromJson<DevelopClass>(jsonText);
                developClass = developTempClass;
                // Both counts are checked first so that an empty sheet list, or an empty last
                // sheet, skips the debug log instead of throwing on index zero.
                if (developTempClass.sheet.Count > 0 && developTempClass.sheet[developTempClass.sheet.Count - 1].sheet.Count > 0)
                    Debug.Log(developTempClass.sheet[developTempClass.sheet.Count - 1].sheet[0].PLAYER);
                string json = JsonUtility.ToJson(developTempClass);
                System.IO.StreamWriter streamWriter;
                System.IO.FileInfo fileInfo = new System.IO.FileInfo(fileName);
                // The writer is closed even when a write fails.
                using (streamWriter = fileInfo.CreateText())
                {
                    streamWriter.WriteLine(json);
                    streamWriter.Flush();
                    streamWriter.Close();
                }
                // Runs only after the file is written and closed, so the dropdown is rebuilt from
                // the developClass that was just set.
                initDropdownFunction("spreadsheet");
            }
            else
            {
                string fileName = Application.persistentDataPath + "/" + fn + ".json";
                Singleton.StoryClass storyTempClass = JsonUtility.FromJson<Singleton.StoryClass>(jsonText);
                string json = JsonUtility.ToJson(storyTempClass);
                System.IO.StreamWriter streamWriter;
                System.IO.FileInfo fileInfo = new System.IO.FileInfo(fileName);
                // The writer is closed even when a write fails.
                using (streamWriter = fileInfo.CreateText())
                {
                    streamWriter.WriteLine(json);
                    streamWriter.Flush();
                    streamWriter.Close();
                }
            }
        }
        catch (System.IO.IsolatedStorage.IsolatedStorageException)
        {
            print("ReadFile was not found!!");
        }
        catch (System.IO.IOException)
        {
            print("ReadFile Error!!");
        }
    }

    /// <summary>
    /// Returns the whole text of persistentDataPath/&lt;fileName&gt;.json, or the marker "ERROR"
    /// when it cannot. For example, "develop" reads develop.json, and Start checks the result
    /// against "ERROR" before parsing it.
    /// </summary>
    string loadFileFunction (string fileName = "")
    {
        Debug.Log("okok");

        string text = "ERROR";

        try
        {
            string fname = Application.persistentDataPath + "/" + fileName + ".json";
            System.IO.FileInfo fileInfo = new System.IO.FileInfo(fname);

            // This inner catch takes any exception from opening or reading the file, such as a
            // missing file, so "ERROR" is returned instead of an exception. The outer catches only
            // see failures from building the path or the FileInfo.
            try
            {
                using (System.IO.StreamReader sr = new System.IO.StreamReader(fileInfo.OpenRead(), System.Text.Encoding.UTF8))
                {
                    text = sr.ReadToEnd();
                }
            }
            catch (System.Exception)
            {
                text = "ERROR";
            }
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

        return text;
    }

    // Use this for initialization
    void Awake ()
    {
        // Set first, because the check just below reads it.
        developBool = Singleton.debugBool;

        // Sends an analytics event naming this scene each time it wakes.
        Analytics.CustomEvent("Scene", new Dictionary<string, object>
            {
                { "scene", "MakeScene" }
            });

        if (stickerBool || developBool)
        {
            Singleton.initDictionaryFunction();
        }

        // Saves the skybox the scene loaded with, and its tint, so that later sky changes have a
        // default to return to.
        skybox_default = RenderSettings.skybox;
        skybox_default_color = skybox_default.GetColor("_SkyTint");

        // The loading panel is turned on before its fade-out starts, so the fade begins from a
        // visible panel.
        contentsLoadPanelGameObject.SetActive(true);
        contentsLoadPanelGameObject.GetComponent<AwaBackground>().fadeOutFunction();
        initGroundFunction();
    }

    void Start()
    {
        // In user mode the menu window is shortened to a height of 128 and its phase and tool
        // panels are hidden. Master mode leaves them visible.
        if (!developBool)
        {
            Singleton.storyModeString = "user";
            menuButtonPanelGameObject.transform.Find("windowPanel").GetComponent<RectTransform>().sizeDelta = new Vector2(menuButtonPanelGameObject.transform.Find("windowPanel").GetComponent<RectTransform>().sizeDelta.x, 128);
            menuButtonPanelGameObject.transform.Find("windowPanel").Find("window").Find("phaseText").gameObject.SetActive(false);
            menuButtonPanelGameObject.transform.Find("windowPanel").Find("window").Find("phase0Panel").gameObject.SetActive(false);
            menuButtonPanelGameObject.transform.Find("windowPanel").Find("window").Find("phase1Panel").gameObject.SetActive(false);
            menuButtonPanelGameObject.transform.Find("windowPanel").Find("window").Find("tool1Panel").gameObject.SetActive(false);
        }
        else
        {
            Singleton.storyModeString = "master";
        }
        
        StartCoroutine(countUpCoroutine());
        // Registers each list under the same key that is then passed to initDropdownFunction
        // below, so this block has to come first.
        dropdownKeyListDictionary.Add("character", characterDropdownKeyList);
        dropdownKeyListDictionary.Add("face", faceDropdownKeyList);
        dropdownKeyListDictionary.Add("move", moveDropdownKeyList);
        dropdownKeyListDictionary.Add("move_upper", moveUpperDropdownKeyList);
        dropdownKeyListDictionary.Add("fukidashi", fukidashiDropdownKeyList);
        dropdownKeyListDictionary.Add("goods", goodsDropdownKeyList);
        dropdownKeyListDictionary.Add("still", stillDropdownKeyList);
        dropdownKeyListDictionary.Add("effect", effectDropdownKeyList);
        dropdownKeyListDictionary.Add("bgm", bgmDropdownKeyList);
        dropdownKeyListDictionary.Add("se", seDropdownKeyList);
        dropdownKeyListDictionary.Add("place", placeDropdownKeyList);
        dropdownKeyListDictionary.Add("time", timeDropdownKeyList);
        dropdownKeyListDictionary.Add("weather", weatherDropdownKeyList);
        dropdownKeyListDictionary.Add("season", seasonDropdownKeyList);
        dropdownKeyListDictionary.Add("size", sizeDropdownKeyList);
        dropdownKeyListDictionary.Add("color", colorDropdownKeyList);
        dropdownKeyListDictionary.Add("tag", tagDropdownKeyList);
        dropdownKeyListDictionary.Add("rotate", rotateDropdownKeyList);
        dropdownKeyListDictionary.Add("zoom", zoomDropdownKeyList);
        
        initDropdownFunction("character");
        initDropdownFunction("face");
        initDropdownFunction("move");
        initDropdownFunction("move_upper");
        initDropdownFunction("fukidashi");
        initDropdownFunction("goods");
        initDropdownFunction("still");
        initDropdownFunction("effect");
        initDropdownFunction("bgm");
        initDropdownFunction("se");
        initDropdownFunction("size");
        initDropdownFunction("color");
        initDropdownFunction("tag");
        initDropdownFunction("place");
        initDropdownFunction("time");
        initDropdownFunction("weather");
        initDropdownFunction("season");
        initDropdownFunction("rotate");
        initDropdownFunction("zoom");
        initMissionDropdownFunction(string.Empty);

        // A develop sheet saved by an earlier download is used if there is one. When the file is
        // missing, loadFileFunction returns "ERROR" and the spreadsheet dropdown is not built.
        string developStr = loadFileFunction("develop");
        if (developStr != "ERROR")
        {
            developClass = JsonUtility.FromJson<DevelopClass>(developStr);
            initDropdownFunction("spreadsheet");
        }

        // Both phase lists are created empty rather than left null, so getNowPageClassFunction can
        // compare against Count and return null instead of throwing.
        storyClass = new Singleton.StoryClass();
        storyClass.talk_a = new List<Singleton.PageClass>() { };
        storyClass.talk_b = new List<Singleton.PageClass>() { };

        // Opens the same phase and character that the field defaults already name.
        changePhaseTabFunction("talk_a");
        changeCharacterTabFunction("character_a");
        
        // Sticker layout. The ground is hidden, the camera clears to a flat color with zero alpha
        // and no vignette, the page and menu buttons are replaced by the sticker buttons, the
        // player and full tabs are disabled, the bgm and se dropdowns are swapped for dummies, the
        // camera uses the full viewport, and character_a's field gets a preset line.
        if (stickerBool)
        {
            groundPanelGameObject.SetActive(false);
            mainCameraGameObject.GetComponent<Camera>().clearFlags = CameraClearFlags.SolidColor;
            mainCameraGameObject.GetComponent<Camera>().backgroundColor = new Color32(202, 233, 237, 0);
            mainCameraGameObject.GetComponent<VignetteAndChromaticAberration>().enabled = false;

            nextPageButtonGameObject.SetActive(false);
            prevPageButtonGameObject.SetActive(false);
            menuButtonGameObject.SetActive(false);
            stickerPrevButtonGameObject.SetActive(true);
            stickerStillButtonGameObject.SetActive(true);
            stickerVideoButtonGameObject.SetActive(true);
            characterTabPanelGameObject.transform.Find("player").GetComponent<Button>().enabled = false;
            characterTabPanelGameObject.transform.Find("full").GetComponent<Button>().enabled = false;
            characterTabPanelGameObject.transform.Find("player").Find("Text").gameObject.SetActive(false);
            characterTabPanelGameObject.transform.Find("full").Find("Text").gameObject.SetActive(false);

            commonInfoPanelGameObject.transform.Find("bgmDropdown").gameObject.SetActive(false);
            commonInfoPanelGameObject.transform.Find("seDropdown").gameObject.SetActive(false);
            commonInfoPanelGameObject.transform.Find("bgmDummy").gameObject.SetActive(true);
            commonInfoPanelGameObject.transform.Find("seDummy").gameObject.SetActive(true);
            
            mainCameraGameObject.GetComponent<Camera>().rect = new Rect(0, 0, 1, 1);
            characterTextPanelGameObject.transform.Find("character_a").Find("InputField").GetComponent<InputField>().text = "そんぷ～が\n投稿したようだニャ";
        }

        AudioManager.Instance.StopSE();
    }

    /// <summary>
    /// Starts the screen recording and hides every editing panel and sticker button. It then
    /// renders the canvas through the main camera at plane distance 6, so the canvas content that
    /// remains appears in that camera's image.
    /// </summary>
    public void stickerVideoButtonCallback ()
    {
        AudioManager.Instance.PlaySE("click_1", false, false);
        screenRecorder.StartRecording();

        nextPageButtonGameObject.SetActive(false);
        prevPageButtonGameObject.SetActive(false);
        menuButtonGameObject.SetActive(false);
        characterTabPanelImage.SetActive(false);
        characterTabPanelGameObject.SetActive(false);
        characterInfoPanelImage.SetActive(false);
        characterInfoPanelGameObject.SetActive(false);
        commonInfoPanelImage.SetActive(false);
        commonInfoPanelGameObject.SetActive(false);
        backgroundInfoPanelImage.SetActive(false);
        backgroundInfoPanelGameObject.SetActive(false);
        stickerPrevButtonGameObject.SetActive(false);
        stickerStillButtonGameObject.SetActive(false);
        stickerVideoButtonGameObject.SetActive(false);

        canvas.GetComponent<Canvas>().worldCamera = mainCameraGameObject.GetComponent<Camera>();
        canvas.GetComponent<Canvas>().planeDistance = 6;
    }

    /// <summary>
    /// Shows the editing panels, the page buttons and the sticker buttons again. It does not change
    /// the canvas camera or the menu button.
    /// </summary>
    public void stickerVideoEndFunction ()
    {
        nextPageButtonGameObject.SetActive(true);
        prevPageButtonGameObject.SetActive(true);
        characterTabPanelImage.SetActive(true);
        characterTabPanelGameObject.SetActive(true);
        characterInfoPanelImage.SetActive(true);
        characterInfoPanelGameObject.SetActive(true);
        commonInfoPanelImage.SetActive(true);
        commonInfoPanelGameObject.SetActive(true);
        backgroundInfoPanelImage.SetActive(true);
        backgroundInfoPanelGameObject.SetActive(true);
        stickerPrevButtonGameObject.SetActive(true);
        stickerStillButtonGameObject.SetActive(true);
        stickerVideoButtonGameObject.SetActive(true);
    }

    /// <summary>
    /// Saves the clip held by the main camera's Record component and sets its progress back to 0.
    /// </summary>
    public void stickerSaveVideoFunction()
    {
        mainCameraGameObject.GetComponent<Record>().m_Recorder.Save();
        mainCameraGameObject.GetComponent<Record>().m_Progress = 0;
    }

    /// <summary>
    /// Shows the editing panels and sticker buttons again and puts the canvas back on the UI camera
    /// at plane distance 100, the reverse of stickerVideoButtonCallback. The page and menu buttons
    /// stay hidden.
    /// </summary>
    public void stickerEndVideoFunction ()
    {
        Debug.Log("save save");
        characterTabPanelImage.SetActive(true);
        characterTabPanelGameObject.SetActive(true);
        characterInfoPanelImage.SetActive(true);
        characterInfoPanelGameObject.SetActive(true);
        commonInfoPanelImage.SetActive(true);
        commonInfoPanelGameObject.SetActive(true);
        backgroundInfoPanelImage.SetActive(true);
        backgroundInfoPanelGameObject.SetActive(true);
        stickerPrevButtonGameObject.SetActive(true);
        stickerStillButtonGameObject.SetActive(true);
        stickerVideoButtonGameObject.SetActive(true);
        canvas.GetComponent<Canvas>().worldCamera = uiCameraGameObject.GetComponent<Camera>();
        canvas.GetComponent<Canvas>().planeDistance = 100;
    }
    
    /// <summary>
    /// Only plays the click sound.
    /// </summary>
    public void stickerStillButtonCallback ()
    {
        AudioManager.Instance.PlaySE("click_1", false, false);
    }

    public void stickerPrevButtonCallback ()
    {
        AudioManager.Instance.PlaySE("click_1", false, false);
    }

    // Update is called once per frame
    void Update ()
    {
        // In sticker mode the speech bubbles are left where they are.
        if (stickerBool)
        {
            return;
        }
        // Looks up the three character panels by child name every frame. If a child named
        // character_a, character_b or character_c is renamed, Find returns null.
        changeFukidashiPositionFunction(characterTextPanelGameObject.transform.Find("character_a").gameObject);
        changeFukidashiPositionFunction(characterTextPanelGameObject.transform.Find("character_b").gameObject);
        changeFukidashiPositionFunction(characterTextPanelGameObject.transform.Find("character_c").gameObject);
    }

    /// <summary>
    /// banCopyPasteFunction runs both when the app is paused and when it resumes.
    /// </summary>
    private void OnApplicationPause(bool pauseStatus)
    {
        if (pauseStatus)
        {
            banCopyPasteFunction();
        }
        else
        {
            banCopyPasteFunction();
        }
    }

    /// <summary>
    /// Returns the page at nowPageInt in the list for the current phase. It returns null when the
    /// index is past the end or the phase is not "talk_a" or "talk_b". For example, with three
    /// talk_a pages and nowPageInt 3, the check 3 &gt; 3 fails and null is returned. nowPageInt
    /// must not be negative, because the Count check lets -1 through to the indexer.
    /// </summary>
    Singleton.PageClass getNowPageClassFunction ()
    {
        switch (nowPhaseString)
        {
            case "talk_a":
                if (storyClass.talk_a.Count > nowPageInt)
                {
                    return storyClass.talk_a[nowPageInt];
                }
                else
                {
                    return null;
                }
            case "talk_b":
                if (storyClass.talk_b.Count > nowPageInt)
                {
                    return storyClass.talk_b[nowPageInt];
                }
                else
                {
                    return null;
                }
            default:
                return null;
        }
    }
}
