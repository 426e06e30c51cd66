/*
 * Shows the fish balance in a TextMeshPro label, redrawing it whenever the stored balance differs
 * from the last shown value, and opens the purchase scene on top.
 */
using UnityEngine;
using TMPro;
using I2.Loc;
using CodeStage.AntiCheat.ObscuredTypes;

public class Money : MonoBehaviour {

    private ObscuredLong oldNum = 0;
    private void Start()
    {
        setMoneyFunction();
    }

    public void setMoneyFunction()
    {
        gameObject.transform.Find("numberTextMesh").GetComponent<TextMeshProUGUI>().text = Singleton.haveFishDictionary["fish"].ToString();
        oldNum = Singleton.haveFishDictionary["fish"];
    }

    /// <summary>
    /// Polled every frame, so balance changes made elsewhere show up without any call here.
    /// </summary>
    private void Update()
    {
        if ((long)oldNum != (long)Singleton.haveFishDictionary["fish"])
        {
            setMoneyFunction();
        }
    }

    public void purchaseButtonCallback()
    {
        SingletonMonoBehaviour<AudioManager>.Instance.PlaySE("click_1");

        // Additive loading keeps the current scene beneath the purchase UI.
        UnityEngine.SceneManagement.SceneManager.LoadSceneAsync("UI_purchase", UnityEngine.SceneManagement.LoadSceneMode.Additive);
    }
}
