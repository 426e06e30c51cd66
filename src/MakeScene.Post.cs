/*
 * Lets the player publish the story being made. sendButtonCallback checks that a title and author
 * name were entered and that the fish balance covers setStoryMoneyInt, then starts
 * saveStoryRequest. That coroutine posts the story JSON, writes a local copy named by the server's
 * reply, prepends that id to Singleton.userStoryList, deducts the fee and opens the share panel.
 * Failures go through apiError, which keeps the story as a draft in ObscuredPrefs and shows an
 * error window. The other members return to the index scene and set up the rotating ground
 * scenery.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;
using UnityEngine.UI;
using I2.Loc;
using System.IO.IsolatedStorage;
using SocialConnector;

public partial class MakeScene : MonoBehaviour {

    /// <summary>
    /// Serializable root that JsonUtility can fill: a list of named sheets, each holding a list of
    /// page rows whose fields are all plain strings.
    /// </summary>
    [System.Serializable]
    public class DevelopClass
    {
        public List<DevelopSheetClass> sheet;
    }
    [System.Serializable]
    public class DevelopSheetClass
    {
        public string name;
        public List<DevelopPageClass> sheet;
    }
    [System.Serializable]
    public class DevelopPageClass
    {
        public string MODE;
        public string A;
        public string B;
        public string C;
        public string PLAYER;
        public string FULL;
        public string A_NAME;
        public string B_NAME;
        public string C_NAME;
    }
    /// <summary>
    /// Title and name are copied into storyClass before validation, so storyClass holds what was
    /// typed even when posting is refused.
    /// </summary>
    public void sendButtonCallback()
    {
        SingletonMonoBehaviour<AudioManager>.Instance.PlaySE("click_1");

        storyClass.version = Singleton.version;
        storyClass.title = postPanelGameObject.transform.Find("titleInputField").GetComponent<InputField>().text;
        storyClass.name = postPanelGameObject.transform.Find("nameInputField").GetComponent<InputField>().text;

        // Only an exactly empty string fails, so a whitespace-only title passes. Example: a
        // balance of 90 against a setStoryMoneyInt of 100 refuses the post even with both fields
        // filled.
        if (storyClass.title != string.Empty && storyClass.name != string.Empty && Singleton.haveFishDictionary["fish"] >= setStoryMoneyInt)
        {
            StartCoroutine(saveStoryRequest());
        }
        else
        {
            GameObject _okObj = postPanelGameObject.transform.Find("postButton").gameObject;
            // Four 0.1 s steps delayed by 0, 0.1, 0.2 and 0.3 s widen the button to 1.1, back to
            // 1, to 1.1 and to 1, a 0.4 s shake; only the last step calls errorShakeEndFunction on
            // this object.
            iTween.ScaleTo(_okObj, iTween.Hash("x", 1.1f, "easeType", "easeOutQuad", "delay", 0.0f, "time", 0.1f, "isLocal", true));
            iTween.ScaleTo(_okObj, iTween.Hash("x", 1, "easeType", "easeOutQuad", "delay", 0.1f, "time", 0.1f, "isLocal", true));
            iTween.ScaleTo(_okObj, iTween.Hash("x", 1.1f, "easeType", "easeOutQuad", "delay", 0.2f, "time", 0.1f, "isLocal", true));
            iTween.ScaleTo(_okObj, iTween.Hash("x", 1, "easeType", "easeOutQuad", "delay", 0.3f, "time", 0.1f, "isLocal", true, "oncompletetarget", gameObject, "oncomplete", "errorShakeEndFunction"));

            // The three checks below are independent, so a short balance, an empty title and an
            // empty name can all pulse at once.
            if (Singleton.haveFishDictionary["fish"] < setStoryMoneyInt)
            {
                GameObject _haveFishObj = postPanelGameObject.transform.Find("moneySetPanel").gameObject;
                iTween.ScaleTo(_haveFishObj, iTween.Hash("x", 1.1f, "easeType", "easeOutQuad", "delay", 0.0f, "time", 0.1f, "isLocal", true));
                iTween.ScaleTo(_haveFishObj, iTween.Hash("x", 1, "easeType", "easeOutQuad", "delay", 0.1f, "time", 0.1f, "isLocal", true));
                iTween.ScaleTo(_haveFishObj, iTween.Hash("x", 1.1f, "easeType", "easeOutQuad", "delay", 0.2f, "time", 0.1f, "isLocal", true));
                iTween.ScaleTo(_haveFishObj, iTween.Hash("x", 1, "easeType", "easeOutQuad", "delay", 0.3f, "time", 0.1f, "isLocal", true));
            }

            if (storyClass.title == string.Empty)
            {
                GameObject _titleObj = postPanelGameObject.transform.Find("titleInputField").gameObject;
                iTween.ScaleTo(_titleObj, iTween.Hash("x", 1.1f, "easeType", "easeOutQuad", "delay", 0.0f, "time", 0.1f, "isLocal", true));
                iTween.ScaleTo(_titleObj, iTween.Hash("x", 1, "easeType", "easeOutQuad", "delay", 0.1f, "time", 0.1f, "isLocal", true));
                iTween.ScaleTo(_titleObj, iTween.Hash("x", 1.1f, "easeType", "easeOutQuad", "delay", 0.2f, "time", 0.1f, "isLocal", true));
                iTween.ScaleTo(_titleObj, iTween.Hash("x", 1, "easeType", "easeOutQuad", "delay", 0.3f, "time", 0.1f, "isLocal", true));
            }

            if (storyClass.name == string.Empty)
            {
                GameObject _nameObj = postPanelGameObject.transform.Find("nameInputField").gameObject;
                iTween.ScaleTo(_nameObj, iTween.Hash("x", 1.1f, "easeType", "easeOutQuad", "delay", 0.0f, "time", 0.1f, "isLocal", true));
                iTween.ScaleTo(_nameObj, iTween.Hash("x", 1, "easeType", "easeOutQuad", "delay", 0.1f, "time", 0.1f, "isLocal", true));
                iTween.ScaleTo(_nameObj, iTween.Hash("x", 1.1f, "easeType", "easeOutQuad", "delay", 0.2f, "time", 0.1f, "isLocal", true));
                iTween.ScaleTo(_nameObj, iTween.Hash("x", 1, "easeType", "easeOutQuad", "delay", 0.3f, "time", 0.1f, "isLocal", true));
            }
        }
    }

    /// <summary>
    /// Fills the localized info_share template with the title, " by " plus the author, the
    /// localized hashtag and shareUrlString. It is also called at the end of a successful save, so
    /// shareUrlString must be set before it runs.
    /// </summary>
    public void shareUrlButtonCallback()
    {
        SingletonMonoBehaviour<AudioManager>.Instance.PlaySE("click_1");

        string _text = string.Format(I2.Loc.ScriptLocalization.Get("ui/make/info_share"), storyClass.title, " by " + storyClass.name, I2.Loc.ScriptLocalization.Get("ui/common/hashtag_story"), shareUrlString);

        SocialConnector.SocialConnector.Share(_text);
    }

    /// <summary>
    /// Shared failure path for saving. Storing storyClass as JSON in storyDraftString first means
    /// the entered story survives a failed post. The window is switched to its single OK button and
    /// the post loading panel is hidden.
    /// </summary>
    void apiError(string error = "")
    {
        ObscuredPrefs.SetString("storyDraftString", JsonUtility.ToJson(storyClass));
        ObscuredPrefs.Save();

        windowPanelGameObject.transform.Find("window").Find("buttonPanel").gameObject.SetActive(false);
        windowPanelGameObject.transform.Find("window").Find("okButton").gameObject.SetActive(true);

        windowPanelGameObject.SetActive(true);

        // The maintenance text is chosen for "not found" or any error containing "404 Not Found";
        // with the default empty argument IndexOf returns -1, so the general text shows with empty
        // brackets.
        if (error == "not found" || error.IndexOf("404 Not Found") > -1)
        {
            windowPanelGameObject.transform.Find("window").Find("Text").GetComponent<Text>().text = I2.Loc.ScriptLocalization.Get("ui/error/make_mente") + "\n[" + error + "]";
        }
        else
        {
            windowPanelGameObject.transform.Find("window").Find("Text").GetComponent<Text>().text = I2.Loc.ScriptLocalization.Get("ui/error/make_story") + "\n[" + error + "]";
        }

        GameObject _postLoadingObj = postPanelGameObject.transform.Find("LoadingPanel").gameObject;
        _postLoadingObj.SetActive(false);

        Singleton.openWindowAnimationFunction(windowPanelGameObject.transform.Find("window").gameObject);
    }
    
    /// <summary>
    /// Only hides the window; the draft written by apiError stays in prefs.
    /// </summary>
    public void apiErrorCloseButtonCallback()
    {
        SingletonMonoBehaviour<AudioManager>.Instance.PlaySE("click_1");

        windowPanelGameObject.SetActive(false);
    }

    IEnumerator saveStoryRequest()
    {
        GameObject _postLoadingObj = postPanelGameObject.transform.Find("LoadingPanel").gameObject;
        _postLoadingObj.SetActive(true);

        const string url = "https://www.storyapp.example/api/soc/index.php";
        WWWForm form = new WWWForm();
        form.AddField("mode", "save");
        // The key includes Singleton.storyModeString, so each mode's stories are saved under a
        // separate key.
        form.AddField("key", "story_" + Singleton.storyModeString);
        form.AddField("json", JsonUtility.ToJson(storyClass));

        using (var www = new WWW(url, form))
        {
            yield return www;

            // ネットワークにアクセスできない場合でもwww.errorがnullにならないため、ネットワークエラーはwww.errorの中にある
            if (!string.IsNullOrEmpty(www.error))
            {
                apiError(www.error);
                yield break;
            }

            // A reply without a transport error can still report failure in its body; any text
            // containing "ERROR" is treated as a failure and shown raw.
            if (www.text.IndexOf("ERROR") > -1)
            {
                apiError(www.text);
                yield break;
            }

            // Example: mode "master" and reply "123" give
            // persistentDataPath/story/master/123.json.
            string filePath = Application.persistentDataPath + "/story/" + Singleton.storyModeString + "/" + www.text + ".json";

            try
            {
                string dirPath = Application.persistentDataPath + "/story/" + Singleton.storyModeString;
                if (Directory.Exists(dirPath) == false)
                {
                    Directory.CreateDirectory(dirPath);
                }

                string _json = JsonUtility.ToJson(storyClass);
                StreamWriter streamWriter;
                var fileInfo = new FileInfo(filePath);

                // The writer is closed even when a write fails.
                using (streamWriter = fileInfo.CreateText())
                {
                    streamWriter.WriteLine(_json);
                    streamWriter.Flush();
                    streamWriter.Close();
                }
            }
            catch (IsolatedStorageException)
            {
                apiError("ERROR_SaveFile");
                yield break;
            }
            catch (IOException)
            {
                apiError("ERROR_SaveFile");
                yield break;
            }

            // Master-mode ids are stored with an "m" prefix, the same form used in the share link
            // below.
            if (Singleton.storyModeString == "master")
            {
                Singleton.userStoryList.Insert(0, "m" + www.text);
            }
            else
            {
                Singleton.userStoryList.Insert(0, www.text);
            }
            Singleton.saveUserStoryFunction();

            // The balance is cast to long before subtracting the fee; 250 fish with a fee of 100
            // leaves 150, which saveHaveFishFunction then persists.
            Singleton.haveFishDictionary["fish"] = (long)Singleton.haveFishDictionary["fish"] - setStoryMoneyInt;

            Singleton.saveHaveFishFunction();

            _postLoadingObj.SetActive(false);

            if (Singleton.storyModeString == "master")
            {
                shareUrlString = "http://app.storyapp.example/cat/?m" + www.text;
            }
            else
            {
                shareUrlString = "http://app.storyapp.example/cat/?" + www.text;
            }

            // The share panel is shown and its link text set before shareUrlButtonCallback opens
            // the share sheet.
            postPanelGameObject.SetActive(false);
            sharePanelGameObject.SetActive(true);

            sharePanelGameObject.transform.Find("urlText").GetComponent<Text>().text = shareUrlString;

            shareUrlButtonCallback();

            // Adds one to the makeStoryInt counter for each successful post and saves it at once.
            ObscuredPrefs.SetInt("makeStoryInt", ObscuredPrefs.GetInt("makeStoryInt") + 1);
            ObscuredPrefs.Save();
        }
    }

    /// <summary>
    /// Fetches a fixed story JSON and replaces storyClass with it.
    /// </summary>
    IEnumerator loadStoryRequest()
    {
        Debug.Log("okok");

        const string url = "https://www.storyapp.example/o/soc_story_user/65.json";

        WWW www = new WWW(url);
        yield return www;
        // A failed request keeps the current story.
        if (www.error == null)
        {
            Debug.Log(www.text);
            storyClass = JsonUtility.FromJson<Singleton.StoryClass>(www.text);
        }
        www.Dispose();
    }

    /// <summary>
    /// Plays the click, stops effects and music, shows the loading panel with its fade-in and loads
    /// IndexScene asynchronously through FadeManager.
    /// </summary>
    public void prevIndexButtonCallback()
    {
        SingletonMonoBehaviour<AudioManager>.Instance.PlaySE("click_1");
        SingletonMonoBehaviour<AudioManager>.Instance.StopSE();
        SingletonMonoBehaviour<AudioManager>.Instance.StopBGM();

        contentsLoadPanelGameObject.SetActive(true);
        SingletonMonoBehaviour<FadeManager>.Instance.LoadAsyncLevel("IndexScene");

        contentsLoadPanelGameObject.GetComponent<AwaBackground>().fadeInFunction();
    }
    
    /// <summary>
    /// Each ground layer gets a random starting yaw from 0 to 359, because the integer Random.Range
    /// excludes its maximum; the ship gets no looping tween here.
    /// </summary>
    void initGroundFunction()
    {
        groundHikousenGameObject.transform.localEulerAngles = new Vector3(0, UnityEngine.Random.Range(0, 360), 0);
        groundShipGameObject.transform.localEulerAngles = new Vector3(0, UnityEngine.Random.Range(0, 360), 0);
        groundKamomeGameObject.transform.localEulerAngles = new Vector3(0, UnityEngine.Random.Range(0, 360), 0);
        groundCloudGameObject.transform.localEulerAngles = new Vector3(0, UnityEngine.Random.Range(0, 360), 0);

        // With y of 1 iTween turns one full revolution per cycle, so time is seconds per turn: 240
        // to 299 here, 50 to 54 next and 480 to 539 last; a negative y turns the other way.
        iTween.RotateBy(groundHikousenGameObject, iTween.Hash("y", 1, "easeType", "linear", "delay", 0.0f, "time", 240.0f + UnityEngine.Random.Range(0, 60), "isLocal", true, "loopType", "loop"));
        iTween.RotateBy(groundKamomeGameObject, iTween.Hash("y", -1, "easeType", "linear", "delay", 0.0f, "time", 50.0f + UnityEngine.Random.Range(0, 5), "isLocal", true, "loopType", "loop"));
        iTween.RotateBy(groundCloudGameObject, iTween.Hash("y", -1, "easeType", "linear", "delay", 0.0f, "time", 480.0f + UnityEngine.Random.Range(0, 60), "isLocal", true, "loopType", "loop"));

        // Copies boat_0's world position and rotation from the randomly turned ship onto the place
        // marker so the two line up.
        groundPanelGameObject.transform.Find("place").Find("boat_0").position = groundShipGameObject.transform.Find("ship").Find("boat_0").position;
        groundPanelGameObject.transform.Find("place").Find("boat_0").eulerAngles = groundShipGameObject.transform.Find("ship").Find("boat_0").eulerAngles;
    }
}
