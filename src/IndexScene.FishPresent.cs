/*
 * Restores, rolls, collects and saves the fish that float in a grid of 42 slots on the fish panel,
 * along with a bottle and a present that sit on the same slots. initFishFunction builds the slot
 * positions and reloads saved fish keys and slot indices from ObscuredPrefs. It then adds fish
 * earned from the elapsed time, turns fish into "himono" when no ice is owned, and spawns each
 * fish through addFishFunction. getFishFunction removes a tapped fish from three parallel lists
 * that must stay index-aligned (fishGameObjectList, fishKeyStringList, fishPositionIntList), flies
 * it into the cooler box and updates the player's counters. randomFishFunction picks each new key
 * by rarity tier, weighted by player level.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using SVGImporter;
using CodeStage.AntiCheat.ObscuredTypes;

public partial class IndexScene : MonoBehaviour
{
	// initFishFunction
	void initFishFunction() {
		// Builds six rows holding 2, 4, 6, 8, 10 and 12 slots, 42 in all, each row centred on x =
		// 0 with slots 2 apart. For example, sInt = 3 falls in the second row (x starts at -3, y =
		// 0.2) with iInt = 1, giving (-1, 0, -11.5).
		for (int sInt = 0; sInt < 42; sInt++) {
			float xFloat = 0.0f;
			float yFloat = 0.0f;
			int iInt = 0;

			if (sInt < 2) {
				xFloat = -1.0f;
				yFloat = -0.4f;
				iInt = sInt - 0;
			} else if (sInt < 6) {
				xFloat = -3.0f;
				yFloat = 0.2f;
				iInt = sInt - 2;
			} else if (sInt < 12) {
				xFloat = -5.0f;
				yFloat = 1.0f;
				iInt = sInt - 6;
			} else if (sInt < 20) {
				xFloat = -7.0f;
				yFloat = 2.0f;
				iInt = sInt - 12;
			} else if (sInt < 30) {
				xFloat = -9.0f;
				yFloat = 3.0f;
				iInt = sInt - 20;
			} else if (sInt < 42) {
				xFloat = -11.0f;
				yFloat = 4.0f;
				iInt = sInt - 30;
			}

			// The row's y value sets depth through z; the vertical coordinate is always 0.
			fishPositionList.Add(new Vector3(xFloat + (iInt * 2), 0.0f, -12.0f + (2.5f * yFloat)));
		}

		// The value is compared against 8*60*60 below, so the arithmetic treats it as seconds.
		ulong getTimeUlong = Singleton.getTimeFunction("fishStartTime");

		fishGameObjectList = new List<GameObject>();
		fishKeyStringList = new List<string>();
		fishPositionIntList = new List<int>();

		// Clears spawned objects so a repeated init does not duplicate them; Unity performs the
		// destroy at the end of the frame.
		foreach (Transform child in fishPanel.transform) {
			GameObject.Destroy(child.gameObject);
		}

		string getFishArrayString = ObscuredPrefs.GetString("fishKeyStringList");

		// An empty saved string means no saved fish; splitting it would add one empty key.
		if (getFishArrayString != string.Empty) {
			string[] fishArray = getFishArrayString.Split(","[0]);

			for (int sInt = 0; sInt < fishArray.Length; sInt++) {
				fishKeyStringList.Add(fishArray[sInt]);
			}
		}

		string getFishPositionIntString = ObscuredPrefs.GetString("fishPositionIntList");

		if (getFishPositionIntString != string.Empty) {
			string[] fishPositionIntStringArray = getFishPositionIntString.Split(","[0]);

			for (int sInt = 0; sInt < fishPositionIntStringArray.Length; sInt++) {
				// A malformed saved index makes int.Parse throw here.
				fishPositionIntList.Add(int.Parse(fishPositionIntStringArray[sInt]));
			}
		}

		// Counts the fish earned while away, e.g. 7200 / 3600 = 2. The check below caps the total
		// at maxFishInt: with 41 saved and a max of 42, only 1 is added. If the saved count
		// already exceeds the max, the result goes negative and the loop adds nothing.
		int fishTimeInt = (int)((float)getTimeUlong / Singleton.needFishingTimeInt);

		if ((fishTimeInt + fishKeyStringList.Count) > Singleton.maxFishInt) {
			fishTimeInt = Singleton.maxFishInt - fishKeyStringList.Count;
		}

		for (int sInt = 0; sInt < fishTimeInt; sInt++) {
			fishKeyStringList.Add(randomFishFunction((string)Singleton.selectBaitKeyString));
		}

		// Without ice, fish spoil. Every full hour past the first eight turns one more fish into
		// "himono", e.g. 36000 s gives (36000 - 28800) / 3600 = 2.
		if ((long)Singleton.haveShopItemDictionary["ice"] <= 0) {
			int allFishInt = (int)getTimeUlong - (8 * 60 * 60);

			if (allFishInt <= 0) {
				allFishInt = 0;
			} else {
				allFishInt = (int)(allFishInt / (1.0f * 60 * 60));

				if (allFishInt > Singleton.maxFishInt) {
					allFishInt = Singleton.maxFishInt;
				}
			}

			int himonoInt = 0;

			// Counts the himono already present, so the loop below starts converting just after
			// that many entries.
			for (int sInt = 0; sInt < fishKeyStringList.Count; sInt++) {
				if (fishKeyStringList[sInt] == "himono") {
					himonoInt++;
				}
			}

			// Conversion is limited to the non-himono fish. For example, 5 fish with 1 himono and
			// allFishInt 2 gives min(4, 2) = 2, so indices 1 and 2 become himono.
			int himonoMaxInt = fishKeyStringList.Count - himonoInt;

			if (himonoMaxInt > allFishInt) {
				himonoMaxInt = allFishInt;
			}

			for (int sInt = himonoInt; sInt < himonoInt + himonoMaxInt; sInt++) {
				fishKeyStringList[sInt] = "himono";
			}
		}

		// Fish with a saved slot index reuse it. Otherwise addFishFunction picks a free slot and
		// appends it, which keeps the indices aligned with fishKeyStringList.
		for (int sInt = 0; sInt < fishKeyStringList.Count; sInt++) {
			if (fishPositionIntList != null) {
				if (fishPositionIntList.Count > sInt) {
					addFishFunction(fishKeyStringList[sInt], false, fishPositionIntList[sInt].ToString());
				} else {
					addFishFunction(fishKeyStringList[sInt]);
				}
			} else {
				addFishFunction(fishKeyStringList[sInt]);
			}
		}

		// The bottle, present and airship marker appear only while "howto" equals 1 and their
		// opened flag is unset.
		if (!ObscuredPrefs.GetBool("bottleOpenBool") && ObscuredPrefs.GetInt("howto") == 1) {
			addBottleFunction();
		}

		if (!ObscuredPrefs.GetBool("presentOpenBool") && ObscuredPrefs.GetInt("howto") == 1) {
			addPresentFunction();
		}

		if (!ObscuredPrefs.GetBool("airshipOpenBool") && ObscuredPrefs.GetInt("howto") == 1) {
			groundHikousenGameObject.transform.Find("hikousen").Find("presentImage").gameObject.SetActive(true);
		}

		// Saves the newly rolled fish and any newly chosen slots right away, so a restart does not
		// roll them again.
		saveFishFunction();

		// A full box puts the character in the sleep pose and moves the rod from the hand bone to
		// a separate object; otherwise the rod stays in the hand.
		if (fishKeyStringList.Count == Singleton.maxFishInt) {
			moveMainCharacterFunction("fish_sleep", true);
			moveMainCharacterFunction("fish_mode", true);

			characterMainGameObject.transform.Find("metarig").Find("hips").Find("spine").Find("chest").Find("shoulder_R").Find("upper_arm_R").Find("forearm_R").Find("hand_R").Find("props").Find("sao").gameObject.SetActive(false);
			characterMainGameObject.transform.Find("sao").gameObject.SetActive(true);

			changeCharacterTextureFunction(characterMainGameObject, characterMainGameObject.name, "smile");
		} else {
			moveMainCharacterFunction("fish_mode", true);

			initCharacterPropsFunction(characterMainGameObject, string.Empty, "sao");

			characterMainGameObject.transform.Find("sao").gameObject.SetActive(false);
		}
	}

	// getFishFunction
	void getFishFunction(GameObject go) {
		// Checked before removal: the box was full, so taking one fish wakes the character and
		// plays a splash after 3.1 s.
		if (fishKeyStringList.Count == Singleton.maxFishInt) {
			moveMainCharacterFunction("fish_sleep", false);
			moveMainCharacterFunction("fish_mode", true);

			waterParticleSystem.transform.localScale = new Vector3(0.2f, 0.2f, 0.2f);
			Invoke("startWaterParticleFunction", 3.1f);

			changeCharacterTextureFunction(characterMainGameObject, characterMainGameObject.name, "default");
		}

		// go must be one of the spawned fish; an index of -1 would make RemoveAt throw. The three
		// removals keep the parallel lists aligned.
		int goInt = fishGameObjectList.IndexOf(go);

		fishGameObjectList.RemoveAt(goInt);
		fishKeyStringList.RemoveAt(goInt);
		fishPositionIntList.RemoveAt(goInt);

		// Moves the fish's inner image back to the Default layer.
		go.transform.Find("Image").Find("Image").gameObject.layer = LayerMask.NameToLayer("Default");

		// Opens the cooler lid while the fish flies toward it.
		iTween.RotateTo(groundPanelGameObject.transform.Find("coolerbox").Find("futa").gameObject, iTween.Hash("x", -90, "easeType", "easeOutExpo", "delay", 0.0f, "time", 0.4f, "isLocal", true));

		// Stops the fish's own behaviour and its running move tween so they do not fight the
		// flight path below.
		go.GetComponent<Fish>().enabled = false;
		iTween.Stop(go, "move");

		Vector3[] pathVector;

		pathVector = new Vector3[3];
		pathVector[0] = go.transform.position;
		// The arc's middle point lies halfway between the fish and the box horizontally, 10 units
		// above the box.
		pathVector[1] = new Vector3
		(
			((groundPanelGameObject.transform.Find("coolerbox").position.x + go.transform.position.x) / 2),
			(groundPanelGameObject.transform.Find("coolerbox").position.y + (10.0f)),
			((groundPanelGameObject.transform.Find("coolerbox").position.z + go.transform.position.z) / 2)
		);
		pathVector[2] = groundPanelGameObject.transform.Find("coolerbox").position;
		// When the 0.8 s flight ends, iTween calls endGetFishFunction with go.
		iTween.MoveTo(go, iTween.Hash("path", pathVector, "easeType", "easeInQuad", "delay", 0.0f, "time", 0.8f, "isLocal", false, "oncompletetarget", this.gameObject, "oncomplete", "endGetFishFunction", "oncompleteparams", go));

		// Shrinks to 0.6 over 0.675 s, then to zero in 0.1 s, so the fish vanishes at 0.775 s,
		// just before the flight ends.
		iTween.ScaleTo(go, iTween.Hash("x", 0.6f, "y", 0.6f, "z", 0.6f, "easeType", "easeInQuad", "delay", 0.0f, "time", 0.675f, "isLocal", true));
		iTween.ScaleTo(go, iTween.Hash("x", 0.0f, "y", 0.0f, "z", 0.0f, "easeType", "easeInQuad", "delay", 0.675f, "time", 0.1f, "isLocal", true));

		// The spin direction depends on which side of x = 0 the fish started.
		if (go.transform.position.x < 0) {
			iTween.RotateBy(go, iTween.Hash("z", 1.58f, "easeType", "easeOutQuad", "delay", 0.0f, "time", 1.3f, "isLocal", true));
		} else {
			iTween.RotateBy(go, iTween.Hash("z", -1.58f, "easeType", "easeOutQuad", "delay", 0.0f, "time", 1.3f, "isLocal", true));
		}

		// Singleton.haveFishDictionary
		if (Singleton.haveFishDictionary.ContainsKey(go.name)) {
			// A key seen for the first time is also added to the new-fish list, which is saved at
			// once.
			Singleton.haveFishDictionary[go.name]++;
		} else {
			Singleton.haveFishDictionary.Add(go.name, 1L);

			// haveNewFishList
			Singleton.haveNewFishList.Add(go.name);
			Singleton.saveHaveNewFishFunction();
		}

		// getFishCharacterDictionary
		if (Singleton.getFishCharacterDictionary.ContainsKey(characterMainGameObject.name)) {
			Singleton.getFishCharacterDictionary[characterMainGameObject.name]++;
		} else {
			Singleton.getFishCharacterDictionary.Add(characterMainGameObject.name, 1L);
		}

		// Each counter is saved straight after it changes.
		Singleton.saveGetFishCharacterFunction();

		// haveExpLong
		Singleton.haveExpLong++;
		Singleton.saveHaveExpFunction();

		// totalFishLong
		Singleton.totalFishLong++;
		Singleton.saveTotalFishFunction();

		Singleton.saveHaveFishFunction();

		// moneySetPanel
		moneySetPanel.GetComponent<Money>().setMoneyFunction();

		// Refreshes the level display only when the icon panel is visible and the mode is not the
		// "howto_fish" tutorial.
		if (menuButtonGameObject.transform.Find("iconPanel").gameObject.activeSelf && Singleton.modeString != "howto_fish") {
			smartPhoneDisplayManager("level");
		}

		initLevelFunction(true);

		// Saves the shortened fish and slot lists so the caught fish stays gone after a reload.
		saveFishFunction();

		Singleton.checkAchieveFunction("fish_type");
		Singleton.checkAchieveFunction("get_fish");
		Singleton.checkAchieveFunction("fish_character=" + characterMainGameObject.name);

		SingletonMonoBehaviour<AudioManager>.Instance.PlaySE("fish_get_1");
	}

	// endGetFishFunction
	void endGetFishFunction (GameObject go) {
		// Called by iTween once the flight ends. The fish object was already removed from the
		// lists, so only the object is destroyed here.
		boxParticleSystem.Play();
		GameObject.Destroy(go);

		SingletonMonoBehaviour<AudioManager>.Instance.PlaySE("fish_get_2");
	}

	// randomFishFunction
	string randomFishFunction(string bait = "normal") {
		// This local list hides the field of the same name. Each term "fish/name/<key>" is reduced
		// to its third segment, e.g. "fish/name/tuna" becomes "tuna"; a term with fewer segments
		// would throw.
		List<string> fishKeyStringList = I2.Loc.LocalizationManager.GetTermsList("fish/name");
		for (int sInt = 0; sInt < fishKeyStringList.Count; sInt++) {
			fishKeyStringList[sInt] = fishKeyStringList[sInt].Split("/"[0])[2];
		}

		List<string> l0StringList = new List<string>();
		List<string> l1StringList = new List<string>();
		List<string> l2StringList = new List<string>();
		List<string> l3StringList = new List<string>();
		List<string> l4StringList = new List<string>();
		List<string> l5StringList = new List<string>();

		for (int sInt = 0; sInt < fishKeyStringList.Count; sInt++) {
			Singleton.FishClass fishClass = JsonUtility.FromJson<Singleton.FishClass>(I2.Loc.ScriptLocalization.Get("fish/param/" + fishKeyStringList[sInt]));
			int rareInt = fishClass.rare;

			// Present, not-for-sale and himono fish are always skipped. For other characters with
			// a bait other than "normal", a fish is kept only if its type equals the bait (other,
			// deep, big or fantasy), so any other bait value skips every fish. For "kaiojisan"
			// only "shell" fish are kept.
			if (fishClass.type == "present" || fishClass.notForSale != 0 || fishClass.type == "himono" || ((ObscuredPrefs.GetString("mainCharacterKey") != "kaiojisan") && (bait != "normal" && (!(bait == "other" && fishClass.type == "other") && !(bait == "deep" && fishClass.type == "deep") && !(bait == "big" && fishClass.type == "big") && !(bait == "fantasy" && fishClass.type == "fantasy")))) || ((ObscuredPrefs.GetString("mainCharacterKey") == "kaiojisan") && (fishClass.type != "shell"))) {
				continue;
			}

			// A rare value outside 0–5 matches no case, so that fish is never picked.
			switch (rareInt) {
				case 0:
					l0StringList.Add(fishKeyStringList[sInt]);
					break;

				case 1:
					l1StringList.Add(fishKeyStringList[sInt]);
					break;

				case 2:
					l2StringList.Add(fishKeyStringList[sInt]);
					break;

				case 3:
					l3StringList.Add(fishKeyStringList[sInt]);
					break;

				case 4:
					l4StringList.Add(fishKeyStringList[sInt]);
					break;

				case 5:
					l5StringList.Add(fishKeyStringList[sInt]);
					break;
			}
		}

		// The highest tier allowed is half the player level, rounded down and capped at 5; level 7
		// allows tiers up to 3.
		int starInt = Mathf.FloorToInt((int)Singleton.playerLevelInt * (1.0f / 2));
		if (starInt > 5) {
			starInt = 5;
		}

		// Bonus = level − 10, floored at 0, plus 10 with an amulet. Tier n's threshold drops by
		// bonus × (6 − n).
		int playerLevelInt = (int)Singleton.playerLevelInt - 10;

		if (playerLevelInt < 0) {
			playerLevelInt = 0;
		}

		// haveShopItemDictionary
		if ((long)Singleton.haveShopItemDictionary["amulet"] > 0) {
			playerLevelInt = playerLevelInt + 10;
		}

		string rareFishKey;

		// The roll is 0–9999. For level 14 without an amulet (bonus 4, star 5), the thresholds are
		// tier 5 ≥ 9896, tier 4 ≥ 9692, tier 3 ≥ 9388, tier 2 ≥ 8984, tier 1 ≥ 8480 and tier 0 ≥
		// 7476. An empty or locked tier falls through to the next check with the same roll.
		int random = UnityEngine.Random.Range(0, 10000);

		if (random >= (9900 - playerLevelInt) && l5StringList.Count > 0 && starInt >= 5) {
			rareFishKey = l5StringList[UnityEngine.Random.Range(0, l5StringList.Count)];
		} else if (random >= (9700 - playerLevelInt * 2) && l4StringList.Count > 0 && starInt >= 4) {
			rareFishKey = l4StringList[UnityEngine.Random.Range(0, l4StringList.Count)];
		} else if (random >= (9400 - playerLevelInt * 3) && l3StringList.Count > 0 && starInt >= 3) {
			rareFishKey = l3StringList[UnityEngine.Random.Range(0, l3StringList.Count)];
		} else if (random >= (9000 - playerLevelInt * 4) && l2StringList.Count > 0 && starInt >= 2) {
			rareFishKey = l2StringList[UnityEngine.Random.Range(0, l2StringList.Count)];
		} else if (random >= (8500 - playerLevelInt * 5) && l1StringList.Count > 0 && starInt >= 1) {
			rareFishKey = l1StringList[UnityEngine.Random.Range(0, l1StringList.Count)];
		} else if (random >= (7500 - playerLevelInt * 6) && l0StringList.Count > 0) {
			rareFishKey = l0StringList[UnityEngine.Random.Range(0, l0StringList.Count)];
		} else {
			// The fallback when no tier matches: "fish", or "short-neck_clams" for "kaiojisan".
			rareFishKey = "fish";

			if (ObscuredPrefs.GetString("mainCharacterKey") == "kaiojisan") {
				rareFishKey = "short-neck_clams";
			}
		}

		return rareFishKey;
	}

	// saveFishFunction
	void saveFishFunction() {
		// Joins the keys with commas and no trailing comma, matching the Split in
		// initFishFunction.
		string savefishString = string.Empty;

		for (int sInt = 0; sInt < fishKeyStringList.Count; sInt++) {
			savefishString = savefishString + fishKeyStringList[sInt];

			if (sInt != fishKeyStringList.Count - 1 && fishKeyStringList.Count != 0) {
				savefishString = savefishString + ",";
			}
		}

		ObscuredPrefs.SetString("fishKeyStringList", savefishString);

		string savePositionString = string.Empty;

		// The slot indices are saved under their own key in the same order, which keeps them
		// aligned with the keys.
		for (int sInt = 0; sInt < fishPositionIntList.Count; sInt++) {
			savePositionString = savePositionString + fishPositionIntList[sInt];

			if (sInt != fishPositionIntList.Count - 1 && fishPositionIntList.Count != 0) {
				savePositionString = savePositionString + ",";
			}
		}

		ObscuredPrefs.SetString("fishPositionIntList", savePositionString);

		// Writes both strings to storage.
		ObscuredPrefs.Save();
	}

	// addFishFunction
	void addFishFunction(string key = "fish", bool animation = false, string pInt = "null") {
		// Loads the fish's scale and image offset from JSON stored in localisation, and its SVG by
		// key. The string "null" in pInt means "choose a slot".
		Singleton.FishClass fishClass = JsonUtility.FromJson<Singleton.FishClass>(I2.Loc.ScriptLocalization.Get("fish/param/" + key));

		// fishPrefab
		GameObject fishPrefab = Instantiate(Resources.Load("Prefabs/IndexScene/fish")) as GameObject;
		fishPrefab.transform.Find("Image").transform.Find("Image").GetComponent<SVGRenderer>().vectorGraphics = (SVGAsset)Resources.Load("SVG/fish/" + key);
		fishPrefab.GetComponent<Fish>().camera = mainCameraGameObject;
		fishPrefab.transform.localScale = new Vector3(fishClass.scale, fishClass.scale, fishClass.scale);
		fishPrefab.transform.Find("Image").transform.localPosition = new Vector3(0.0f, fishClass.position, 0.0f);
		fishPrefab.name = key;

		fishPrefab.transform.parent = fishPanel.transform;
		fishGameObjectList.Add(fishPrefab);

		int randomInt = 0;
		Vector3 positionVector;

		// A free slot is one not held by a fish, the present or the bottle. The default 100 lies
		// outside 0–41, so a missing entry excludes nothing. With no free slot, slot 0 is reused
		// and fish overlap.
		if (pInt == "null") {
			string presentPositionIntString = ObscuredPrefs.GetString("presentPositionInt");
			string bottlePositionIntString = ObscuredPrefs.GetString("bottlePositionInt");

			int presentPositionInt = 100;
			int bottlePositionInt = 100;

			if (presentPositionIntString != string.Empty) {
				presentPositionInt = int.Parse(presentPositionIntString);
			}

			if (bottlePositionIntString != string.Empty) {
				bottlePositionInt = int.Parse(bottlePositionIntString);
			}

			List<int> pintList = new List<int>();

			for (int sInt = 0; sInt < fishPositionList.Count; sInt++) {
				if (!fishPositionIntList.Contains(sInt) && sInt != presentPositionInt && sInt != bottlePositionInt) {
					pintList.Add(sInt);
				}
			}

			if (pintList.Count > 0) {
				randomInt = pintList[UnityEngine.Random.Range(0, pintList.Count)];
				fishPositionIntList.Add(randomInt);
			} else {
				randomInt = 0;
				fishPositionIntList.Add(0);
			}

			positionVector = fishPositionList[randomInt]; // randomInt
		} else {
			positionVector = fishPositionList[int.Parse(pInt)]; // pInt
		}

		// The animated entry arcs up from below the view through (0, 12, 8) to the slot after 0.2
		// s. At 1.0 s it bobs 0.5 up and back down over 0.2 s.
		if (animation) {
			Vector3[] pathVector;

			pathVector = new Vector3[3];
			pathVector[0] = new Vector3(0.0f, -9.0f, 16.0f);
			pathVector[1] = new Vector3(0.0f, 12.0f, 8.0f);
			pathVector[2] = positionVector;

			fishPrefab.transform.position = new Vector3(0.0f, -9.0f, 16.0f);
			iTween.MoveTo(fishPrefab, iTween.Hash("path", pathVector, "easeType", "linear", "delay", 0.2f, "time", 0.8f, "isLocal", true));

			iTween.MoveTo(fishPrefab, iTween.Hash("y", positionVector.y + 0.5f, "easeType", "easeOutQuad", "delay", 1.0f, "time", 0.1f, "isLocal", true));
			iTween.MoveTo(fishPrefab, iTween.Hash("y", positionVector.y, "easeType", "easeInQuad", "delay", 1.0f + 0.1f, "time", 0.1f, "isLocal", true));

			waterParticleSystem.transform.localScale = new Vector3(fishClass.scale, fishClass.scale, fishClass.scale);
			// The splash is delayed 0.2 s to match the start of the move.
			Invoke("startAddFishWaterParticleFunction", 0.2f);
		} else {
			// Without animation the fish is placed directly at its slot under fishPanel.
			fishPrefab.transform.localPosition = positionVector;
		}
	}

	// startAddFishWaterParticleFunction
	void startAddFishWaterParticleFunction() {
		waterParticleSystem.Play();

		// The raise sound plays only when Singleton.timerWorkingBool is false.
		if (!Singleton.timerWorkingBool) {
			SingletonMonoBehaviour<AudioManager>.Instance.PlaySE("sao_raise");
		}
	}

	// startWaterParticleFunction
	void startWaterParticleFunction () {
		waterParticleSystem.Play();
	}

	// addBottleFunction
	void addBottleFunction(bool animation = false) {
		GameObject bottleProfab = Instantiate(Resources.Load("Prefabs/IndexScene/bottle")) as GameObject;
		bottleProfab.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
		bottleProfab.name = "bottle";

		bottleProfab.transform.parent = fishPanel.transform;

		int randomInt;
		Vector3 positionVector;

		// A saved slot is reused. Otherwise the bottle avoids fish slots and the present's slot,
		// and the choice is saved so later loads place it in the same spot. Its slot is not added
		// to fishPositionIntList; addFishFunction avoids it through the saved pref instead.
		if (ObscuredPrefs.GetString("bottlePositionInt") == string.Empty) {
			string presentPositionIntString = ObscuredPrefs.GetString("presentPositionInt");
			string bottlePositionIntString = ObscuredPrefs.GetString("bottlePositionInt");

			int presentPositionInt = 100;
			int bottlePositionInt = 100;

			if (presentPositionIntString != string.Empty) {
				presentPositionInt = int.Parse(presentPositionIntString);
			}

			if (bottlePositionIntString != string.Empty) {
				bottlePositionInt = int.Parse(bottlePositionIntString);
			}

			List<int> pintList = new List<int>();

			for (int sInt = 0; sInt < fishPositionList.Count; sInt++) {
				if (!fishPositionIntList.Contains(sInt) && sInt != presentPositionInt) {
					pintList.Add(sInt);
				}
			}

			if (pintList.Count > 0) {
				randomInt = pintList[UnityEngine.Random.Range(0, pintList.Count)];
			} else {
				randomInt = 0;
			}

			positionVector = fishPositionList[randomInt];

			ObscuredPrefs.SetString("bottlePositionInt", randomInt.ToString());
			ObscuredPrefs.Save();
		} else {
			positionVector = fishPositionList[int.Parse(ObscuredPrefs.GetString("bottlePositionInt"))];
		}

		// Same arc as the fish but with no delay, so the bob starts at 0.8 s and the splash plays
		// at once.
		if (animation) {
			Vector3[] pathVector;

			pathVector = new Vector3[3];
			pathVector[0] = new Vector3(0.0f, -9.0f, 16.0f);
			pathVector[1] = new Vector3(0.0f, 12.0f, 8.0f);
			pathVector[2] = positionVector;

			bottleProfab.transform.position = new Vector3(0.0f, -9.0f, 16.0f);
			iTween.MoveTo(bottleProfab, iTween.Hash("path", pathVector, "easeType", "linear", "delay", 0.0f, "time", 0.8f, "isLocal", true));

			iTween.MoveTo(bottleProfab, iTween.Hash("y", positionVector.y + 0.5f, "easeType", "easeOutQuad", "delay", 0.8f, "time", 0.1f, "isLocal", true));
			iTween.MoveTo(bottleProfab, iTween.Hash("y", positionVector.y, "easeType", "easeInQuad", "delay", 0.8f + 0.1f, "time", 0.1f, "isLocal", true));

			waterParticleSystem.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
			waterParticleSystem.Play();
		} else {
			bottleProfab.transform.localPosition = positionVector;
		}
	}

	// addPresentFunction
	void addPresentFunction(bool animation = false) {
		GameObject presentProfab = Instantiate(Resources.Load("Prefabs/IndexScene/present")) as GameObject;
		presentProfab.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
		presentProfab.name = "present";

		presentProfab.transform.parent = fishPanel.transform;

		int randomInt;
		Vector3 positionVector;

		// Mirrors addBottleFunction: it avoids fish slots and the bottle's slot, then saves the
		// choice under "presentPositionInt".
		if (ObscuredPrefs.GetString("presentPositionInt") == string.Empty) {
			string presentPositionIntString = ObscuredPrefs.GetString("presentPositionInt");
			string bottlePositionIntString = ObscuredPrefs.GetString("bottlePositionInt");

			int presentPositionInt = 100;
			int bottlePositionInt = 100;

			if (presentPositionIntString != string.Empty) {
				presentPositionInt = int.Parse(presentPositionIntString);
			}

			if (bottlePositionIntString != string.Empty) {
				bottlePositionInt = int.Parse(bottlePositionIntString);
			}

			List<int> pintList = new List<int>();

			for (int sInt = 0; sInt < fishPositionList.Count; sInt++) {
				if (!fishPositionIntList.Contains(sInt) && sInt != bottlePositionInt) {
					pintList.Add(sInt);
				}
			}

			if (pintList.Count > 0) {
				randomInt = pintList[UnityEngine.Random.Range(0, pintList.Count)];
			} else {
				randomInt = 0;
			}

			positionVector = fishPositionList[randomInt];

			ObscuredPrefs.SetString("presentPositionInt", randomInt.ToString());
			ObscuredPrefs.Save();
		} else {
			positionVector = fishPositionList[int.Parse(ObscuredPrefs.GetString("presentPositionInt"))];
		}

		// Entry animation identical to the bottle's.
		if (animation) {
			Vector3[] pathVector;

			pathVector = new Vector3[3];
			pathVector[0] = new Vector3(0.0f, -9.0f, 16.0f);
			pathVector[1] = new Vector3(0.0f, 12.0f, 8.0f);
			pathVector[2] = positionVector;

			presentProfab.transform.position = new Vector3(0.0f, -9.0f, 16.0f);
			iTween.MoveTo(presentProfab, iTween.Hash("path", pathVector, "easeType", "linear", "delay", 0.0f, "time", 0.8f, "isLocal", true));

			iTween.MoveTo(presentProfab, iTween.Hash("y", positionVector.y + 0.5f, "easeType", "easeOutQuad", "delay", 0.8f, "time", 0.1f, "isLocal", true));
			iTween.MoveTo(presentProfab, iTween.Hash("y", positionVector.y, "easeType", "easeInQuad", "delay", 0.8f + 0.1f, "time", 0.1f, "isLocal", true));

			waterParticleSystem.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
			waterParticleSystem.Play();
		} else {
			presentProfab.transform.localPosition = positionVector;
		}
	}

	public void presentOpenButtonCallback() {
		SingletonMonoBehaviour<AudioManager>.Instance.PlaySE("click_1");

		// Gives the ad manager this scene's reference before asking it to show ads.
		SingletonMonoBehaviour<AdmobManager>.Instance.indexScene = indexScene;
		SingletonMonoBehaviour<AdmobManager>.Instance.pushAds();
	}

	public void presentCancelButtonCallback() {
		SingletonMonoBehaviour<AudioManager>.Instance.PlaySE("click_1");

		// Clears the ad manager's scene reference, resets the mode, hides the window and stops the
		// rotating ray image.
		SingletonMonoBehaviour<AdmobManager>.Instance.indexScene = null;
		Singleton.skipReloadBool = false;
		Singleton.modeString = "default";
		presentWindowPanelGameObject.SetActive(false);

		iTween.Stop(presentWindowPanelGameObject.transform.Find("window").Find("housyaImage").gameObject, "rotate");
	}

	public void movieEndFunction() {
		SingletonMonoBehaviour<AudioManager>.Instance.PlaySE("levelup");

		// Singleton.haveFishDictionary
		Singleton.haveFishDictionary["fish"] = Singleton.haveFishDictionary["fish"] + rewardFishInt;
		Singleton.saveHaveFishFunction();

		// Swaps the window from its offer layout to the reward layout.
		presentWindowPanelGameObject.transform.Find("window").Find("okButton").gameObject.SetActive(true);
		presentWindowPanelGameObject.transform.Find("window").Find("buttonPanel").gameObject.SetActive(false);
		presentWindowPanelGameObject.transform.Find("window").Find("Image").gameObject.SetActive(false);
		presentWindowPanelGameObject.transform.Find("window").Find("fishImage").gameObject.SetActive(true);
		presentWindowPanelGameObject.transform.Find("window").Find("housyaImage").transform.localPosition = new Vector3(0.0f, 22.0f, 0.0f);

		presentWindowPanelGameObject.transform.Find("window").Find("Text").GetComponent<Text>().text = I2.Loc.ScriptLocalization.Get("ui/present/title_get");
		presentWindowPanelGameObject.transform.Find("window").Find("numberTextMesh").GetComponent<TextMeshProUGUI>().text = "× " + rewardFishInt;

		// For the box, it marks the present opened, frees its slot for future fish, records the
		// time and destroys the present object. For the airship, it sets the flag, records the
		// time and hides the marker.
		if (presentModeString == "box") {
			ObscuredPrefs.SetBool("presentOpenBool", true);

			ObscuredPrefs.SetString("presentPositionInt", string.Empty);

			Singleton.setTimeFunction("presentTime");

			GameObject.Destroy(fishPanel.transform.Find("present").gameObject);
		} else if (presentModeString == "airship") {
			ObscuredPrefs.SetBool("airshipOpenBool", true);

			Singleton.setTimeFunction("airshipTime");

			groundHikousenGameObject.transform.Find("hikousen").Find("presentImage").gameObject.SetActive(false);
		}

		// Counts opened presents across both modes, then writes everything to storage.
		ObscuredPrefs.SetInt("openBoxInt", ObscuredPrefs.GetInt("openBoxInt") + 1);
		ObscuredPrefs.Save();
	}
}
