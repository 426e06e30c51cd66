/*
 * Drives the story editor's phase tabs, page-frame edits, transcript log, draft and file
 * persistence, and a once-per-second scene lighting update. changePhaseTabFunction is the hub: it
 * sets nowPhaseString, either resets the page counters for a talk phase or fills the three
 * mission/present slots from the story's text, and most callbacks here route back through it or
 * close the open menu with menuButtonCallback afterwards. The shared state is storyClass: frame
 * deletes edit it, and draft, file and clipboard code serialize it. Loading a draft or file
 * replaces it and then calls changePhaseTabFunction("talk_a") so the UI matches the new data.
 * countUpCoroutine calls changeSunFunction every second, which turns the chosen hour into a light
 * angle and picks the skybox, particles and sea material from that angle and the weather.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections;
using System.Collections.Generic;
using I2.Loc;
using TMPro;
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine.EventSystems;
using LPWAsset;

public partial class MakeScene : MonoBehaviour {

	/// <summary>
	/// Switches the editor to the phase named by id ("talk_a", "talk_b", "mission" or "present");
	/// id must equal a child name under phase0Panel for the tab buttons to reflect it.
	/// </summary>
	public void changePhaseTabFunction(string id) {
		this.nowPhaseString = id;

		// Only the tab whose name equals id is made non-interactable, so the current tab can't be
		// pressed again while every other tab stays clickable.
		foreach (Transform t in this.menuButtonPanelGameObject.transform.Find("windowPanel").Find("window").Find("phase0Panel").transform) {
			if (t.name == id) {
				t.GetComponent<Button>().interactable = false;
			} else {
				t.GetComponent<Button>().interactable = true;
			}
		}

		if (id == "talk_a" || id == "talk_b") {
			this.missionPresentPanelGameObject.SetActive(false);

			if (id == "talk_a") {
				if (this.storyClass.talk_a != null) {
					if (this.storyClass.talk_a.Count == 0) {
						this.nowPageInt = 0;
					} else {
						this.nowPageInt = this.storyClass.talk_a.Count - 1;
					}
				} else {
					this.nowPageInt = 0;
				}
				// Both talk lists share one page budget: the limit for one list is the total minus
				// the other list's count, e.g. a total of 20 with 5 talk_b pages leaves talk_a up
				// to 15.
				this.maxPageInt = this.maxTotalPageInt - this.storyClass.talk_b.Count;
			} else if (id == "talk_b") {
				if (this.storyClass.talk_b != null) {
					if (this.storyClass.talk_b.Count == 0) {
						this.nowPageInt = 0;
					} else {
						if (this.nowPhaseString == "mission") {
							this.nowPageInt = 0;
						} else {
							this.nowPageInt = this.storyClass.talk_b.Count - 1;
						}
					}
				} else {
					this.nowPageInt = 0;
				}
				this.maxPageInt = this.maxTotalPageInt - this.storyClass.talk_a.Count;
			}

			// Editing reopens on page 0, and changePageFunction redraws it in "setting" mode.
			this.nowPageInt = 0;
			this.changePageFunction("setting");
		} else if (id == "mission" || id == "present") {
			// idString holds "+"-separated entries, each "key,count" or, for cat entries, a second
			// field holding "cat" and "=count"; e.g. "k,2+m,cat=1" fills slot 0 with fish key k
			// and count 2, and slot 1 with cat key m and count 1.
			string idString = string.Empty;
			this.missionPresentPanelGameObject.SetActive(true);
			// The panel header is localized from "story/label/setting/" plus the phase id.
			this.missionPresentPanelGameObject.transform.Find("Text").GetComponent<Text>().text = ScriptLocalization.Get("story/label/setting/" + id);
			if (id == "mission") {
				idString = this.storyClass.mission;
			} else if (id == "present") {
				idString = this.storyClass.present;
			}

			if (idString != null && idString != string.Empty) {
				string[] idStrings = idString.Split(new char[] {"+".ToCharArray()[0]});

				// Present hides the cat/fish toggle pair in all three slots; mission shows it.
				for (int i = 0; i < 3; i++) {
					if (id == "present") {
						this.missionPresentPanelGameObject.transform.Find("window").Find("fish_" + i).Find("catButton").gameObject.SetActive(false);
						this.missionPresentPanelGameObject.transform.Find("window").Find("fish_" + i).Find("fishButton").gameObject.SetActive(false);
					} else {
						this.missionPresentPanelGameObject.transform.Find("window").Find("fish_" + i).Find("catButton").gameObject.SetActive(true);
						this.missionPresentPanelGameObject.transform.Find("window").Find("fish_" + i).Find("fishButton").gameObject.SetActive(true);
					}
				}
				// Entry i fills slot fish_i. A non-cat entry disables fishButton and enables
				// catButton, and a cat entry does the reverse, the same pairing the empty branch
				// below uses for a blank slot.
				for (int i = 0; i < idStrings.Length; i++) {
					string[] idStringSplit = idStrings[i].Split(new char[] {",".ToCharArray()[0]});

					if (idStringSplit[1].IndexOf("cat") == -1) {
						this.missionPresentPanelGameObject.transform.Find("window").Find("fish_" + i).Find("catButton").GetComponent<Button>().interactable = true;
						this.missionPresentPanelGameObject.transform.Find("window").Find("fish_" + i).Find("fishButton").GetComponent<Button>().interactable = false;
					} else {
						this.missionPresentPanelGameObject.transform.Find("window").Find("fish_" + i).Find("catButton").GetComponent<Button>().interactable = false;
						this.missionPresentPanelGameObject.transform.Find("window").Find("fish_" + i).Find("fishButton").GetComponent<Button>().interactable = true;
					}
				}

				// The dropdown options are rebuilt before the second pass writes values, so the
				// indices set below apply to the fresh option lists.
				this.initMissionDropdownFunction(string.Empty);
				this.initMissionCatDropdownFunction(string.Empty);

				for (int i = 0; i < idStrings.Length; i++) {
					string[] idStringSplit = idStrings[i].Split(new char[] {",".ToCharArray()[0]});

					if (idStringSplit[1].IndexOf("cat") == -1) {
						this.missionPresentPanelGameObject.transform.Find("window").Find("fish_" + i).Find("numberDropdown").GetComponent<Dropdown>().value = int.Parse(idStringSplit[1]);
						// The fish dropdown value is the key's position in fishDropdownKeyList
						// plus one, leaving option 0 as the blank choice; a key not in the list
						// gives IndexOf -1, so the value becomes 0.
						this.missionPresentPanelGameObject.transform.Find("window").Find("fish_" + i).Find("fishDropdown").GetComponent<Dropdown>().value = this.fishDropdownKeyList.IndexOf(idStringSplit[0]) + 1;
					} else {
						// For a cat entry the count is the part after "=" in the second field,
						// e.g. "cat=2" gives 2, and the key is looked up in
						// missionCatDropdownKeyList instead.
						this.missionPresentPanelGameObject.transform.Find("window").Find("fish_" + i).Find("numberDropdown").GetComponent<Dropdown>().value = int.Parse(idStringSplit[1].Split(new char[] {"=".ToCharArray()[0]})[1]);
						this.missionPresentPanelGameObject.transform.Find("window").Find("fish_" + i).Find("fishDropdown").GetComponent<Dropdown>().value = this.missionCatDropdownKeyList.IndexOf(idStringSplit[0]) + 1;
					}
				}
			} else {
				// With no stored entries, all three slots reset to option 0 with catButton
				// clickable and fishButton disabled.
				for (int i = 0; i < 3; i++) {
					this.missionPresentPanelGameObject.transform.Find("window").Find("fish_" + i).Find("fishDropdown").GetComponent<Dropdown>().value = 0;
					this.missionPresentPanelGameObject.transform.Find("window").Find("fish_" + i).Find("numberDropdown").GetComponent<Dropdown>().value = 0;
					if (id == "present") {
						this.missionPresentPanelGameObject.transform.Find("window").Find("fish_" + i).Find("catButton").gameObject.SetActive(false);
						this.missionPresentPanelGameObject.transform.Find("window").Find("fish_" + i).Find("fishButton").gameObject.SetActive(false);
					} else {
						this.missionPresentPanelGameObject.transform.Find("window").Find("fish_" + i).Find("catButton").gameObject.SetActive(true);
						this.missionPresentPanelGameObject.transform.Find("window").Find("fish_" + i).Find("fishButton").gameObject.SetActive(true);
					}
					this.missionPresentPanelGameObject.transform.Find("window").Find("fish_" + i).Find("catButton").GetComponent<Button>().interactable = true;
					this.missionPresentPanelGameObject.transform.Find("window").Find("fish_" + i).Find("fishButton").GetComponent<Button>().interactable = false;
					this.initMissionDropdownFunction(string.Empty);
				}
			}

			// Runs only after every slot value above has been written.
			this.missionPresentDropdownInteractableFunction();
		}

		// When the menu panel is open, menuButtonCallback is called with an empty id, as the other
		// callbacks here do after acting.
		if (this.menuButtonPanelGameObject.activeSelf) {
			this.menuButtonCallback(string.Empty);
		}
	}

	/// <summary>
	/// Plays the click sound, asks changePageFunction to add a frame, then closes the menu if it is
	/// open.
	/// </summary>
	public void addFrameButtonCallback() {
		SingletonMonoBehaviour<AudioManager>.Instance.PlaySE("click_1", false, false);
		this.changePageFunction("addFrame");
		if (this.menuButtonPanelGameObject.activeSelf) {
			this.menuButtonCallback(string.Empty);
		}
	}

	/// <summary>
	/// Removes the current page from the list named by mode, or from the current phase's list when
	/// mode is empty; other modes only redraw.
	/// </summary>
	public void deleteFrameButtonCallback(string mode = "") {
		SingletonMonoBehaviour<AudioManager>.Instance.PlaySE("click_1", false, false);
		string mode_select = mode;
		if (mode == string.Empty) {
			mode_select = this.nowPhaseString;
		}

		switch (mode_select) {
		case "talk_a":
			this.storyClass.talk_a.RemoveAt(this.nowPageInt);
			// When the last page was removed the index steps back one, e.g. 3 pages at index 2
			// leave 2 pages, so the index becomes 1.
			if (this.storyClass.talk_a.Count == this.nowPageInt) {
				this.nowPageInt = this.storyClass.talk_a.Count - 1;
			}
			break;
		case "talk_b":
			this.storyClass.talk_b.RemoveAt(this.nowPageInt);
			if (this.storyClass.talk_b.Count == this.nowPageInt) {
				this.nowPageInt = this.storyClass.talk_b.Count - 1;
			}	
			break;
		default:
			break;
		}

		this.changePageFunction(string.Empty);
		if (this.menuButtonPanelGameObject.activeSelf) {
			this.menuButtonCallback(string.Empty);
		}
	}

	/// <summary>
	/// Clears the stored mission entries and returns the editor to the talk_a phase.
	/// </summary>
	public void deleteMissionButtonCallback() {
		SingletonMonoBehaviour<AudioManager>.Instance.PlaySE("click_1", false, false);
		this.storyClass.mission = string.Empty;
		this.changePhaseTabFunction("talk_a");
	}

	/// <summary>
	/// Clears the present entries, then goes to talk_b when it has pages, otherwise to talk_a.
	/// </summary>
	public void deletePresentButtonCallback() {
		SingletonMonoBehaviour<AudioManager>.Instance.PlaySE("click_1", false, false);
		this.storyClass.present = string.Empty;
		if (this.storyClass.talk_b.Count > 0 && this.storyClass.talk_b != null) {
			this.changePhaseTabFunction("talk_b");
		} else {
			this.changePhaseTabFunction("talk_a");
		}
	}

	/// <summary>
	/// Fills the log panel with a readable transcript of both talk lists and builds, alongside it,
	/// a tab-separated list of localization keys and texts in contents.
	/// </summary>
	public void logButtonCallback() {
		SingletonMonoBehaviour<AudioManager>.Instance.PlaySE("click_1", false, false);
		this.logPanelGameObject.SetActive(true);
		this.menuButtonCallback(string.Empty);

		// Each contents row is a key, a tab, then the text.
		string formatStr = "{0}\t{1}\n";

		Dropdown spreadsheetDropdown = this.menuButtonPanelGameObject.transform.Find("windowPanel").Find("window").Find("tool1Panel").Find("spreadsheetDropdown").GetComponent<Dropdown>();
		// The story id is the part after the first "_" in the selected spreadsheet option, e.g.
		// "story_12" gives "12".
		string id = spreadsheetDropdown.options[spreadsheetDropdown.value].text.Split("_".ToCharArray()[0])[1];
		
		// The first contents row is the title key with empty text.
		string contents = "story/" + id + "/title" + "\t" + "\n";
		this.logPanelGameObject.transform.Find("Text").GetComponent<Text>().text = "\n";

		for (int i=0; i<this.storyClass.talk_a.Count; i++) {
			if (this.storyClass.talk_a[i].character_a_text != string.Empty && this.storyClass.talk_a[i].character_a_text != null) {
				// Each non-empty speaker line gets a localized "[name]" header from "cat_" plus
				// that slot's character setting.
				this.logPanelGameObject.transform.Find("Text").GetComponent<Text>().text += "[" + ScriptLocalization.Get("cat_" + this.storyClass.talk_a[i].character_a_setting.character + "/name") + "]\n";
				this.logPanelGameObject.transform.Find("Text").GetComponent<Text>().text += this.storyClass.talk_a[i].character_a_text + "\n";
				// Carriage returns and line feeds are stripped so each text stays on one row,
				// keyed like "story/12/talk_a/0/a".
				contents += string.Format(formatStr, "story/" + id + "/talk_a/" + i + "/a", this.storyClass.talk_a[i].character_a_text.Replace("\r", string.Empty).Replace("\n", string.Empty));
			}
			if (this.storyClass.talk_a[i].character_b_text != string.Empty && this.storyClass.talk_a[i].character_b_text != null) {
				this.logPanelGameObject.transform.Find("Text").GetComponent<Text>().text += "[" + ScriptLocalization.Get("cat_" + this.storyClass.talk_a[i].character_b_setting.character + "/name") + "]\n";
				this.logPanelGameObject.transform.Find("Text").GetComponent<Text>().text += this.storyClass.talk_a[i].character_b_text + "\n";
				contents += string.Format(formatStr, "story/" + id + "/talk_a/" + i + "/b", this.storyClass.talk_a[i].character_b_text.Replace("\r", string.Empty).Replace("\n", string.Empty));
			}
			if (this.storyClass.talk_a[i].character_c_text != string.Empty && this.storyClass.talk_a[i].character_c_text != null) {
				this.logPanelGameObject.transform.Find("Text").GetComponent<Text>().text += "[" + ScriptLocalization.Get("cat_" + this.storyClass.talk_a[i].character_c_setting.character + "/name") + "]\n";
				this.logPanelGameObject.transform.Find("Text").GetComponent<Text>().text += this.storyClass.talk_a[i].character_c_text + "\n";
				contents += string.Format(formatStr, "story/" + id + "/talk_a/" + i + "/c", this.storyClass.talk_a[i].character_c_text.Replace("\r", string.Empty).Replace("\n", string.Empty));
			}
			if (this.storyClass.talk_a[i].player_text != string.Empty && this.storyClass.talk_a[i].player_text != null) {
				this.logPanelGameObject.transform.Find("Text").GetComponent<Text>().text += "[" + ScriptLocalization.Get("story/label/player") + "]\n";
				this.logPanelGameObject.transform.Find("Text").GetComponent<Text>().text += this.storyClass.talk_a[i].player_text + "\n";
				contents += string.Format(formatStr, "story/" + id + "/talk_a/" + i + "/player", this.storyClass.talk_a[i].player_text.Replace("\r", string.Empty).Replace("\n", string.Empty));
			}
			// Full-width text has no speaker header in the transcript.
			if (this.storyClass.talk_a[i].full_text != string.Empty && this.storyClass.talk_a[i].full_text != null) {
				this.logPanelGameObject.transform.Find("Text").GetComponent<Text>().text += this.storyClass.talk_a[i].full_text + "\n";
				contents += string.Format(formatStr, "story/" + id + "/talk_a/" + i + "/full", this.storyClass.talk_a[i].full_text.Replace("\r", string.Empty).Replace("\n", string.Empty));				
			}
			this.logPanelGameObject.transform.Find("Text").GetComponent<Text>().text += "\n";
		}

		// The "[mission]" marker separates talk_a from talk_b in the readable log only; contents
		// gets no row for it.
		if (this.storyClass.mission != string.Empty && this.storyClass.mission != null) {
			this.logPanelGameObject.transform.Find("Text").GetComponent<Text>().text += "[mission]\n\n";
		}
		
		for (int i=0; i<this.storyClass.talk_b.Count; i++) {
			if (this.storyClass.talk_b[i].character_a_text != string.Empty && this.storyClass.talk_b[i].character_a_text != null) {
				this.logPanelGameObject.transform.Find("Text").GetComponent<Text>().text += "[" + ScriptLocalization.Get("cat_" + this.storyClass.talk_b[i].character_a_setting.character + "/name") + "]\n";
				this.logPanelGameObject.transform.Find("Text").GetComponent<Text>().text += this.storyClass.talk_b[i].character_a_text + "\n";
				contents += string.Format(formatStr, "story/" + id + "/talk_b/" + i + "/a", this.storyClass.talk_b[i].character_a_text.Replace("\r", string.Empty).Replace("\n", string.Empty));
			}
			if (this.storyClass.talk_b[i].character_b_text != string.Empty && this.storyClass.talk_b[i].character_b_text != null) {
				this.logPanelGameObject.transform.Find("Text").GetComponent<Text>().text += "[" + ScriptLocalization.Get("cat_" + this.storyClass.talk_b[i].character_b_setting.character + "/name") + "]\n";
				this.logPanelGameObject.transform.Find("Text").GetComponent<Text>().text += this.storyClass.talk_b[i].character_b_text + "\n";
				contents += string.Format(formatStr, "story/" + id + "/talk_b/" + i + "/b", this.storyClass.talk_b[i].character_b_text.Replace("\r", string.Empty).Replace("\n", string.Empty));
			}
			if (this.storyClass.talk_b[i].character_c_text != string.Empty && this.storyClass.talk_b[i].character_c_text != null) {
				this.logPanelGameObject.transform.Find("Text").GetComponent<Text>().text += "[" + ScriptLocalization.Get("cat_" + this.storyClass.talk_b[i].character_c_setting.character + "/name") + "]\n";
				this.logPanelGameObject.transform.Find("Text").GetComponent<Text>().text += this.storyClass.talk_b[i].character_c_text + "\n";
				contents += string.Format(formatStr, "story/" + id + "/talk_b/" + i + "/c", this.storyClass.talk_b[i].character_c_text.Replace("\r", string.Empty).Replace("\n", string.Empty));
			}
			if (this.storyClass.talk_b[i].player_text != string.Empty && this.storyClass.talk_b[i].player_text != null) {
				this.logPanelGameObject.transform.Find("Text").GetComponent<Text>().text += "[" + ScriptLocalization.Get("story/label/player") + "]\n";
				this.logPanelGameObject.transform.Find("Text").GetComponent<Text>().text += this.storyClass.talk_b[i].player_text + "\n";
				contents += string.Format(formatStr, "story/" + id + "/talk_b/" + i + "/player", this.storyClass.talk_b[i].player_text.Replace("\r", string.Empty).Replace("\n", string.Empty));
			}
			if (this.storyClass.talk_b[i].full_text != string.Empty && this.storyClass.talk_b[i].full_text != null) {
				this.logPanelGameObject.transform.Find("Text").GetComponent<Text>().text += this.storyClass.talk_b[i].full_text + "\n";
				contents += string.Format(formatStr, "story/" + id + "/talk_b/" + i + "/full", this.storyClass.talk_b[i].full_text.Replace("\r", string.Empty).Replace("\n", string.Empty));				
			}
			this.logPanelGameObject.transform.Find("Text").GetComponent<Text>().text += "\n";
		}

		// The key/text list goes to the system clipboard only when developBool is true.
		if (this.developBool == true) {
			GUIUtility.systemCopyBuffer = contents;
		}
	}

	public void logCloseButtonCallback() {
		SingletonMonoBehaviour<AudioManager>.Instance.PlaySE("click_1", false, false);
		this.logPanelGameObject.SetActive(false);
	}

	/// <summary>
	/// Serializes the whole storyClass to JSON under "storyDraftString" in ObscuredPrefs; Save then
	/// writes the prefs out.
	/// </summary>
	public void saveDraftButtonCallback() {
		SingletonMonoBehaviour<AudioManager>.Instance.PlaySE("click_1", false, false);

		ObscuredPrefs.SetString("storyDraftString", JsonUtility.ToJson(this.storyClass));
		ObscuredPrefs.Save();
	}

	/// <summary>
	/// Restores the draft only when a non-empty string is stored, replacing storyClass and
	/// refreshing the view on talk_a.
	/// </summary>
	public void loadDraftButtonCallback() {
		SingletonMonoBehaviour<AudioManager>.Instance.PlaySE("click_1", false, false);

		string storyDraftString = ObscuredPrefs.GetString("storyDraftString");
		if (storyDraftString != string.Empty) {
			this.storyClass = JsonUtility.FromJson<Singleton.StoryClass>(storyDraftString);
			this.changePhaseTabFunction("talk_a");
		}
	}

	/// <summary>
	/// Plays the click sound and starts the getStoryRequest coroutine.
	/// </summary>
	public void loadGoogleButtonCallback() {
		SingletonMonoBehaviour<AudioManager>.Instance.PlaySE("click_1", false, false);

		this.StartCoroutine(this.getStoryRequest());
	}

	/// <summary>
	/// Loads the file named by the selected spreadsheet option; an "ERROR" result leaves storyClass
	/// and the view unchanged.
	/// </summary>
	public void openGoogleButtonCallback() {
		SingletonMonoBehaviour<AudioManager>.Instance.PlaySE("click_1", false, false);

		Dropdown spreadsheetDropdown = this.menuButtonPanelGameObject.transform.Find("windowPanel").Find("window").Find("tool1Panel").Find("spreadsheetDropdown").GetComponent<Dropdown>();

		string storyString = this.loadFileFunction(spreadsheetDropdown.options[spreadsheetDropdown.value].text);
		if (storyString != "ERROR") {
			this.storyClass = JsonUtility.FromJson<Singleton.StoryClass>(storyString);
			this.changePhaseTabFunction("talk_a");
		}
	}

	/// <summary>
	/// In talk phases, first trims each list's last page when checkNextPageFunction reports it
	/// false, then writes the story as JSON under the selected option's name.
	/// </summary>
	public void saveGoogleButtonCallback() {
		SingletonMonoBehaviour<AudioManager>.Instance.PlaySE("click_1", false, false);

		if (this.nowPhaseString != "mission" && this.nowPhaseString != "present") {
			if (this.storyClass.talk_a != null) {
				if (this.checkNextPageFunction("talk_a", true) == false) {
					this.storyClass.talk_a.RemoveAt(this.storyClass.talk_a.Count - 1);
				}
			}
			if (this.storyClass.talk_b != null) {
				if (this.checkNextPageFunction("talk_b", true) == false) {
					this.storyClass.talk_b.RemoveAt(this.storyClass.talk_b.Count - 1);
				}
			}

			List<Singleton.PageClass> pageClassList = new List<Singleton.PageClass>();
			
			switch (this.nowPhaseString) {
			case "talk_a":
				pageClassList = this.storyClass.talk_a;
				break;
			case "talk_b":
				pageClassList = this.storyClass.talk_b;
				break;
			default:
				break;
			}

			// If trimming left the index past the end, it is clamped to the new last page and
			// changePageFunction("prev") redraws, e.g. index 4 with 4 pages left becomes 3.
			if (this.nowPageInt > pageClassList.Count - 1) {
				this.nowPageInt = pageClassList.Count - 1;
				this.changePageFunction("prev");
			}
		}

		Dropdown spreadsheetDropdown = this.menuButtonPanelGameObject.transform.Find("windowPanel").Find("window").Find("tool1Panel").Find("spreadsheetDropdown").GetComponent<Dropdown>();

		this.saveFileFunction(JsonUtility.ToJson(this.storyClass), spreadsheetDropdown.options[spreadsheetDropdown.value].text);
	}

	/// <summary>
	/// Loops until the coroutine is stopped, calling changeSunFunction once a second while a
	/// current page exists.
	/// </summary>
	private IEnumerator countUpCoroutine() {
		while(true) {
			yield return new WaitForSeconds(1.0f);

			if (this.getNowPageClassFunction() != null) this.changeSunFunction();
		}
	}

	private void changeSunFunction() {
		ParticleSystem particleSystem = this.groundPanelGameObject.transform.Find("Particle Star").GetComponent<ParticleSystem>();

		// The time dropdown index selects a key in timeDropdownKeyList; "realtime" uses a fixed 12
		// hours, and any other key is parsed as hours.
		string timeString = this.timeDropdownKeyList[this.backgroundInfoPanelGameObject.transform.Find("timeDropdown").GetComponent<Dropdown>().value];
		int timeInt = 0;
		if (timeString == "realtime") {
			timeInt = 12 * 60 * 60;
		} else {
			timeInt = int.Parse(timeString) * 60 * 60;
		}

		// 0.004166667 × 3600 is 15, so the angle is 270 plus 15 degrees per hour, e.g. 6 hours
		// gives 360 and 12 hours gives 450; the branches below test x as read back from the
		// transform.
		this.directionalLightGameObject.transform.localEulerAngles = new Vector3(270+0.004166667f*timeInt, 0, 0);

		// The first branch turns off the sun light and flare; overcast weather (cloudy, rainy,
		// storm, snowy) gets a darkened copy of the default skybox, otherwise stars play over the
		// star skybox.
		if (this.directionalLightGameObject.transform.localEulerAngles.x > 180.00f) {
			this.directionalLightGameObject.GetComponent<LensFlare>().enabled = false;
			this.directionalLightGameObject.GetComponent<Light>().enabled = false;

			if (this.getCommonClassFunction().weather == "cloudy" || this.getCommonClassFunction().weather == "rainy" || this.getCommonClassFunction().weather == "storm" || this.getCommonClassFunction().weather == "snowy") {
				RenderSettings.skybox = skybox_default;
				particleSystem.Stop();
				// The previous overcast copy is destroyed before a new one is made, so a fresh
				// material each second doesn't pile up.
				Destroy(skybox_overcast);
				Material nowskyboxmaterial = skybox_overcast = new Material(RenderSettings.skybox);
				RenderSettings.skybox = nowskyboxmaterial;
				Color color = nowskyboxmaterial.GetColor("_SkyTint");
				color.r = -1f;
				color.g = -1f;
				color.b = -1f;
				nowskyboxmaterial.SetColor("_SkyTint", color);
			} else {
				particleSystem.Play();
				RenderSettings.skybox = skybox_star;
			}

			this.seaNormalGameObject.GetComponent<LowPolyWaterScript>().material = sea_night;
		} else if (this.directionalLightGameObject.transform.localEulerAngles.x < 180.00f) {
			this.directionalLightGameObject.GetComponent<LensFlare>().enabled = true;
			this.directionalLightGameObject.GetComponent<Light>().enabled = true;
			particleSystem.Stop();
			
			RenderSettings.skybox = skybox_default;
			// Overcast days get a lighter -0.1 tint, no sun disk, the light turned off with
			// intensity 0.3, and the night sea.
			if (this.getCommonClassFunction().weather == "cloudy" || this.getCommonClassFunction().weather == "rainy" || this.getCommonClassFunction().weather == "storm" || this.getCommonClassFunction().weather == "snowy") {
				Destroy(skybox_overcast);
				Material nowskyboxmaterial = skybox_overcast = new Material(RenderSettings.skybox);
				RenderSettings.skybox = nowskyboxmaterial;
				Color color = nowskyboxmaterial.GetColor("_SkyTint");
				color.r = -0.1f;
				color.g = -0.1f;
				color.b = -0.1f;
				nowskyboxmaterial.SetColor("_SkyTint", color);
				nowskyboxmaterial.SetFloat("_SunSize", 0);

				this.directionalLightGameObject.GetComponent<LensFlare>().enabled = false;
				this.directionalLightGameObject.GetComponent<Light>().enabled = false;
				this.directionalLightGameObject.GetComponent<Light>().intensity = 0.3f;

				this.seaNormalGameObject.GetComponent<LowPolyWaterScript>().material = sea_night;
			} else {
				// RenderSettings.skybox was just set to skybox_default, so these calls change that
				// shared material directly rather than a copy.
				Material skyboxMaterial = RenderSettings.skybox;
				skyboxMaterial.SetColor("_SkyTint", this.skybox_default_color);
				skyboxMaterial.SetFloat("_SunSize", 0.025f);

				this.directionalLightGameObject.GetComponent<LensFlare>().enabled = true;
				this.directionalLightGameObject.GetComponent<Light>().enabled = true;
				this.directionalLightGameObject.GetComponent<Light>().intensity = 0.5f;

				// Below 20 degrees the sky thickens, the light turns orange and the evening sea is
				// used; above that the normal values apply.
				if (this.directionalLightGameObject.transform.localEulerAngles.x < 20) {
					skyboxMaterial.SetFloat("_AtmosphereThickness", 1.8f);
					this.directionalLightGameObject.GetComponent<Light>().color = new Color(1, 0.3529412f, 0);

					this.seaNormalGameObject.GetComponent<LowPolyWaterScript>().material = sea_evening;
				} else {
					skyboxMaterial.SetFloat("_AtmosphereThickness", 1.06f);
					this.directionalLightGameObject.GetComponent<Light>().color = new Color(1, 0.95686275f, 0.8392157f);

					this.seaNormalGameObject.GetComponent<LowPolyWaterScript>().material = sea_normal;
				}
			}
		}

		// Stores the current system hour every tick, whatever the dropdown says.
		Singleton.nowTimeHourInt = System.DateTime.Now.Hour;

		// OnEnable is called again only when the sea material changed, and nowSeaMaterial records
		// it, so the water isn't re-run every second.
		if (nowSeaMaterial != this.seaNormalGameObject.GetComponent<LowPolyWaterScript>().material) {
			this.seaNormalGameObject.GetComponent<LowPolyWaterScript>().OnEnable();
			this.nowSeaMaterial = this.seaNormalGameObject.GetComponent<LowPolyWaterScript>().material;
		}
	}

	/// <summary>
	/// Stops all sound effects and music, then opens the post panel prefilled with the player name
	/// and the price from setStoryMoneyInt.
	/// </summary>
	public void shareButtonCallback() {
		SingletonMonoBehaviour<AudioManager>.Instance.PlaySE("click_1", false, false);

		SingletonMonoBehaviour<AudioManager>.Instance.StopSE();
		SingletonMonoBehaviour<AudioManager>.Instance.StopBGM();

		this.postPanelGameObject.SetActive(true);
		this.postPanelGameObject.transform.Find("nameInputField").GetComponent<InputField>().text = Singleton.playerNameString;
		this.postPanelGameObject.transform.Find("postButton").transform.Find("priceTextMesh").GetComponent<TextMeshProUGUI>().text = this.setStoryMoneyInt.ToString();
	}

	/// <summary>
	/// Shows the loading panel, starts the async load of "IndexScene" through FadeManager and fades
	/// the panel in.
	/// </summary>
	public void sharePrevButtonCallback() {
		SingletonMonoBehaviour<AudioManager>.Instance.PlaySE("click_1", false, false);

		this.contentsLoadPanelGameObject.SetActive(true);
		SingletonMonoBehaviour<FadeManager>.Instance.LoadAsyncLevel("IndexScene");
		this.contentsLoadPanelGameObject.GetComponent<AwaBackground>().fadeInFunction();
	}

	/// <summary>
	/// Plays the click sound and hides the post panel.
	/// </summary>
	public void postPrevButtonCallback() {
		SingletonMonoBehaviour<AudioManager>.Instance.PlaySE("click_1", false, false);

		this.postPanelGameObject.SetActive(false);
	}
}
