/*
 * Holds the common-setting handlers of the scene editor. They play screen effects with iTween
 * (camera field-of-view pulses, camera yaw shakes, and black or white fade overlays), and they
 * respond to dropdowns. Most dropdown callbacks write the chosen key into the current page's
 * common setting through getCommonClassFunction, then apply it to scene objects such as audio,
 * place, weather, season, camera rotation and zoom. Tag insertion is a two-step flow:
 * tagDropdownButtonEnterCallback records the caret first, and changedTagDropdownCallback then
 * inserts at that shared position. A fade hands control to effectEnd1Function at its midpoint to
 * change the page, and effectEnd2Function hides the overlay at the end, which allows the next
 * fade.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using UnityEngine.UI;
using static Singleton;

public partial class MakeScene : MonoBehaviour
{

	/// <summary>
	/// Dispatches on key to start a tween effect. For every key, it then activates the child of the
	/// character panel's "effect" object whose name equals key and deactivates all other children,
	/// so a key with no matching child turns every effect child off.
	/// </summary>
	void runEffectFunction(string key, string mode = "")
	{

		switch (key)
		{

			case "shake_0":

				// Stops earlier value tweens on the camera so that a repeated shake does not run
				// on top of the one still playing.
				iTween.Stop(mainCameraGameObject, "value");
				// Six 0.1 s tweens start at delays 0, 0.1 … 0.5 and alternate the field of view
				// 60→54→60. This gives three in-out pulses over 0.6 s that end back at 60, and
				// UpdateZoomHandler applies each value.
				iTween.ValueTo(mainCameraGameObject, iTween.Hash(
					"from", 60,
					"to", 54,
					"easeType", "easeOutQuad",
					"delay", 0f,
					"time", 0.1f,
					"onupdate", "UpdateZoomHandler",
					"onupdatetarget", this.gameObject
				));
				iTween.ValueTo(mainCameraGameObject, iTween.Hash(
					"from", 54,
					"to", 60,
					"easeType", "easeOutQuad",
					"delay", 0.1f,
					"time", 0.1f,
					"onupdate", "UpdateZoomHandler",
					"onupdatetarget", this.gameObject
				));
				iTween.ValueTo(mainCameraGameObject, iTween.Hash(
					"from", 60,
					"to", 54,
					"easeType", "easeOutQuad",
					"delay", 0.2f,
					"time", 0.1f,
					"onupdate", "UpdateZoomHandler",
					"onupdatetarget", this.gameObject
				));
				iTween.ValueTo(mainCameraGameObject, iTween.Hash(
					"from", 54,
					"to", 60,
					"easeType", "easeOutQuad",
					"delay", 0.3f,
					"time", 0.1f,
					"onupdate", "UpdateZoomHandler",
					"onupdatetarget", this.gameObject
				));
				iTween.ValueTo(mainCameraGameObject, iTween.Hash(
					"from", 60,
					"to", 54,
					"easeType", "easeOutQuad",
					"delay", 0.4f,
					"time", 0.1f,
					"onupdate", "UpdateZoomHandler",
					"onupdatetarget", this.gameObject
				));
				iTween.ValueTo(mainCameraGameObject, iTween.Hash(
					"from", 54,
					"to", 60,
					"easeType", "easeOutQuad",
					"delay", 0.5f,
					"time", 0.1f,
					"onupdate", "UpdateZoomHandler",
					"onupdatetarget", this.gameObject
				));

				break;

			case "shake_1":

				// Stops earlier rotate tweens so that the chained steps below start from a clean
				// state.
				iTween.Stop(mainCameraGameObject, "rotate");
				// The steps chain end to start. The first goes 0→6 in 0.03 s, then four 0.06 s
				// swings of 12 degrees start at delays 0.03, 0.09, 0.15 and 0.21, and the last
				// returns to 0 at 0.27 for 0.03 s, so the shake lasts 0.3 s.
				iTween.RotateTo(mainCameraGameObject, iTween.Hash(
					"y", 6,
					"easeType", "linear",
					"delay", 0f,
					"time", 0.03f,
					"isLocal", true
				));
				iTween.RotateTo(mainCameraGameObject, iTween.Hash(
					"y", -6,
					"easeType", "linear",
					"delay", 0.03f,
					"time", 0.06f,
					"isLocal", true
				));
				iTween.RotateTo(mainCameraGameObject, iTween.Hash(
					"y", 6,
					"easeType", "linear",
					"delay", 0.09f,
					"time", 0.06f,
					"isLocal", true
				));
				iTween.RotateTo(mainCameraGameObject, iTween.Hash(
					"y", -6,
					"easeType", "linear",
					"delay", 0.15f,
					"time", 0.06f,
					"isLocal", true
				));
				iTween.RotateTo(mainCameraGameObject, iTween.Hash(
					"y", 6,
					"easeType", "linear",
					"delay", 0.21f,
					"time", 0.06f,
					"isLocal", true
				));
				iTween.RotateTo(mainCameraGameObject, iTween.Hash(
					"y", 0,
					"easeType", "linear",
					"delay", 0.27f,
					"time", 0.03f,
					"isLocal", true
				));

				break;

			case "black_out_in":

				// An active overlay means a fade is still running, so the request is ignored until
				// effectEnd2Function deactivates the overlay.
				if (!colorOutInImage.gameObject.activeSelf)
				{

					// The cover stays active for the whole fade and is turned off again by
					// effectEnd2Function.
					coverGameObject.SetActive(true);

					iTween.Stop(colorOutInImage.gameObject, "value");
					colorOutInImage.gameObject.SetActive(true);
					// In "dropdown" mode the overlay fades in and out without an oncomplete on the
					// first tween, so no page change happens.
					if (mode == "dropdown")
					{
						iTween.ValueTo(colorOutInImage.gameObject, iTween.Hash(
							"from", new Color(0, 0, 0, 0),
							"to", new Color(0, 0, 0, 1),
							"easeType", "easeOutQuad",
							"time", 0.5f,
							"onupdate", "UpdateColorHandler",
							"onupdatetarget", this.gameObject
						));

						iTween.ValueTo(colorOutInImage.gameObject, iTween.Hash(
							"from", new Color(0, 0, 0, 1),
							"to", new Color(0, 0, 0, 0),
							"easeType", "easeInQuad",
							"delay", 0.5f,
							"time", 0.5f,
							"onupdate", "UpdateColorHandler",
							"onupdatetarget", this.gameObject,
							"oncompletetarget", this.gameObject,
							"oncomplete", "effectEnd2Function"
						));
					}
					else
					{
						// At 0.5 s this tween reaches full opacity and passes mode to
						// effectEnd1Function, which changes the page while the screen is covered.
						// The next tween waits 0.5 s and then reveals the new page.
						iTween.ValueTo(colorOutInImage.gameObject, iTween.Hash(
							"from", new Color(0, 0, 0, 0),
							"to", new Color(0, 0, 0, 1),
							"easeType", "easeOutQuad",
							"time", 0.5f,
							"onupdate", "UpdateColorHandler",
							"onupdatetarget", this.gameObject,
							"oncompletetarget", this.gameObject,
							"oncomplete", "effectEnd1Function",
							"oncompleteparams", mode
						));

						iTween.ValueTo(colorOutInImage.gameObject, iTween.Hash(
							"from", new Color(0, 0, 0, 1),
							"to", new Color(0, 0, 0, 0),
							"easeType", "easeInQuad",
							"delay", 0.5f,
							"time", 0.5f,
							"onupdate", "UpdateColorHandler",
							"onupdatetarget", this.gameObject,
							"oncompletetarget", this.gameObject,
							"oncomplete", "effectEnd2Function"
						));
					}

				}

				break;

			case "white_out_in":

				// Same flow as "black_out_in", with a white overlay color.
				if (!colorOutInImage.gameObject.activeSelf)
				{

					coverGameObject.SetActive(true);

					iTween.Stop(colorOutInImage.gameObject, "value");
					colorOutInImage.gameObject.SetActive(true);
					if (mode == "dropdown")
					{
						iTween.ValueTo(colorOutInImage.gameObject, iTween.Hash(
							"from", new Color(1, 1, 1, 0),
							"to", new Color(1, 1, 1, 1),
							"easeType", "easeOutQuad",
							"time", 0.5f,
							"onupdate", "UpdateColorHandler",
							"onupdatetarget", this.gameObject
						));

						iTween.ValueTo(colorOutInImage.gameObject, iTween.Hash(
							"from", new Color(1, 1, 1, 1),
							"to", new Color(1, 1, 1, 0),
							"easeType", "easeInQuad",
							"delay", 0.5f,
							"time", 0.5f,
							"onupdate", "UpdateColorHandler",
							"onupdatetarget", this.gameObject,
							"oncompletetarget", this.gameObject,
							"oncomplete", "effectEnd2Function"
						));
					}
					else
					{
						iTween.ValueTo(colorOutInImage.gameObject, iTween.Hash(
							"from", new Color(1, 1, 1, 0),
							"to", new Color(1, 1, 1, 1),
							"easeType", "easeOutQuad",
							"time", 0.5f,
							"onupdate", "UpdateColorHandler",
							"onupdatetarget", this.gameObject,
							"oncompletetarget", this.gameObject,
							"oncomplete", "effectEnd1Function",
							"oncompleteparams", mode
						));

						iTween.ValueTo(colorOutInImage.gameObject, iTween.Hash(
							"from", new Color(1, 1, 1, 1),
							"to", new Color(1, 1, 1, 0),
							"easeType", "easeInQuad",
							"delay", 0.5f,
							"time", 0.5f,
							"onupdate", "UpdateColorHandler",
							"onupdatetarget", this.gameObject,
							"oncompletetarget", this.gameObject,
							"oncomplete", "effectEnd2Function"
						));
					}

				}

				break;

			// No tween is started here; only the effect-child loop below takes effect.
			case "kirakira":

				break;

		}

		Transform effectChildObj = characterPanelGameObject.transform.Find("effect");
		foreach (Transform t in effectChildObj)
		{
			if (t.gameObject.name == key)
			{

				t.gameObject.SetActive(true);

			}
			else
			{

				t.gameObject.SetActive(false);

			}
		}

	}

	/// <summary>
	/// Called by iTween when the first fade tween completes; mode is forwarded as the page key for
	/// changePageFunction.
	/// </summary>
	void effectEnd1Function(string mode)
	{



		changePageFunction(mode);

	}

	/// <summary>
	/// Called when the fade-out tween ends. Deactivating the overlay clears the activeSelf guard in
	/// runEffectFunction, so a new fade can start.
	/// </summary>
	void effectEnd2Function()
	{

		colorOutInImage.gameObject.SetActive(false);
		coverGameObject.SetActive(false);



	}

	/// <summary>
	/// Receives the interpolated Color from iTween on each update of a fade tween.
	/// </summary>
	void UpdateColorHandler(Color color)
	{
		colorOutInImage.GetComponent<Image>().color = color;
	}

	/// <summary>
	/// Receives the interpolated field-of-view value from iTween on each update of a zoom pulse.
	/// </summary>
	void UpdateZoomHandler(float zoom)
	{
		mainCameraGameObject.GetComponent<UnityEngine.Camera>().fieldOfView = zoom;
	}

	/// <summary>
	/// dd.value indexes bgmDropdownKeyList, so the list order must match the dropdown options. The
	/// key "stop" stops the music; any other key is played as a BGM name.
	/// </summary>
	public void changedBgmDropdownCallback(Dropdown dd)
	{

		Debug.Log("BGM" + bgmDropdownKeyList[dd.value]);
		getCommonClassFunction().bgm = bgmDropdownKeyList[dd.value];

		if (bgmDropdownKeyList[dd.value] == "stop")
		{
			AudioManager.Instance.StopBGM();
		}
		else
		{
			AudioManager.Instance.PlayBGM(bgmDropdownKeyList[dd.value]);
		}

	}

	/// <summary>
	/// Follows the BGM callback's pattern with seDropdownKeyList: "stop" stops sound effects, and
	/// any other key is played.
	/// </summary>
	public void changedSeDropdownCallback(Dropdown dd)
	{

		Debug.Log("SE" + seDropdownKeyList[dd.value]);
		getCommonClassFunction().se = seDropdownKeyList[dd.value];

		if (seDropdownKeyList[dd.value] == "stop")
		{
			AudioManager.Instance.StopSE();
		}
		else
		{
			AudioManager.Instance.PlaySE(seDropdownKeyList[dd.value], false, false);
		}

	}

	/// <summary>
	/// The key must name a child of the ground panel's "place" object. The camera panel, character
	/// panel and weather object all move to that child's position.
	/// </summary>
	public void changedPlaceDropdownCallback(Dropdown dd)
	{

		Debug.Log("場所" + placeDropdownKeyList[dd.value]);
		getCommonClassFunction().place = placeDropdownKeyList[dd.value];

		Transform placeTransform = groundPanelGameObject.transform.Find("place").Find(placeDropdownKeyList[dd.value]).transform;
		Transform weatherObj = groundPanelGameObject.transform.Find("weather");

		cameraPanelGameObject.transform.position =
		characterPanelGameObject.transform.position =
		weatherObj.position =
		placeTransform.position;

		// The camera's "Rotate" child copies the place's angles. The characters are turned 180
		// degrees from the place's yaw: for a place yaw of 30, the character panel gets -150.
		cameraPanelGameObject.transform.Find("Rotate").localEulerAngles = placeTransform.localEulerAngles;
		characterPanelGameObject.transform.localEulerAngles = new Vector3(0, placeTransform.localEulerAngles.y - 180, 0);

	}

	public void changedTimeDropdownCallback(Dropdown dd)
	{

		Debug.Log("時間" + timeDropdownKeyList[dd.value]);
		getCommonClassFunction().time = timeDropdownKeyList[dd.value];

		// Applies the newly stored time key through changeSunFunction.
		changeSunFunction();

	}

	public void changedWeatherDropdownCallback(Dropdown dd)
	{

		Debug.Log("天候" + weatherDropdownKeyList[dd.value]);
		getCommonClassFunction().weather = weatherDropdownKeyList[dd.value];

		// "random" is stored as chosen, but the "sunny" panel stays displayed; any other key must
		// name a child of the "weather" object.
		string groundStr = "sunny";
		if (weatherDropdownKeyList[dd.value] == "random")
		{
		}
		else
		{
			groundStr = weatherDropdownKeyList[dd.value];
		}

		GameObject nowWeatherPanelGameObject = groundPanelGameObject.transform.Find("weather").Find(groundStr).gameObject;
		// Exactly the selected weather child stays active, and every sibling is turned off.
		foreach (Transform weatherPanelObj in groundPanelGameObject.transform.Find("weather"))
		{
			if (weatherPanelObj.gameObject == nowWeatherPanelGameObject)
			{
				weatherPanelObj.gameObject.SetActive(true);
			}
			else
			{
				weatherPanelObj.gameObject.SetActive(false);
			}
		}

	}

	public void changedSeasonDropdownCallback(Dropdown dd)
	{

		Debug.Log("季節" + seasonDropdownKeyList[dd.value]);
		getCommonClassFunction().season = seasonDropdownKeyList[dd.value];

		// "realtime" maps the current month to a season by three-month blocks; for example, month
		// 10 gives "autumn" and month 1 gives "winter". Any other key is used directly as the
		// child name.
		string groundStr = "summer";
		if (seasonDropdownKeyList[dd.value] == "realtime")
		{

			int dateInt = DateTime.Now.Month;

			if (dateInt == 3 || dateInt == 4 || dateInt == 5)
			{

				groundStr = "spring";

			}
			else if (dateInt == 6 || dateInt == 7 || dateInt == 8)
			{

				groundStr = "summer";

			}
			else if (dateInt == 9 || dateInt == 10 || dateInt == 11)
			{

				groundStr = "autumn";

			}
			else if (dateInt == 12 || dateInt == 1 || dateInt == 2)
			{

				groundStr = "winter";

			}

		}
		else
		{
			groundStr = seasonDropdownKeyList[dd.value];
		}

		GameObject nowSeasonPanelGameObject = groundPanelGameObject.transform.Find("season").Find(groundStr).gameObject;
		foreach (Transform seasonPanelObj in groundPanelGameObject.transform.Find("season"))
		{
			if (seasonPanelObj.gameObject == nowSeasonPanelGameObject)
			{
				seasonPanelObj.gameObject.SetActive(true);
			}
			else
			{
				seasonPanelObj.gameObject.SetActive(false);
			}
		}

		// Tints the shared ground and mountain materials for the chosen season; a key outside
		// these four leaves both colors unchanged.
		switch (groundStr)
		{

			case "spring":

				groundMaterial.color = new Color(0.57254905f, 0.85490197f, 0.5019608f);
				mountainMaterial.color = new Color(1f, 0.6901961f, 0.9411765f);

				break;

			case "summer":

				groundMaterial.color = new Color(0.5137255f, 0.8901961f, 0.41960785f);
				mountainMaterial.color = new Color(0.14509805f, 0.34117648f, 0.050980393f);

				break;

			case "autumn":

				groundMaterial.color = new Color(0.654902f, 0.78039217f, 0.4509804f);
				mountainMaterial.color = new Color(0.6117647f, 0.09019608f, 0f);

				break;

			case "winter":

				groundMaterial.color = new Color(1f, 1f, 1f);
				mountainMaterial.color = new Color(1f, 1f, 1f);

				break;

		}

	}

	/// <summary>
	/// Stores and applies the rotation, then calls resetCameraFunction on the camera's SetCamPos.
	/// </summary>
	public void changedRotateDropdownCallback(Dropdown dd)
	{

		Debug.Log("回転" + rotateDropdownKeyList[dd.value]);
		getCommonClassFunction().rotate = rotateDropdownKeyList[dd.value];

		string rotateStr = rotateDropdownKeyList[dd.value];
		changedRotateFunction(rotateStr);

		mainCameraGameObject.GetComponent<SetCamPos>().resetCameraFunction();

	}

	/// <summary>
	/// "default" stops rotation and sets yaw 0. "right" and "left" start a looping RotateBy of y
	/// ±1; iTween multiplies RotateBy amounts by 360, so this is one full turn per 60 s. Any other
	/// non-empty key is read as an absolute yaw in degrees, and an empty key does nothing.
	/// </summary>
	void changedRotateFunction(string key)
	{

		int face = 0;

		if (key == "default")
		{

			iTween.Stop(cameraPanelGameObject, "rotate");
			cameraPanelGameObject.transform.localEulerAngles = new Vector3(0, face, 0);

		}
		else if (key == "right")
		{

			iTween.RotateBy(cameraPanelGameObject, iTween.Hash(
				"y", 1,
				"easeType", "linear",
				"delay", 0f,
				"time", 60f,
				"isLocal", true,
				"loopType", "loop"
			));

		}
		else if (key == "left")
		{

			iTween.RotateBy(cameraPanelGameObject, iTween.Hash(
				"y", -1,
				"easeType", "linear",
				"delay", 0f,
				"time", 60f,
				"isLocal", true,
				"loopType", "loop"
			));

		}
		else
		{

			if (key != string.Empty)
			{

				iTween.Stop(cameraPanelGameObject, "rotate");
				// Keys other than the named ones must be integer strings, because int.Parse throws
				// on anything else.
				face = int.Parse(key);
				cameraPanelGameObject.transform.localEulerAngles = new Vector3(0, face, 0);

			}

		}

	}

	public void changedZoomDropdownCallback(Dropdown dd)
	{

		Debug.Log("ズーム" + zoomDropdownKeyList[dd.value]);
		getCommonClassFunction().zoom = zoomDropdownKeyList[dd.value];

		string zoomStr = zoomDropdownKeyList[dd.value];
		changedZoomFunction(zoomStr);

	}

	/// <summary>
	/// Each zoom key maps to an offset from a base z of -8.5; for example, "in_0" gives -5.5 and
	/// "out_2" gives -32.5. An unmapped key keeps offset 0 and lands at -8.5.
	/// </summary>
	void changedZoomFunction(string key)
	{

		float value = 0f;

		switch (key)
		{

			case "in_0":
				value = 3;
				break;

			case "in_1":
				value = 4;
				break;

			case "in_2":
				value = 5;
				break;

			case "out_0":
				value = -6f;
				break;

			case "out_1":
				value = -12f;
				break;

			case "out_2":
				value = -24f;
				break;

		}

		// "default" ignores the offset: it resets the camera and then places it at z -6.7.
		if (key == "default")
		{

			mainCameraGameObject.GetComponent<SetCamPos>().resetCameraFunction();
			mainCameraGameObject.transform.localPosition = new Vector3(0, 2.5f, -6.7f);

		}
		else
		{

			mainCameraGameObject.transform.localPosition = new Vector3(0, 2.5f, -8.5f + value);

		}

	}

	/// <summary>
	/// Creates common_setting on first use, so callers can write its fields without null checks.
	/// The object belongs to whichever page getNowPageClassFunction returns at the time of the
	/// call.
	/// </summary>
	CommonClass getCommonClassFunction()
	{

		if (getNowPageClassFunction().common_setting == null)
		{
			getNowPageClassFunction().common_setting = new CommonClass();
		}

		return getNowPageClassFunction().common_setting;

	}

	/// <summary>
	/// "default" and "empty" restore defaultFontSizeInt, and any other key is parsed as an integer
	/// size. Either way, changeFontStyleFunction applies the result.
	/// </summary>
	public void changedSizeDropdownCallback(Dropdown dd)
	{
		Debug.Log("サイズ" + sizeDropdownKeyList[dd.value]);

		string sizeStr = sizeDropdownKeyList[dd.value];

		if (sizeStr == "default" || sizeStr == "empty")
		{
			fontSizeInt = defaultFontSizeInt;
		}
		else
		{
			fontSizeInt = int.Parse(sizeStr);
		}

		changeFontStyleFunction();

	}

	/// <summary>
	/// "default" and "empty" restore defaultFontColorString, and any other key is kept as the color
	/// string, then applied by changeFontStyleFunction.
	/// </summary>
	public void changedColorDropdownCallback(Dropdown dd)
	{

		Debug.Log("色" + colorDropdownKeyList[dd.value]);

		string colorStr = colorDropdownKeyList[dd.value];

		if (colorStr == "default" || colorStr == "empty")
		{
			fontColorString = defaultFontColorString;
		}
		else
		{
			fontColorString = colorStr;
		}

		changeFontStyleFunction();

	}

	/// <summary>
	/// Choosing "empty" does nothing. Any other tag is inserted into the selected input field at
	/// the caret that tagDropdownButtonEnterCallback recorded.
	/// </summary>
	public void changedTagDropdownCallback(Dropdown dd)
	{

		Debug.Log("タグ" + tagDropdownKeyList[dd.value]);

		string tagStr = tagDropdownKeyList[dd.value];

		if (tagStr != "empty")
		{

			// A stored position of 0 is read as unset, so the tag is then appended at the end of
			// the text.
			if (nowSelectInputFieldCaretPosition == 0)
			{
				nowSelectInputFieldCaretPosition = nowSelectInputField.text.Length;
			}

			nowSelectInputField.text = nowSelectInputField.text.Insert(nowSelectInputFieldCaretPosition, tagStr);
			// Puts the dropdown back on its first entry, so the same tag can be chosen again, and
			// clears the stored caret for the next insertion.
			dd.value = 0;
			nowSelectInputFieldCaretPosition = 0;

		}

	}

	/// <summary>
	/// Runs before the tag dropdown is chosen, which records the input field's caret while it is
	/// still known. The caret is only taken when none is stored yet.
	/// </summary>
	public void tagDropdownButtonEnterCallback()
	{

		if (nowSelectInputFieldCaretPosition == 0)
		{
			nowSelectInputFieldCaretPosition = nowSelectInputField.caretPosition;
		}

		Debug.Log(nowSelectInputFieldCaretPosition);

	}

	public void missionPresentDropdownCallback(Dropdown dd)
	{

		// Clears only the string for the current phase, "mission" or "present", before it is
		// rebuilt from the three rows.
		if (nowPhaseString == "mission")
		{
			storyClass.mission = string.Empty;
		}
		else if (nowPhaseString == "present")
		{
			storyClass.present = string.Empty;
		}

		for (int i = 0; i < 3; i++)
		{

			Dropdown fishDropdown = missionPresentPanelGameObject.transform.Find("window").Find("fish_" + i).Find("fishDropdown").GetComponent<Dropdown>();
			Dropdown numberDropdown = missionPresentPanelGameObject.transform.Find("window").Find("fish_" + i).Find("numberDropdown").GetComponent<Dropdown>();
			Button catButton = missionPresentPanelGameObject.transform.Find("window").Find("fish_" + i).Find("catButton").GetComponent<Button>();

			string eachMissionPresentString = string.Empty;
			// A row counts only when both dropdowns are above 0. Option 0 is the empty choice, so
			// the key lists are indexed with value - 1.
			if (fishDropdown.value > 0 && numberDropdown.value > 0)
			{

				// A non-interactable cat button marks the row as a cat entry, giving "key,cat=n";
				// otherwise the row gives "key,n".
				if (catButton.interactable == false)
				{
					eachMissionPresentString = missionCatDropdownKeyList[fishDropdown.value - 1] + ",cat=" + numberDropdown.value;
				}
				else
				{
					eachMissionPresentString = fishDropdownKeyList[fishDropdown.value - 1] + "," + numberDropdown.value;
				}

			}

			if (nowPhaseString == "mission")
			{

				if (eachMissionPresentString != string.Empty)
				{

					// Rows after the first are joined with "+"; for example, two filled rows give
					// "k1,2+k2,3".
					if (i > 0)
					{
						storyClass.mission += "+";
					}

					storyClass.mission += eachMissionPresentString;

				}

			}
			else if (nowPhaseString == "present")
			{

				if (eachMissionPresentString != string.Empty)
				{

					if (i > 0)
					{
						storyClass.present += "+";
					}

					storyClass.present += eachMissionPresentString;

				}

			}

		}

		Debug.Log(storyClass.mission);
		Debug.Log(storyClass.present);

		// Re-applies the row locks after the string has been built.
		missionPresentDropdownInteractableFunction();

	}

	/// <summary>
	/// Walks the three rows in order. Once a row has its fish or number dropdown at 0, every later
	/// row is disabled and reset to 0. For example, if row 0 is complete and row 1 has number 0,
	/// row 1 stays editable while row 2 is locked and cleared.
	/// </summary>
	void missionPresentDropdownInteractableFunction()
	{

		bool zeroBool = false;

		for (int i = 0; i < 3; i++)
		{

			Dropdown fishDropdown = missionPresentPanelGameObject.transform.Find("window").Find("fish_" + i).Find("fishDropdown").GetComponent<Dropdown>();
			Dropdown numberDropdown = missionPresentPanelGameObject.transform.Find("window").Find("fish_" + i).Find("numberDropdown").GetComponent<Dropdown>();
			Button catButton = missionPresentPanelGameObject.transform.Find("window").Find("fish_" + i).Find("catButton").GetComponent<Button>();
			Button fishButton = missionPresentPanelGameObject.transform.Find("window").Find("fish_" + i).Find("fishButton").GetComponent<Button>();

			if (zeroBool == true)
			{
				numberDropdown.interactable = fishDropdown.interactable = false;
				fishDropdown.value = numberDropdown.value = 0;
			}
			else
			{
				numberDropdown.interactable = fishDropdown.interactable = true;
			}

			if (fishDropdown.value == 0 || numberDropdown.value == 0)
			{
				zeroBool = true;
			}

		}

	}

	/// <summary>
	/// Option 0 means no sheet and turns the open and save buttons off. Any other option rebuilds
	/// storyClass from developClass.sheet[value - 1].
	/// </summary>
	public void spreadsheetDropdownCallback(Dropdown dd)
	{

		Debug.Log("タグ" + dd.value);

		if (dd.value > 0)
		{

			storyClass = new StoryClass();
			storyClass.talk_a = new List<PageClass>();
			storyClass.talk_b = new List<PageClass>();
			storyClass.mission = storyClass.present = string.Empty;

			string nowACharacterString = string.Empty;
			string nowBCharacterString = string.Empty;
			string nowCCharacterString = string.Empty;

			bool missionBool = false;

			DevelopSheetClass developSheetClass = developClass.sheet[dd.value - 1];

			for (int i = 0; i < developSheetClass.sheet.Count; i++)
			{

				DevelopPageClass developPageClass = developSheetClass.sheet[i];

				// Rows before the first "mission" row fill talk_a, and all later rows fill talk_b.
				// The "mission" and "present" rows themselves add no page.
				if (developPageClass.MODE == "mission")
				{
					missionBool = true;
				}

				if (developPageClass.MODE != "mission" && developPageClass.MODE != "present")
				{

					PageClass newPageClass;
					if (missionBool == false)
					{
						storyClass.talk_a.Add(new PageClass());
						newPageClass = storyClass.talk_a[storyClass.talk_a.Count - 1];
					}
					else
					{
						storyClass.talk_b.Add(new PageClass());
						newPageClass = storyClass.talk_b[storyClass.talk_b.Count - 1];
					}

					newPageClass.character_a_text = developPageClass.A;
					newPageClass.character_b_text = developPageClass.B;
					newPageClass.character_c_text = developPageClass.C;
					newPageClass.player_text = developPageClass.PLAYER;
					newPageClass.full_text = developPageClass.FULL;
					newPageClass.character_a_setting = new CharacterClass();
					newPageClass.character_b_setting = new CharacterClass();
					newPageClass.character_c_setting = new CharacterClass();

					// A blank name carries the previous speaker forward. For example, A_NAME
					// values "x", "", "y" give pages with x, x, y.
					if (nowACharacterString != developSheetClass.sheet[i].A_NAME && developSheetClass.sheet[i].A_NAME != string.Empty)
					{
						nowACharacterString = developSheetClass.sheet[i].A_NAME;
					}
					if (nowBCharacterString != developSheetClass.sheet[i].B_NAME && developSheetClass.sheet[i].B_NAME != string.Empty)
					{
						nowBCharacterString = developSheetClass.sheet[i].B_NAME;
					}
					if (nowCCharacterString != developSheetClass.sheet[i].C_NAME && developSheetClass.sheet[i].C_NAME != string.Empty)
					{
						nowCCharacterString = developSheetClass.sheet[i].C_NAME;
					}

					newPageClass.character_a_setting.character = nowACharacterString;
					newPageClass.character_b_setting.character = nowBCharacterString;
					newPageClass.character_c_setting.character = nowCCharacterString;

					// Only a character whose text is non-empty gets the "default" fukidashi; the
					// others keep the value CharacterClass starts with.
					if (developPageClass.A != string.Empty)
					{
						newPageClass.character_a_setting.fukidashi = "default";
					}

					if (developPageClass.B != string.Empty)
					{
						newPageClass.character_b_setting.fukidashi = "default";
					}

					if (developPageClass.C != string.Empty)
					{
						newPageClass.character_c_setting.fukidashi = "default";
					}

				}

			}

			// Marks that the story was replaced from a sheet and enables the open and save
			// buttons.
			changeSpreadSheetBool = true;

			menuButtonPanelGameObject.transform.Find("windowPanel").Find("window").Find("tool1Panel").Find("open").GetComponent<Button>().interactable = true;
			menuButtonPanelGameObject.transform.Find("windowPanel").Find("window").Find("tool1Panel").Find("save").GetComponent<Button>().interactable = true;

		}
		else
		{

			menuButtonPanelGameObject.transform.Find("windowPanel").Find("window").Find("tool1Panel").Find("open").GetComponent<Button>().interactable = false;
			menuButtonPanelGameObject.transform.Find("windowPanel").Find("window").Find("tool1Panel").Find("save").GetComponent<Button>().interactable = false;

		}

	}

	/// <summary>
	/// When developBool is false, empties the clipboard through both GUIUtility and UniClipboard.
	/// </summary>
	void banCopyPasteFunction()
	{

		if (developBool == false)
		{

			GUIUtility.systemCopyBuffer = string.Empty;
			UniClipboard.SetText(string.Empty);

		}

	}

	/// <summary>
	/// Every field except the one matching id is disabled, and the field for id keeps its current
	/// state. The field for nowSelectCharacterString is then enabled below.
	/// </summary>
	void inputFieldInteractableFunction(string id)
	{

		if (id != "character_a")
		{
			text0InputField.interactable = false;
		}
		if (id != "character_b")
		{
			text1InputField.interactable = false;
		}
		if (id != "character_c")
		{
			text2InputField.interactable = false;
		}
		if (id != "player")
		{
			textPlayerInputField.interactable = false;
		}
		if (id != "full")
		{
			textFullInputField.interactable = false;
		}

		characterTextPanelGameObject.SetActive(true);
		characterTextPanelGameObject.transform.Find("character_a").gameObject.SetActive(false);
		characterTextPanelGameObject.transform.Find("character_b").gameObject.SetActive(false);
		characterTextPanelGameObject.transform.Find("character_c").gameObject.SetActive(false);

		// A speech panel is shown only when that character's fukidashi is set and is neither empty
		// nor "empty".
		if (getNowPageClassFunction().character_a_setting != null && getNowPageClassFunction().character_a_setting.fukidashi != null &&
			getNowPageClassFunction().character_a_setting.fukidashi != "empty" && getNowPageClassFunction().character_a_setting.fukidashi != string.Empty)
		{
			characterTextPanelGameObject.transform.Find("character_a").gameObject.SetActive(true);
		}

		if (getNowPageClassFunction().character_b_setting != null && getNowPageClassFunction().character_b_setting.fukidashi != null &&
			getNowPageClassFunction().character_b_setting.fukidashi != "empty" && getNowPageClassFunction().character_b_setting.fukidashi != string.Empty)
		{
			characterTextPanelGameObject.transform.Find("character_b").gameObject.SetActive(true);
		}

		if (getNowPageClassFunction().character_c_setting != null && getNowPageClassFunction().character_c_setting.fukidashi != null &&
			getNowPageClassFunction().character_c_setting.fukidashi != "empty" && getNowPageClassFunction().character_c_setting.fukidashi != string.Empty)
		{
			characterTextPanelGameObject.transform.Find("character_c").gameObject.SetActive(true);
		}

		fullTextPanelGameObject.SetActive(false);

		// The player panel shows when there is player text, or when "player" is selected below.
		// The full-text panel shows only for the "full" selection.
		if (textPlayerInputField.text != string.Empty)
		{
			playerTextPanelGameObject.SetActive(true);
		}
		else
		{
			playerTextPanelGameObject.SetActive(false);
		}

		switch (nowSelectCharacterString)
		{

			case "character_a":
				text0InputField.interactable = true;
				break;

			case "character_b":
				text1InputField.interactable = true;
				break;

			case "character_c":
				text2InputField.interactable = true;
				break;

			case "player":
				textPlayerInputField.interactable = true;
				playerTextPanelGameObject.SetActive(true);

				break;

			case "full":
				textFullInputField.interactable = true;
				fullTextPanelGameObject.SetActive(true);
				break;

		}

	}

	/// <summary>
	/// Makes sure full_text_setting exists before its color is read or written.
	/// </summary>
	void changeFullTextBackgroundFunction()
	{

		if (getNowPageClassFunction().full_text_setting == null)
		{
			getNowPageClassFunction().full_text_setting = new TextClass();
		}

		// On a "color_#FFFFFF" still, the panel image is hidden and a "#FFFFFF" text color becomes
		// "default". That default is drawn with defaultFontColorString, or with a fixed fallback
		// color if that string does not parse.
		if (getNowPageClassFunction().common_setting.still == "color_#FFFFFF")
		{

			fullTextPanelGameObject.GetComponent<Image>().enabled = false;

			if (getNowPageClassFunction().full_text_setting.color == "#FFFFFF")
			{

				getNowPageClassFunction().full_text_setting.color = "default";
				Color hexColor;
				if (ColorUtility.TryParseHtmlString(defaultFontColorString, out hexColor))
				{
					textFullInputField.transform.Find("Text").GetComponent<Text>().color = hexColor;
				}
				else
				{
					textFullInputField.transform.Find("Text").GetComponent<Text>().color = new Color(0.46666666666f, 0.46666666666f, 0.46666666666f);
				}

			}

		}
		else
		{

			// With any other still, the panel image is shown and a "default" text color becomes
			// "#FFFFFF", so the two states switch back and forth.
			fullTextPanelGameObject.GetComponent<Image>().enabled = true;

			if (getNowPageClassFunction().full_text_setting.color == "default")
			{

				getNowPageClassFunction().full_text_setting.color = "#FFFFFF";
				textFullInputField.transform.Find("Text").GetComponent<Text>().color = new Color(1, 1, 1);

			}

		}

	}

}
