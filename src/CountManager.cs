/*
 * Keeps one persistent object that ticks the shared game state once a second, settles item and
 * bait timers across app suspension, and shows the pop-up panels for anti-cheat detections and
 * earned achievements. On pausing, the time is stored under itemStartTime; on resuming, the
 * elapsed amount is subtracted from every held item timer and from the selected bait timer.
 * Achievement banners share achiveDelayFloat, so several awarded together play one after another
 * instead of overlapping.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Collections;
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class CountManager : SingletonMonoBehaviour<CountManager>
{
    /// <summary>
    /// This is the start delay, in seconds, for the next achievement banner. Each banner adds 6.6,
    /// so three awarded at once start at 0, 6.6 and 13.2. Each banner gives its slot back 6.3
    /// seconds after its own delay.
    /// </summary>
    private float achiveDelayFloat = 0.0f;
    
    public void Awake()
    {
        // A duplicate removes only this component and leaves its GameObject in place.
        if (this != SingletonMonoBehaviour<CountManager>.Instance)
        {
            Destroy(this);
        }
        else
        {
            DontDestroyOnLoad(gameObject);
            // Runs for as long as this object lives, across scene loads. WaitForSeconds follows
            // Time.timeScale, so a scale of 0 stops the ticks.
            StartCoroutine(countUpCoroutine());
        }
    }

    private IEnumerator countUpCoroutine()
    {
        const float WAIT_SECONDS = 1.0f;

        while (true)
        {
            yield return new WaitForSeconds(WAIT_SECONDS);

            Singleton.countDownFunction();
        }
    }

    /// <summary>
    /// Called with true when the app goes to the background and with false when it returns. The
    /// time stored under itemStartTime on pause is what getTimeFunction measures from on resume.
    /// </summary>
    private void OnApplicationPause(bool pauseStatus)
    {
        //バックグラウンドに行った時
        if (pauseStatus)
        {
            //リクエスト受け取り終了日時を現在のものにする
            Singleton.setTimeFunction("itemStartTime");

            //持っているアイテムのタイマー、保存状態を再生
            Singleton.saveHaveShopBaitFunction();
            Singleton.saveHaveShopItemFunction();

        }else{ //戻ってきたとき
            //バックグラウンドに行った時からの経過時間を計算
            ulong passTimeLong = Singleton.getTimeFunction ("itemStartTime");

            //それを持っているアイテムのタイマーから減らしていく
            List<string> itemKeyList = new List<string> (Singleton.haveShopItemDictionary.Keys);
            foreach (string itemString in itemKeyList) {
                Singleton.haveShopItemDictionary [itemString] = (ObscuredLong)((long)Singleton.haveShopItemDictionary [itemString] - (long)passTimeLong);
                // Timers stop at zero: a timer of 30 with 50 elapsed gives -20 and is set to 0.
                if ((long)Singleton.haveShopItemDictionary [itemString] <= 0) {
                    Singleton.haveShopItemDictionary [itemString] = 0;
                }
            }

            // The selected bait timer is settled the same way, stopping at zero.
            Singleton.selectBaitTimeLong = (ObscuredLong)((long)Singleton.selectBaitTimeLong - (long)passTimeLong);
            if((long)Singleton.selectBaitTimeLong <= 0){
                Singleton.selectBaitTimeLong = 0;
            }
        }

        //バックグラウンドに行った時の処理
        if (pauseStatus && !Singleton.skipReloadBool)
        {
            // The index scene's clock and timer state is written to ObscuredPrefs. Save flushes it
            // before the app is suspended, and the scene is then reloaded through LoadingScene.
            if (Singleton.indexBool)
            {
                //バックグラウンド直前のゲーム情報を保持する
                Singleton.setTimeFunction("fishStartTime");
                ObscuredPrefs.SetString("clockModeString", Singleton.indexScene.clockModeString);
                ObscuredPrefs.SetString("timerModeString", Singleton.indexScene.timerModeString);
                ObscuredPrefs.SetString("timerStateString", Singleton.indexScene.timerStateString);
                ObscuredPrefs.SetInt("pauseTimerCount", Singleton.indexScene.timerNowTime);
                Singleton.setTimeFunction("pauseTimerTime");
                ObscuredPrefs.Save();

                //タイマー中だったら、撮影中フラグを解除
                if (!Singleton.indexScene.shutterButtonGameObject.transform.Find("shootImage").gameObject.activeSelf)
                {
                    Singleton.indexScene.shutterButtonCallback();
                }

                // The flag is set before the load request, so the index scene can see that it is
                // leaving through LoadingScene.
                Singleton.indexScene.gotoLoadingBool = true;
                SceneManager.LoadScene("LoadingScene");

            }
            // LoadScene only takes effect later in the frame, so the flag is still cleared after
            // the request.
            if(Singleton.catBool){
                SceneManager.LoadScene("LoadingScene");
                Singleton.catBool = false;
            }
        }
    }

    //改造判定が下りた時
    public void OnTimeCheatingDetected()
    {
        Debug.Log("Time cheating Detected!");
        openWindowFunction(I2.Loc.ScriptLocalization.Get("ui/detected/time"));
    }

    public void OnSpeedHackDetected()
    {
        Debug.Log("Time cheating Detected!");
        openWindowFunction(I2.Loc.ScriptLocalization.Get("ui/detected/speed"));
    }

    public void OnObscuredCheatingDetected()
    {
        Debug.Log("Time cheating Detected!");
        openWindowFunction(I2.Loc.ScriptLocalization.Get("ui/detected/obscured"));
    }

    public void OnInjectionDetected()
    {
        Debug.Log("Time cheating Detected!");
        openWindowFunction(I2.Loc.ScriptLocalization.Get("ui/detected/injection"));
    }

    /// <summary>
    /// The panel is parented to the object named Canvas and given unit scale, a centred position
    /// and zero offsets. With zero offsets its rect matches its anchors.
    /// </summary>
    private void openWindowFunction(string errorText)
    {
        //改造検出ウィンドウを開く
        GameObject detectedPanel = Instantiate(Resources.Load("Prefabs/common/DetectedPanel")) as GameObject;
        detectedPanel.transform.parent = GameObject.Find("Canvas").transform;
        detectedPanel.transform.localScale = new Vector3(1f, 1f, 1f);
        detectedPanel.transform.localPosition = new Vector3(0, 0f, 0);
        detectedPanel.GetComponent<RectTransform>().offsetMin = new Vector2(0f, 0f);
        detectedPanel.GetComponent<RectTransform>().offsetMax = new Vector2(0f, 0f);

        //テキスト
        detectedPanel.transform.Find("window").Find("Text").GetComponent<Text>().text = errorText;

        Singleton.openWindowAnimationFunction(detectedPanel.transform.Find("window").gameObject);
    }

    /// <summary>
    /// icon picks the SVG resource ui_achieve_icon_ followed by the number. The panel moves to y
    /// 152 after the queued delay, returns to y 211 six seconds later, and is then destroyed by
    /// endAchieveFunction.
    /// </summary>
    public void getAchievementFunction(int icon, string mainText, string subText)
    {
        GameObject achievePanel = Instantiate(Resources.Load("Prefabs/common/AchievementPanel")) as GameObject;
        if (GameObject.Find("CanvasHeaderFooter")) {
            achievePanel.transform.parent = GameObject.Find ("CanvasHeaderFooter").transform;
        } else {
            achievePanel.transform.parent = GameObject.Find("Canvas").transform;
        }
        achievePanel.transform.localScale = new Vector3(1f, 1f, 1f);
        achievePanel.transform.localPosition = new Vector3(0, 211f, 0);

        //テキストを設定
        achievePanel.transform.Find("Text").GetComponent<Text>().text = mainText;
        achievePanel.transform.Find("subText").GetComponent<Text>().text = subText;

        //実績アイコン画像を読み込み、描写
        achievePanel.transform.Find("Image").GetComponent<SVGImporter.SVGImage>().vectorGraphics = (SVGImporter.SVGAsset)Resources.Load("SVG/ui/ui_achieve_icon_" + icon);

        //画面の下にウィンドウを移動し、その後元に戻してくる
        iTween.MoveTo(achievePanel, iTween.Hash("y", 152, "easeType", "linear", "delay", achiveDelayFloat, "time", 0.3f, "isLocal", true));
        // oncompletetarget is this manager, so the destroy call is sent here with the panel as its
        // parameter.
        iTween.MoveTo(achievePanel, iTween.Hash("y", 211, "easeType", "linear", "delay", achiveDelayFloat + 6.0f, "time", 0.3f, "isLocal", true, "oncompletetarget", gameObject, "oncomplete", "endAchieveFunction", "oncompleteparams", achievePanel));

        //シェアボタンで実績を共有する
        string msgStr = String.Format(I2.Loc.ScriptLocalization.Get("ui/achievement/sns"), mainText, I2.Loc.ScriptLocalization.Get("ui/common/hashtag"), I2.Loc.ScriptLocalization.Get("info/share_url"));
        achievePanel.transform.Find("shareButton").GetComponent<Button>().onClick.AddListener(() => shareButtonCallback(msgStr));

        // The slot is freed by this manager, which outlives the scene, so a scene change that
        // destroys the panel and its tweens first does not keep the slot taken.
        Invoke("freeAchieveDelayFunction", achiveDelayFloat + 6.3f);
        // The next banner waits for this one's 6.6-second slot.
        achiveDelayFloat += 6.6f;
    }

    void endAchieveFunction(GameObject go)
    {
        Destroy(go);
    }

    /// <summary>
    /// This undoes one 6.6-second step, so the queue shortens as banners finish.
    /// </summary>
    void freeAchieveDelayFunction()
    {
        achiveDelayFloat -= 6.6f;
    }

    /// <summary>
    /// The share text is composed once, when the banner is created, from the localized message,
    /// hashtag and URL.
    /// </summary>
    void shareButtonCallback(string msg)
    {
        SocialConnector.SocialConnector.Share(msg);
    }
}
