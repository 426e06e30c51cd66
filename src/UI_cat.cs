/*
 * Drives a cat-list screen: the footer tabs rebuild a scrollable list of thumbnail buttons from
 * shared Singleton state, using the heart dictionary for the friend tab and the history list for
 * the other tab. Tapping a thumbnail opens a profile panel with a rotating 3D model and status
 * text. From the profile, the message button spends fish, moves the cat to the front of the
 * history and plays a timed chat. The chat is built from localized terms and stickers by starting
 * delayed bubble coroutines. A successful chat stores a "callCharacter" entry of the form
 * name=seconds. The movie bubble hands this component to the ad manager, and movieEndFunction
 * rewrites that entry's wait to zero.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine.UI;
using UnityEngine.Analytics;
using SocialConnector;
using CodeStage.AntiCheat.ObscuredTypes;

public class UI_cat : MonoBehaviour
{
	/// <summary>
	/// Reference handed to the ad manager in movieButtonCallback; OnDestroy clears it there again.
	/// </summary>
	public UI_cat uiCat;
	private int selectFishBuyNumberInt = 1;
	private string shopModeString = "buy";
	/// <summary>
	/// Panel that pulses together with the pressed button when there is not enough fish to send a
	/// message.
	/// </summary>
	public GameObject moneySetPanel;
	/// <summary>
	/// Overlay faded out in Start and faded in again when prevButtonCallback leaves for the index
	/// scene.
	/// </summary>
	public GameObject contentsLoadPanelGameObject;
	public GameObject resetWindowPanelGameObject;
	/// <summary>
	/// Parent of the thumbnail buttons; tabButtonCallback sets its height to 41 units per row.
	/// </summary>
	public GameObject contentsGameObject;
	/// <summary>
	/// Parent of the chat bubbles; its height doubles as the running y offset, because each new
	/// bubble adds its own height to it.
	/// </summary>
	public GameObject contentsMessageGameObject;
	public GameObject infoPanelGameObject;
	public GameObject scrollViewGameObject;
	public GameObject messageScrollViewGameObject;

	public GameObject headerSetGameObject;
	public GameObject footerSetGameObject;

	/// <summary>
	/// Thumbnail tapped last; its name is the cat key used by the profile, reset, share, message
	/// and movie callbacks, so it must be set before any of them runs.
	/// </summary>
	public GameObject selectThumbnailGameObject;

	/// <summary>
	/// Floored percentage of the localized cat list that is in the heart dictionary; set by
	/// tabButtonCallback and reused by prevButtonCallback to restore the header.
	/// </summary>
	private int headerPercentInt;
	/// <summary>
	/// Current footer tab; prevButtonCallback uses it to pick the header text when it returns from
	/// a profile.
	/// </summary>
	private string tabModeString = "friend";
	private int selectFishPriceInt;

	public GameObject forcedButtonGameObject;
	public GameObject messageButtonGameObject;

	public GameObject loadingPanelGameObject;

	/// <summary>
	/// Button of the most recently created movie bubble; it stays null until a movie bubble exists,
	/// and movieEndFunction relabels it.
	/// </summary>
	private Button movieButton;

	void Awake ()
	{
		// Records one analytics event each time this screen is loaded.
		Analytics.CustomEvent ("Scene", new Dictionary<string, object> {
			{ "scene", "UI_cat" },
		});
	}
	// Use this for initialization
	void Start ()
	{
		// The friend tab is built first, so the list is filled before the load overlay fades out.
		tabButtonCallback ("friend");

		SingletonMonoBehaviour<AudioManager>.Instance.StopSE ();

		contentsLoadPanelGameObject.SetActive (true);
		contentsLoadPanelGameObject.GetComponent<AwaBackground> ().fadeOutFunction ();
	
		// Flag stays true while this screen exists; OnDestroy sets it back to false.
		Singleton.catBool = true;
	}

	void OnDestroy ()
	{
		Singleton.catBool = false;
		// Drops the reference handed over in movieButtonCallback, since this component is being
		// destroyed, and hides the banner shown for messages.
		SingletonMonoBehaviour<AdmobManager>.Instance.uiCat = null;
		SingletonMonoBehaviour<AdmobManager>.Instance.BannerHide ();
	}

	/// <summary>
	/// Waits time seconds, then appends one bubble. The content height is read after the wait, so
	/// calls started together stack in the order of their delays. A message of "movie" makes a
	/// movie button, "sticker=name" makes a sticker, and any other text becomes a text bubble.
	/// </summary>
	IEnumerator addFukidashiFunction (float time = 0f, string message = "", bool player = false, bool lastMessage = false)
	{
		yield return new WaitForSeconds (time);
		// Current content height; the new bubble's height plus its gap is added to it, and the sum
		// becomes the new content height.
		float createPosYFloat = contentsMessageGameObject.GetComponent<RectTransform> ().sizeDelta.y;
		Vector2 localPositionVector;
		string fukidashiString;
		if (player) {
			// Player bubbles use an x offset of -10, character bubbles +10; the text branch may
			// change y to -6.5 for single lines.
			localPositionVector = new Vector2 (-10f, -10f);
			fukidashiString = "messageFukidashiPlayer";
		} else {
			localPositionVector = new Vector2 (10f, -10f);
			fukidashiString = "messageFukidashiCharacter";
		}

		string hourString = System.DateTime.Now.Hour.ToString ();
		string minuteString = System.DateTime.Now.Minute.ToString ();
		// Zero-pads both parts, so 9 hours and 5 minutes become "09:05".
		if (hourString.Length < 2) {
			hourString = "0" + hourString;
		}
		if (minuteString.Length < 2) {
			minuteString = "0" + minuteString;
		}

		string timeString = hourString + ":" + minuteString;

		GameObject _fukidashiGameObject = Instantiate (Resources.Load ("Prefabs/UI/" + fukidashiString))as GameObject;
		_fukidashiGameObject.transform.parent = contentsMessageGameObject.transform;
		_fukidashiGameObject.transform.localScale = new Vector3 (1f, 1f, 1f);
		_fukidashiGameObject.transform.localPosition = new Vector3 (0, 0, 0);
		if (player == false) {
			// Only character bubbles show an icon, loaded from the selected cat's SVG.
			_fukidashiGameObject.transform.Find ("maskImage").Find ("Image").GetComponent<SVGImporter.SVGImage> ().vectorGraphics = (SVGImporter.SVGAsset)Resources.Load ("SVG/cat/" + selectThumbnailGameObject.name);
		}
		// All three content variants are hidden first, so exactly one of them is switched back on
		// below.
		_fukidashiGameObject.transform.Find ("stickerImage").gameObject.SetActive (false);
		_fukidashiGameObject.transform.Find ("fukidashiImage").gameObject.SetActive (false);
		_fukidashiGameObject.transform.Find ("movieButton").gameObject.SetActive (false);
		if (message == "movie") {
			_fukidashiGameObject.transform.Find ("movieButton").gameObject.SetActive (true);
			// A movie bubble has a fixed size of 196 by 110; with the 8-unit gap it adds 118 to
			// the content height.
			_fukidashiGameObject.GetComponent<RectTransform> ().sizeDelta = new Vector2 (196f, 110f);

			_fukidashiGameObject.transform.Find ("movieButton").GetComponent<Button> ().onClick.AddListener (() => {
				movieButtonCallback ();
			});
			// Kept so that movieEndFunction can relabel and disable the newest movie button.
			movieButton = _fukidashiGameObject.transform.Find ("movieButton").GetComponent<Button> ();

			_fukidashiGameObject.transform.Find ("movieButton").Find ("numText").GetComponent<Text> ().text = timeString;
			createPosYFloat = createPosYFloat + 118f;
		} else if (message.IndexOf ("sticker=") > -1) {
			_fukidashiGameObject.transform.Find ("stickerImage").gameObject.SetActive (true);
			// The text after "=" is the asset name, so "sticker=cat_ok_0" loads
			// "SVG/sticker/cat_ok_0".
			_fukidashiGameObject.transform.Find ("stickerImage").GetComponent<SVGImporter.SVGImage> ().vectorGraphics = (SVGImporter.SVGAsset)Resources.Load ("SVG/sticker/" + message.Split ("="[0]) [1]);
			// A sticker bubble has a fixed size of 180 by 154; with the 8-unit gap it adds 162.
			_fukidashiGameObject.GetComponent<RectTransform> ().sizeDelta = new Vector2 (180f, 154f);
			_fukidashiGameObject.transform.Find ("stickerImage").Find ("numText").GetComponent<Text> ().text = timeString;
			createPosYFloat = createPosYFloat + 162f;
		} else {
			_fukidashiGameObject.transform.Find ("fukidashiImage").gameObject.SetActive (true);
			_fukidashiGameObject.transform.Find ("fukidashiImage").Find ("numText").GetComponent<Text> ().text = timeString;

			Text _messageText = _fukidashiGameObject.transform.Find ("fukidashiImage").Find ("messageText").GetComponent<Text> ();
			_messageText.text = message;
			// Text width is capped at 284 units; narrower text keeps its preferred width.
			if (_messageText.preferredWidth > 284f) {
				_messageText.rectTransform.sizeDelta = new Vector2 (284f, _messageText.preferredHeight);
			} else {
				_messageText.rectTransform.sizeDelta = new Vector2 (_messageText.preferredWidth, _messageText.preferredHeight);
			}

			// The bubble is 20 units taller than the text. A text height of 32 or less is forced
			// to 32 with a shallower y offset, so a 24-tall line gives a 32 bubble and the content
			// grows by 40, while 60-tall text gives an 80 bubble and grows by 88.
			float _fukuidashiYSizeFloat = _messageText.rectTransform.sizeDelta.y + 20f;
			if (_messageText.rectTransform.sizeDelta.y <= 32f) {
				_fukuidashiYSizeFloat = 32f;
				_messageText.rectTransform.sizeDelta = new Vector2 (_messageText.preferredWidth, 32f);
				if (player) {
					localPositionVector = new Vector2 (-10f, -6.5f);
				} else {
					localPositionVector = new Vector2 (10f, -6.5f);
				}
			}

			// The bubble image is 20 units wider than the text, and the bubble root gets the same
			// height as the bubble image.
			_messageText.transform.parent.GetComponent<RectTransform> ().sizeDelta = new Vector2 (_messageText.rectTransform.sizeDelta.x + 20f, _fukuidashiYSizeFloat);
			_messageText.transform.localPosition = localPositionVector;
			_messageText.transform.parent.parent.GetComponent<RectTransform> ().sizeDelta = new Vector2 (_messageText.transform.parent.parent.GetComponent<RectTransform> ().sizeDelta.x, _fukuidashiYSizeFloat);

			createPosYFloat = createPosYFloat + (_fukuidashiYSizeFloat + 8f);
		}

		contentsMessageGameObject.GetComponent<RectTransform> ().sizeDelta = new Vector2 (contentsMessageGameObject.GetComponent<RectTransform> ().sizeDelta.x, createPosYFloat);

		// Once the content is taller than the 238-unit view, it is shifted up by the excess so
		// that the newest bubble stays visible; a height of 300 gives y 62.
		if (contentsMessageGameObject.GetComponent<RectTransform> ().sizeDelta.y > 238f) {
			contentsMessageGameObject.transform.localPosition = new Vector2 (contentsMessageGameObject.transform.localPosition.x, contentsMessageGameObject.GetComponent<RectTransform> ().sizeDelta.y - 238f);
		}
	}

	void Update ()
	{
	
	}

	/// <summary>
	/// Every tab button is re-enabled in grey, then the chosen one is disabled in blue so it cannot
	/// be pressed again. After that the list is rebuilt for the chosen mode.
	/// </summary>
	public void tabButtonCallback (string mode)
	{
		SingletonMonoBehaviour<AudioManager>.Instance.PlaySE ("click_1");
		tabModeString = mode;
		newMarkFunction ();
		foreach (Transform tabButtonPanel in footerSetGameObject.transform.Find("tabButtonPanel")) {
			tabButtonPanel.GetComponent<Button> ().interactable = true;
			tabButtonPanel.Find ("Text").GetComponent<Text> ().color = new Color (0.572549f, 0.572549f, 0.572549f);
		}
		Button selectButton = footerSetGameObject.transform.Find("tabButtonPanel").Find (mode).GetComponent<Button> ();
		selectButton.interactable = false;
		selectButton.transform.Find ("Text").GetComponent<Text> ().color = new Color (0.2039216f, 0.4705882f, 0.9647059f);

		// Destroy takes effect at the end of the frame, so the new thumbnails are added alongside
		// old ones that vanish afterwards.
		foreach (Transform thumbnailButton in contentsGameObject.transform) {
			Destroy (thumbnailButton.gameObject);	
		}
		// The total comes from the comma-separated localized cat list. The percentage always
		// counts the heart dictionary, whichever tab is active: 7 of 30 gives floor(23.3) = 23.
		string[] _catListArray = I2.Loc.ScriptLocalization.Get ("info/cat_list").Split (","[0]);
		headerPercentInt =(int)Mathf.Floor ((float)Singleton.characterHeartDictionary.Count / (float)_catListArray.Length * 100f);
		if (mode == "friend") {
			foreach (KeyValuePair<string, ObscuredInt> _characterHeart in Singleton.characterHeartDictionary) {
				addThumbnailFunction (_characterHeart.Key);
			}
			// 41 units per row, so 5 cats give a height of 205.
			contentsGameObject.GetComponent<RectTransform> ().sizeDelta = new Vector2 (contentsGameObject.GetComponent<RectTransform> ().sizeDelta.x, 41 * Singleton.characterHeartDictionary.Count);

			headerSetGameObject.transform.Find("Text").GetComponent<Text>().text = string.Format(I2.Loc.ScriptLocalization.Get("ui/cat/title_cat_friend"), Singleton.characterHeartDictionary.Count);
			headerSetGameObject.transform.Find("subText").GetComponent<Text>().text = headerPercentInt + "%";

			if (Singleton.characterHeartDictionary.Count > 0) {
				scrollViewGameObject.transform.Find("emptyText").gameObject.SetActive (false);
			} else {
				scrollViewGameObject.transform.Find("emptyText").gameObject.SetActive (true);
			}
		} else {
			for (int i = 0; i < Singleton.catHistoryList.Count; i++) {
				addThumbnailFunction (Singleton.catHistoryList [i]);
			}
			contentsGameObject.GetComponent<RectTransform> ().sizeDelta = new Vector2 (contentsGameObject.GetComponent<RectTransform> ().sizeDelta.x, 41 * Singleton.catHistoryList.Count);

			// Tabs other than friend take their title from "ui/cat/title_cat_" plus the mode and
			// show no percentage.
			headerSetGameObject.transform.Find("Text").GetComponent<Text>().text = I2.Loc.ScriptLocalization.Get ("ui/cat/title_cat_" + mode);
			headerSetGameObject.transform.Find("subText").GetComponent<Text>().text = string.Empty;

			if (Singleton.catHistoryList.Count > 0) {
				scrollViewGameObject.transform.Find("emptyText").gameObject.SetActive (false);
			} else {
				scrollViewGameObject.transform.Find("emptyText").gameObject.SetActive (true);
			}
		}

		// Scrolls the list back to the top after the rebuild.
		contentsGameObject.transform.localPosition = new Vector2 (contentsGameObject.transform.localPosition.x, 0f);
	}

	/// <summary>
	/// Only the friend tab can show the new mark, and only while haveNewCatList has any entry;
	/// every other tab's mark is hidden.
	/// </summary>
	void newMarkFunction ()
	{
		foreach (Transform tabButtonPanel in footerSetGameObject.transform.Find("tabButtonPanel")) {
			tabButtonPanel.Find ("Image").Find ("newImage").gameObject.SetActive (false);

			if (tabButtonPanel.name == "friend") {
				if (Singleton.haveNewCatList.Count > 0) {
					tabButtonPanel.Find ("Image").Find ("newImage").gameObject.SetActive (true);
				}
			}
		}
	}

	public void snsButtonCallback ()
	{
		SingletonMonoBehaviour<AudioManager>.Instance.PlaySE ("click_1");

		// Shares the localized text with a PNG in streaming assets named after the selected cat
		// key.
		StartCoroutine (Share (I2.Loc.ScriptLocalization.Get ("ui/cat/sns_info"), string.Empty, Application.streamingAssetsPath + "/" + selectThumbnailGameObject.name + ".png"));
	}

	private IEnumerator Share (string text, string url, string streamAssetsImagePath)
	{
		// The image is read through WWW because the streaming assets path may not be a plain file
		// path on every platform; a plain file path gets the file scheme, which WWW needs. It is
		// then written to the cache folder so the share call gets a real file.
		WWW _www = new WWW ((streamAssetsImagePath.Contains ("://") ? string.Empty : "file://") + streamAssetsImagePath);

		yield return _www;

		// The file name is fixed, so each share overwrites the previous image.
		var _imagePath = Application.temporaryCachePath + "/shareimage.png";

		// ファイルを生成
		File.WriteAllBytes (_imagePath, _www.bytes);
		_www.Dispose ();

		SocialConnector.SocialConnector.Share (text, url, _imagePath);
	}

	/// <summary>
	/// Opens the confirmation window and hides the model's children while it is open; both answers
	/// show them again.
	/// </summary>
	public void resetStoryButtonCallback ()
	{
		SingletonMonoBehaviour<AudioManager>.Instance.PlaySE ("click_1");
		resetWindowPanelGameObject.SetActive (true);
		Singleton.openWindowAnimationFunction (resetWindowPanelGameObject.transform.Find ("window").gameObject);

		foreach (Transform transform in infoPanelGameObject.transform.Find("window").Find("character")) {
			transform.gameObject.SetActive (false);
		}
	}

	/// <summary>
	/// Sets the cat's story index back to 0 and removes the cat from the loop-mission dictionary
	/// and the mission list. Each store is saved only when something was removed, and the reset
	/// button is hidden afterwards.
	/// </summary>
	public void resetStoryYesButtonCallback ()
	{
		SingletonMonoBehaviour<AudioManager>.Instance.PlaySE ("click_1");
		resetWindowPanelGameObject.SetActive (false);

		Singleton.characterStoryDictionary [selectThumbnailGameObject.name] = 0;
		Singleton.saveCharacterStoryFunction ();

		if (Singleton.haveLoopMissionDictionary.ContainsKey (selectThumbnailGameObject.name) == true) {
			Singleton.haveLoopMissionDictionary.Remove (selectThumbnailGameObject.name);
			Singleton.saveHaveLoopMissionFunction ();
		}

		if (Singleton.haveMissionList.Contains (selectThumbnailGameObject.name) == true) {
			// RemoveAll also removes any duplicate entries of the key.
			Singleton.haveMissionList.RemoveAll (s => s == selectThumbnailGameObject.name);
			Singleton.saveHaveMissionFunction ();
		}

		foreach (Transform transform in infoPanelGameObject.transform.Find("window").Find("character")) {
			transform.gameObject.SetActive (true);
		}

		infoPanelGameObject.transform.Find ("resetStoryButton").gameObject.SetActive (false);
	}

	public void resetStoryNoButtonCallback ()
	{
		SingletonMonoBehaviour<AudioManager>.Instance.PlaySE ("click_1");
		resetWindowPanelGameObject.SetActive (false);
		foreach (Transform transform in infoPanelGameObject.transform.Find("window").Find("character")) {
			transform.gameObject.SetActive (true);
		}
	}

	public void closeInfoButtonCallback ()
	{
		SingletonMonoBehaviour<AudioManager>.Instance.PlaySE ("click_1");
		infoPanelGameObject.SetActive (false);
		scrollViewGameObject.SetActive (true);
	}

	public void prevMessageButtonCallback ()
	{
		SingletonMonoBehaviour<AudioManager>.Instance.PlaySE ("click_1");
		SingletonMonoBehaviour<AdmobManager>.Instance.BannerHide ();
		messageScrollViewGameObject.SetActive (false);
		scrollViewGameObject.SetActive (true);
	}

	/// <summary>
	/// With the profile open, the button returns to the list and restores the tab's header;
	/// otherwise it fades in the overlay and loads IndexScene.
	/// </summary>
	public void prevButtonCallback ()
	{
		SingletonMonoBehaviour<AudioManager>.Instance.PlaySE ("click_1");
		if (infoPanelGameObject.activeSelf == true) {
			SingletonMonoBehaviour<AdmobManager>.Instance.BannerHide ();
			scrollViewGameObject.SetActive (true);
			infoPanelGameObject.SetActive (false);
			footerSetGameObject.SetActive (true);
			// The header goes back to that of the tab the profile was opened from.
			headerSetGameObject.transform.Find("Text").GetComponent<Text>().text = string.Format(I2.Loc.ScriptLocalization.Get ("ui/cat/title_cat_" + tabModeString), Singleton.characterHeartDictionary.Count);
			headerSetGameObject.transform.Find("subText").GetComponent<Text>().text = tabModeString == "friend" ? headerPercentInt + "%" : string.Empty;
		} else {
			contentsLoadPanelGameObject.SetActive (true);
			SingletonMonoBehaviour<FadeManager>.Instance.LoadAsyncLevel ("IndexScene");
			contentsLoadPanelGameObject.GetComponent<AwaBackground> ().fadeInFunction ();
		}
	}

	/// <summary>
	/// Builds the profile for the tapped thumbnail: texts, model, new-mark cleanup, then status
	/// text. The park, main-character and reset checks run later than the call check, so later
	/// matches overwrite the earlier text and buttons.
	/// </summary>
	void thumbnailButtonCallback (GameObject go)
	{
		SingletonMonoBehaviour<AudioManager>.Instance.PlaySE ("click_1");
		selectThumbnailGameObject = go;

		infoPanelGameObject.SetActive (true);
		infoPanelGameObject.transform.Find ("window").Find ("text").Find ("nameText").GetComponent<Text> ().text = I2.Loc.ScriptLocalization.Get ("cat_" + selectThumbnailGameObject.name + "/name");
		// Indexing throws if the key is missing from the heart dictionary, which also applies to
		// keys coming from the history tab.
		infoPanelGameObject.transform.Find ("window").Find ("text").Find ("heartText").GetComponent<Text> ().text = Singleton.characterHeartDictionary [selectThumbnailGameObject.name].ToString ();
		infoPanelGameObject.transform.Find ("window").Find ("text").Find ("infoText").GetComponent<Text> ().text = I2.Loc.ScriptLocalization.Get ("cat_" + selectThumbnailGameObject.name + "/info");

		// Removes the previous profile's model before a new one is created.
		foreach (Transform transform in infoPanelGameObject.transform.Find("window").Find("character")) {
			Destroy (transform.gameObject);
		}

		// The model path comes from a localized term and falls back to "custom/" plus the key when
		// that term is empty.
		string _modelString = I2.Loc.ScriptLocalization.Get ("cat_" + selectThumbnailGameObject.name + "/model");
		if (_modelString == string.Empty || _modelString == null) {
			_modelString = "custom/" + selectThumbnailGameObject.name;
		}

		GameObject _charcater = Instantiate (Resources.Load ("Prefabs/cat/" + _modelString))as GameObject;
		_charcater.name = selectThumbnailGameObject.name;
		_charcater.transform.parent = infoPanelGameObject.transform.Find ("window").Find ("character");
		_charcater.transform.localScale = new Vector3 (40f, 40f, 40f);
		_charcater.transform.localPosition = new Vector3 (0f, -68f, -196f);
		// The 180-degree turn on y sets the starting angle; iTween below keeps rotating it.
		_charcater.transform.localEulerAngles = new Vector3 (0f, 180f, 0f);
		// Only direct children are checked. Materials whose name contains "body" or "face" are
		// renamed to that word and given the cat's textures from "Textures/cat/<key>/".
		foreach (Transform tmp in _charcater.transform) {
			if (tmp.GetComponent<Renderer> () != null) {
				Material[] _materialArray = tmp.GetComponent<Renderer> ().materials;
				for (int i = 0; i < _materialArray.Length; i++) {
					if (_materialArray [i].name.IndexOf ("body") != -1) {
						_materialArray [i].name = "body";
						_materialArray [i].mainTexture = (Texture)Resources.Load ("Textures/cat/" + selectThumbnailGameObject.name + "/body");
					} else if (_materialArray [i].name.IndexOf ("face") != -1) {
						_materialArray [i].name = "face";
						//テクスチャ付与
						_materialArray [i].mainTexture = (Texture)Resources.Load ("Textures/cat/" + selectThumbnailGameObject.name + "/face_default");
					} 
				}
			} 
		}

		// A RotateBy amount of 1 is one full turn, so the model spins once every 15 seconds and
		// loops.
		iTween.RotateBy (_charcater, iTween.Hash (
			"y", 1,
			"easeType", "linear",
			"delay", 0f,
			"time", 15f,
			"isLocal", true,
			"loopType", "loop"));
		
		// Viewing a cat clears its new mark in the list, in the saved list and on the tab.
		Singleton.haveNewCatList.RemoveAll(s => s == selectThumbnailGameObject.name);
		selectThumbnailGameObject.transform.Find ("newImage").gameObject.SetActive (false);
		Singleton.saveHaveNewCatFunction ();
		newMarkFunction ();

		// The stored value has the form name=seconds, as written by messageButtonCallback or
		// movieEndFunction.
		string _callCharacterString = ObscuredPrefs.GetString ("callCharacter");

		// Any stored call replaces both message buttons with a time text, even when it belongs to
		// another cat.
		if (_callCharacterString != string.Empty) {
			string[] _stringArray = _callCharacterString.Split ("="[0]);
			ulong _ulongTime = ulong.Parse(_stringArray[1]);
			string _messageString = string.Empty;
			if (_stringArray [0] == selectThumbnailGameObject.name) {
				// When the time value exceeds the stored seconds, the arrival text is shown.
				// Otherwise the remaining minutes are floored with a minimum of 1: stored 600 and
				// value 250 give 350 / 60, which is 5 minutes.
				if (Singleton.getTimeFunction ("callCharacterTime") > _ulongTime) {
					_messageString = I2.Loc.ScriptLocalization.Get ("ui/message/came_character");
				} else {
					int _minuteInt = Mathf.FloorToInt ((float)(_ulongTime - Singleton.getTimeFunction ("callCharacterTime")) / 60);
					if (_minuteInt <= 0) {
						_minuteInt = 1;
					}
					_messageString = string.Format (I2.Loc.ScriptLocalization.Get ("ui/message/left_character"), _minuteInt);
				}
			} else {
				_messageString = I2.Loc.ScriptLocalization.Get ("ui/message/other_character");
			}
			infoPanelGameObject.transform.Find ("window").Find ("timeText").gameObject.SetActive (true);
			infoPanelGameObject.transform.Find ("window").Find ("messageButton").gameObject.SetActive (false);
			infoPanelGameObject.transform.Find ("window").Find ("forcedButton").gameObject.SetActive (false);
			infoPanelGameObject.transform.Find ("window").Find ("timeText").GetComponent<Text> ().text = _messageString;
		} else {
			infoPanelGameObject.transform.Find ("window").Find ("timeText").gameObject.SetActive (false);
			infoPanelGameObject.transform.Find ("window").Find ("messageButton").gameObject.SetActive (true);
			infoPanelGameObject.transform.Find ("window").Find ("forcedButton").gameObject.SetActive (true);
		}

		//公園感じ
		List<string> _parkCharacterList = new List<string>();
		// Entries are separated by "@", and the part before "&" in each entry is a cat key; a
		// match, or a match on messageCharacterKey, shows the park text.
		_parkCharacterList.AddRange (ObscuredPrefs.GetString ("parkCharacterKey").Split ("@"[0]));

		bool _parkBool = false;
		for (int i = 0; i < _parkCharacterList.Count; i++) {
			if (_parkCharacterList [i].Split ("&" [0]) [0] == selectThumbnailGameObject.name) {
				_parkBool = true;
			}
		}
		if (ObscuredPrefs.GetString ("messageCharacterKey") == selectThumbnailGameObject.name) {
			_parkBool = true;
		}
		if (_parkBool == true) {
			infoPanelGameObject.transform.Find ("window").Find ("timeText").gameObject.SetActive (true);
			infoPanelGameObject.transform.Find ("window").Find ("messageButton").gameObject.SetActive (false);
			infoPanelGameObject.transform.Find ("window").Find ("forcedButton").gameObject.SetActive (false);
			infoPanelGameObject.transform.Find ("window").Find ("timeText").GetComponent<Text> ().text = I2.Loc.ScriptLocalization.Get ("ui/message/park_character");
		}

		//魚感じ
		if (selectThumbnailGameObject.name == ObscuredPrefs.GetString ("mainCharacterKey")) {
			infoPanelGameObject.transform.Find ("window").Find ("timeText").gameObject.SetActive (true);
			infoPanelGameObject.transform.Find ("window").Find ("messageButton").gameObject.SetActive (false);
			infoPanelGameObject.transform.Find ("window").Find ("forcedButton").gameObject.SetActive (false);
			infoPanelGameObject.transform.Find ("window").Find ("timeText").GetComponent<Text> ().text = I2.Loc.ScriptLocalization.Get ("ui/message/fish_character");
		}

		//リセットストーリー表示
		int _storyInt = (int)Singleton.characterStoryDictionary [selectThumbnailGameObject.name];
		string _jsonPath = "JSON/story/" + selectThumbnailGameObject.name + "_" + _storyInt;
		if (Resources.Load (_jsonPath) == null) {
			infoPanelGameObject.transform.Find ("resetStoryButton").gameObject.SetActive (true);
		} else {
			infoPanelGameObject.transform.Find ("resetStoryButton").gameObject.SetActive (false);
		}

		//SNS表示
		if (Singleton.characterClearDictionary.ContainsKey (selectThumbnailGameObject.name)) {
			infoPanelGameObject.transform.Find ("snsButton").gameObject.SetActive (true);
		} else {
			infoPanelGameObject.transform.Find ("snsButton").gameObject.SetActive (false);
		}

	}

	/// <summary>
	/// Creates one list row for a cat key; the key must be in the heart dictionary, since its
	/// hearts are read directly.
	/// </summary>
	void addThumbnailFunction (string key)
	{
		GameObject _prefab = Instantiate (Resources.Load ("Prefabs/UI/thumbnailCharacterButton"))as GameObject;
		_prefab.name = key;
		_prefab.transform.parent = contentsGameObject.transform;
		_prefab.transform.localScale = new Vector3 (1, 1, 1);
		_prefab.transform.localPosition = new Vector3 (0, 0, 0);
		_prefab.transform.Find ("maskImage").Find ("Image").GetComponent<SVGImporter.SVGImage> ().vectorGraphics = (SVGImporter.SVGAsset)Resources.Load ("SVG/cat/" + key);
		_prefab.transform.Find ("nameText").GetComponent<Text> ().text = I2.Loc.ScriptLocalization.Get ("cat_" + key + "/name");
		_prefab.transform.Find ("numText").GetComponent<Text> ().text = Singleton.characterHeartDictionary [key].ToString ();

		// Each lambda captures its own row, so a tap opens the profile of that row.
		_prefab.GetComponent<Button> ().onClick.AddListener (() => {
			thumbnailButtonCallback (_prefab);
		});

		// Hearts are turned into a level: 10 or more gives 5, exactly 4 gives 3, 5 to 9 give 4,
		// and 1 to 3 stay as they are. So 7 hearts show level 4.
		int _friendLevelInt =(int)Singleton.characterHeartDictionary[key];
		//ここで仲良しレベルを一時的に変更
		if (_friendLevelInt >= 10) {
			_friendLevelInt = 5;
		} else if (_friendLevelInt == 4) {
			_friendLevelInt = 3;
		} else if (_friendLevelInt > 4) {
			_friendLevelInt = 4;
		}
		_prefab.transform.Find ("friendImage").Find ("Text").GetComponent<Text> ().text = I2.Loc.ScriptLocalization.Get ("ui/cat/friend_" + _friendLevelInt);
		// Levels 1 to 5 each get a color; any other value keeps the prefab's color.
		switch (_friendLevelInt) {
		case 1:
			_prefab.transform.Find ("friendImage").GetComponent<SVGImporter.SVGImage> ().color = new Color (0.015686275f, 0.52156866f, 0.69803923f);
			break;
		case 2:
			_prefab.transform.Find ("friendImage").GetComponent<SVGImporter.SVGImage> ().color = new Color (0.40784314f, 0.6509804f, 0.7372549f);
			break;
		case 3:
			_prefab.transform.Find ("friendImage").GetComponent<SVGImporter.SVGImage> ().color = new Color (0.54901963f, 0.81960785f, 0.1254902f);
			break;
		case 4:
			_prefab.transform.Find ("friendImage").GetComponent<SVGImporter.SVGImage> ().color = new Color (1f, 0.7372549f, 0f);
			break;
		case 5:
			_prefab.transform.Find ("friendImage").GetComponent<SVGImporter.SVGImage> ().color = new Color (1f, 0.50980395f, 0.18039216f);
			break;
		}

		if (Singleton.haveNewCatList.Contains (key)) {
			_prefab.transform.Find ("newImage").gameObject.SetActive (true);
		}

	}

	/// <summary>
	/// A normal message costs 10 fish and a forced one costs 50. When there is enough fish it is
	/// deducted and saved, and the chat is played; otherwise the matching button and the money
	/// panel pulse.
	/// </summary>
	public void messageButtonCallback (bool forced = false)
	{
		Analytics.CustomEvent ("MessageApp", new Dictionary<string, object> {
			{ "cat", selectThumbnailGameObject.name },
			{ "forced", forced }
		});

		// The banner is shown before the cost check, so it appears even when the message fails;
		// the back buttons hide it.
		SingletonMonoBehaviour<AdmobManager>.Instance.BannerShow (false);

		bool _failBool = false;
		GameObject _failGameObject = forcedButtonGameObject;
		if (forced == true) {
			if ((long)Singleton.haveFishDictionary ["fish"] >= 50) {
				Singleton.haveFishDictionary ["fish"] =(long)Singleton.haveFishDictionary["fish"]-50;
				Singleton.saveHaveFishFunction ();
			} else {
				_failBool = true;
				_failGameObject = forcedButtonGameObject;
			}
		} else {
			if ((long)Singleton.haveFishDictionary ["fish"] >= 10) {
				Singleton.haveFishDictionary ["fish"] =(long)Singleton.haveFishDictionary["fish"]-10;
				Singleton.saveHaveFishFunction ();
			} else {
				_failBool = true;
				_failGameObject = messageButtonGameObject;
			}
		}

		// Delayed tweens at 0, 0.1, 0.2 and 0.3 seconds widen both objects to 1.1 and back twice
		// over 0.4 seconds.
		if (_failBool == true) {
			SingletonMonoBehaviour<AudioManager>.Instance.PlaySE ("bad");
			iTween.ScaleTo (_failGameObject, iTween.Hash ("x", 1.1f,
				"easeType", "easeOutQuad",
				"delay", 0f,
				"time", 0.1f,
				"isLocal", true
			));
			iTween.ScaleTo (_failGameObject, iTween.Hash ("x", 1,
				"easeType", "easeOutQuad",
				"delay", 0.1f,
				"time", 0.1f,
				"isLocal", true
			));
			iTween.ScaleTo (_failGameObject, iTween.Hash ("x", 1.1f,
				"easeType", "easeOutQuad",
				"delay", 0.2f,
				"time", 0.1f,
				"isLocal", true
			));
			iTween.ScaleTo (_failGameObject, iTween.Hash ("x", 1,
				"easeType", "easeOutQuad",
				"delay", 0.3f,
				"time", 0.1f,
				"isLocal", true
			));

			iTween.ScaleTo (moneySetPanel, iTween.Hash ("x", 1.1f,
				"easeType", "easeOutQuad",
				"delay", 0f,
				"time", 0.1f,
				"isLocal", true
			));
			iTween.ScaleTo (moneySetPanel, iTween.Hash ("x", 1,
				"easeType", "easeOutQuad",
				"delay", 0.1f,
				"time", 0.1f,
				"isLocal", true
			));
			iTween.ScaleTo (moneySetPanel, iTween.Hash ("x", 1.1f,
				"easeType", "easeOutQuad",
				"delay", 0.2f,
				"time", 0.1f,
				"isLocal", true
			));
			iTween.ScaleTo (moneySetPanel, iTween.Hash ("x", 1,
				"easeType", "easeOutQuad",
				"delay", 0.3f,
				"time", 0.1f,
				"isLocal", true
			));
		} else {
			SingletonMonoBehaviour<AudioManager>.Instance.PlaySE ("coin");
			// The cat is moved to the front of the history, so it never appears twice.
			if (Singleton.catHistoryList.Contains (selectThumbnailGameObject.name)) {
				Singleton.catHistoryList.Remove (selectThumbnailGameObject.name);
			}
			Singleton.catHistoryList.Insert (0, selectThumbnailGameObject.name);
			Singleton.saveCatHistoryFunction ();
			messageScrollViewGameObject.transform.Find ("headerSet").Find("Text").GetComponent<Text> ().text = I2.Loc.ScriptLocalization.Get ("cat_" + selectThumbnailGameObject.name + "/name");
			messageScrollViewGameObject.SetActive (true);
			infoPanelGameObject.SetActive (false);

			foreach (Transform transform in contentsMessageGameObject.transform) {
				Destroy (transform.gameObject);
			}
			// The date header sits first, and the height is reset to 48 so that bubbles stack
			// below it.
			GameObject _messageGameObject = Instantiate (Resources.Load ("Prefabs/UI/messageDate"))as GameObject;
			_messageGameObject.transform.parent = contentsMessageGameObject.transform;
			_messageGameObject.transform.localScale = new Vector3 (1, 1, 1);
			_messageGameObject.transform.localPosition = new Vector3 (0, 0, 0);
			contentsMessageGameObject.GetComponent<RectTransform> ().sizeDelta = new Vector2 (0f, 48f);
			// Success chance is 15 percent per heart, capped at 5 hearts, against Random.Range(0,
			// 100), which gives 0 to 99. So 3 hearts succeed below 45, at most 75 percent, and
			// forced always succeeds.
			int _heartInt =(int)Singleton.characterHeartDictionary[selectThumbnailGameObject.name];
			if (_heartInt > 5) {
				_heartInt = 5;
			}
			if (Random.Range (0, 100) < 15 * _heartInt || forced == true) {
				int[] _intArray = {		
					5,
					10,
					15,
					20,
					25,
					30
				};
				// The chosen wait is stored in seconds and shown in minutes: 20 minutes stores
				// "name=1200", and the time is recorded under callCharacterTime.
				int _timeInt = Random.Range (0, _intArray.Length);
				ObscuredPrefs.SetString ("callCharacter", selectThumbnailGameObject.name + "=" + (_intArray [_timeInt] * 60).ToString ());
				ObscuredPrefs.Save ();
				Singleton.setTimeFunction ("callCharacterTime");
				// Random.Range with ints excludes the upper bound, so each index falls within the
				// term count and is appended to the term path.
				int _talkInt = Random.Range (0, I2.Loc.LocalizationManager.GetTermsList ("ui/message/talk").Count);
				int _catOkInt = Random.Range (0, I2.Loc.LocalizationManager.GetTermsList ("cat_" + selectThumbnailGameObject.name + "/message/ok").Count);
				int _catTimeInt = Random.Range (0, I2.Loc.LocalizationManager.GetTermsList ("cat_" + selectThumbnailGameObject.name + "/message/time").Count);
				int _okInt = Random.Range (0, I2.Loc.LocalizationManager.GetTermsList ("ui/message/ok").Count);
				int _movieInt = Random.Range (0, I2.Loc.LocalizationManager.GetTermsList ("cat_" + selectThumbnailGameObject.name + "/message/movie").Count);

				string _talkString = I2.Loc.ScriptLocalization.Get ("ui/message/talk/" + _talkInt);
				string _catOkString = I2.Loc.ScriptLocalization.Get ("cat_" + selectThumbnailGameObject.name + "/message/ok/" + _catOkInt);
				string _catTimeString = string.Format (I2.Loc.ScriptLocalization.Get ("cat_" + selectThumbnailGameObject.name + "/message/time/" + _catTimeInt), _intArray [_timeInt]);
				string _okString = I2.Loc.ScriptLocalization.Get ("ui/message/ok/" + _okInt);
				string _movieString = I2.Loc.ScriptLocalization.Get ("cat_" + selectThumbnailGameObject.name + "/message/movie/" + _movieInt);
				// Each line has a 33 percent chance to become a sticker; player stickers are used
				// only when the language is Japanese.
				if (Random.Range (0, 100) < 33 && Singleton.getLanguageFunction () == "ja") {
					_talkString = "sticker=player_talk_" + Random.Range (0, 2);
				} 
				if (Random.Range (0, 100) < 33) {
					_catOkString = "sticker=cat_ok_0";
				}
				if (Random.Range (0, 100) < 33 && Singleton.getLanguageFunction () == "ja") {
					_okString = "sticker=player_ok_0";
				}
					
				// The delays set the chat's pace; the movie bubble comes last, at 8.5 seconds.
				StartCoroutine (addFukidashiFunction (0f, _talkString, true, false));
				StartCoroutine (addFukidashiFunction (3f, _catOkString, false, false));
				StartCoroutine (addFukidashiFunction (4.5f, _catTimeString, false, false));
				StartCoroutine (addFukidashiFunction (6f, _okString, true, false));
				StartCoroutine (addFukidashiFunction (7.5f, _movieString, false, false));
				StartCoroutine (addFukidashiFunction (8.5f, "movie", false, true));


			} else {
				// The refusal chat uses three bubbles; cat stickers have four variants in Japanese
				// and one otherwise.
				int _talkInt = Random.Range (0, I2.Loc.LocalizationManager.GetTermsList ("ui/message/talk").Count);
				int _catNgInt = Random.Range (0, I2.Loc.LocalizationManager.GetTermsList ("cat_" + selectThumbnailGameObject.name + "/message/ng").Count);
				int _ngInt = Random.Range (0, I2.Loc.LocalizationManager.GetTermsList ("ui/message/ng").Count);

				string _talkString = I2.Loc.ScriptLocalization.Get ("ui/message/talk/" + _talkInt);
				string _catNgString = I2.Loc.ScriptLocalization.Get ("cat_" + selectThumbnailGameObject.name + "/message/ng/" + _catNgInt);
				string _ngString = I2.Loc.ScriptLocalization.Get ("ui/message/ng/" + _ngInt);
				if (Random.Range (0, 100) < 33 && Singleton.getLanguageFunction () == "ja") {
					_talkString = "sticker=player_talk_" + Random.Range (0, 2);
				} 
				if (Random.Range (0, 100) < 33) {
					if (Singleton.getLanguageFunction () == "ja") {
						_catNgString = "sticker=cat_ng_" + Random.Range (0, 4);
					} else {
						_catNgString = "sticker=cat_ng_0";
					}
				}
				if (Random.Range (0, 100) < 33 && Singleton.getLanguageFunction () == "ja") {
					_ngString = "sticker=player_ng_" + Random.Range (0, 2);
				}
				StartCoroutine (addFukidashiFunction (0f, _talkString, true, false));
				StartCoroutine (addFukidashiFunction (3f, _catNgString, false, false));
				StartCoroutine (addFukidashiFunction (4.7f, _ngString, true, true));
			
			}

			// Each message that was paid for is counted, then the use_sns achievement is checked.
			ObscuredPrefs.SetInt ("useSnsInt", ObscuredPrefs.GetInt ("useSnsInt") + 1);
			ObscuredPrefs.Save ();
			Singleton.checkAchieveFunction ("use_sns");
		}

	}

	public void forcedButtonCallback ()
	{
		SingletonMonoBehaviour<AudioManager>.Instance.PlaySE ("click_1");
	}

	public void movieButtonCallback ()
	{
		SingletonMonoBehaviour<AudioManager>.Instance.PlaySE ("click_1");

		// Hands this component to the ad manager before the ad is started.
		SingletonMonoBehaviour<AdmobManager>.Instance.uiCat = uiCat;
		SingletonMonoBehaviour<AdmobManager>.Instance.pushAds ();
	}

	/// <summary>
	/// Needs movieButton and selectThumbnailGameObject to be set. It marks the call with a wait of
	/// 0 seconds for the selected cat and disables the button.
	/// </summary>
	public void movieEndFunction ()
	{
		movieButton.transform.Find ("messageText").GetComponent<Text> ().text = I2.Loc.ScriptLocalization.Get ("ui/message/came_character");
		movieButton.interactable = false;
		ObscuredPrefs.SetString ("callCharacter", selectThumbnailGameObject.name + "=" + 0);
		ObscuredPrefs.Save ();
	}
}
