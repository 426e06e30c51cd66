/*
 * Drives a frosted background panel. It can scroll two child images in a loop, and it fades its
 * CanvasGroup alpha out or in over 0.4 s with iTween. Fading out deactivates the panel; fading in
 * lets FadeManager's pending scene load activate.
 */
using UnityEngine;

public class AwaBackground : UnityEngine.MonoBehaviour {

	/// <summary>
	/// When true, Start moves the children "Image_0" and "Image_1" up by 155.5 local units in a
	/// loop, taking 16 s and 32 s, so the second moves at half the speed.
	/// </summary>
	public bool scrollBool = false;

	// Use this for initialization
	void Start () {
		if (scrollBool) {
			iTween.MoveTo(transform.Find("Image_0").gameObject, iTween.Hash(
				"y", transform.Find("Image_0").localPosition.y + 155.5f,
				"easeType", "linear",
				"delay", 0f,
				"time", 320f / 20f,
				"isLocal", true,
				"loopType", "loop"
			));
			iTween.MoveTo(transform.Find("Image_1").gameObject, iTween.Hash(
				"y", transform.Find("Image_1").localPosition.y + 155.5f,
				"easeType", "linear",
				"delay", 0f,
				"time", 640f / 20f,
				"isLocal", true,
				"loopType", "loop"
			));
		}
	}
	
	// Update is called once per frame
	void Update () {
	}

	//すりガラスフェードアウト
	public void fadeOutFunction () {
		//イベント上書き
		gameObject.GetComponent<CanvasGroup>().alpha = 1f;
		// iTween resolves the update and completion callbacks by name on this object, so
		// UpdateAlphaHandler and the completion methods must keep their names.
		iTween.ValueTo (gameObject, 
			iTween.Hash ("from", 1, 
				"to", 0, 
				"easeType", "easeOutQuad",
				"delay", 0f,
				"time", 0.4f,
				"onupdate", "UpdateAlphaHandler",
				"onupdatetarget", gameObject,
				"oncompletetarget", gameObject, 
				"oncomplete", "completeFadeOutFunction"));
	}

	//すりガラスフェードイン
	public void fadeInFunction () {
		//イベント上書き
		gameObject.GetComponent<CanvasGroup>().alpha = 0f;
		iTween.ValueTo (gameObject, 
			iTween.Hash ("from", 0, 
				"to", 1, 
				"easeType", "easeOutQuad",
				"delay", 0f,
				"time", 0.4f,
				"onupdate", "UpdateAlphaHandler",
				"onupdatetarget", gameObject,
				"oncompletetarget", gameObject, 
				"oncomplete", "completeFadeInFunction"));
	}

	/// <summary>
	/// Needs a scene load requested through FadeManager before the fade-in ends, since this reads
	/// its async operation; ARScene's back button requests it first.
	/// </summary>
	void completeFadeInFunction () {
		SingletonMonoBehaviour<FadeManager>.Instance.async.allowSceneActivation = true;
	}

	/// <summary>
	/// Runs once alpha reaches 0 and switches the whole panel object off.
	/// </summary>
	void completeFadeOutFunction () {
		gameObject.SetActive (false);
	}

	void UpdateAlphaHandler (float alpha) {
		GetComponent<CanvasGroup> ().alpha = alpha;
	}
}
