/*
 * Handles the index scene's park and opening flow: it seats visiting characters on placed goods,
 * plays the opening camera moves, runs the naming and tutorial steps, and ticks fishing and the
 * clock once a second. Park occupancy is stored in ObscuredPrefs "parkCharacterKey" as "@"-joined
 * entries of the form "characterKey&goodsKey+position=pN". initParkFunction reads and rewrites
 * that list, builds the goods and their seated characters, and sets changeParkBool when it drops
 * unseated entries. endOpFunction runs after the opening tween and reads that flag and the goods
 * layout to pick a notice. If no name has been stored yet, it starts the naming window; the OK
 * button then starts the looping hand-cursor tutorial.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;
using UnityEngine.UI;

public partial class IndexScene : MonoBehaviour
{
	/// <summary>
	/// Builds the park for this scene load. First it may reset occupancy and merge in a pending
	/// called character. Then it instantiates every placed goods prefab and seats matching
	/// characters on its "p" seats, choosing a random animation variant for each. Finally it saves
	/// back only the entries that were actually seated.
	/// </summary>
	void initParkFunction ()
	{
		// 公園のキャラクターのセリフを初期化
		ulong messageTimeULong = Singleton.getTimeFunction("parkCharacterTime");
		// A time value of 0 or anything above 1800 for "parkCharacterTime" triggers a reset with
		// no called character.
		if(messageTimeULong == 0 || messageTimeULong > 1800) {
			resetParkCharacterFunction(string.Empty);
		}

		// Splitting an empty stored string yields one empty element, so an empty park shows up as
		// a list whose first item is string.Empty rather than as an empty list; the later checks
		// rely on this.
		List<string> parkCharacterKeyStringList = new List<string>();
		parkCharacterKeyStringList.AddRange(ObscuredPrefs.GetString("parkCharacterKey").Split(System.Convert.ToChar("@")));

		// callCharacterにcharacterKeyが入っていたら
		string callCharacterString = ObscuredPrefs.GetString("callCharacter");
		if(callCharacterString != string.Empty) {
			// "callCharacter" holds "characterKey=number", so [0] is the character key and [1] is
			// the number compared against the "callCharacterTime" value.
			string[] callCharacterSplitArray = callCharacterString.Split(System.Convert.ToChar("="));
			ulong callCharacterTimeULong = ulong.Parse(callCharacterSplitArray[1]);
			if(Singleton.getTimeFunction("callCharacterTime") > callCharacterTimeULong) {
				// With an empty park there is no entry to replace, so the park is reset around the
				// called character and the list is reloaded from prefs.
				if(parkCharacterKeyStringList[0] == string.Empty) {
					resetParkCharacterFunction(callCharacterSplitArray[0]);
					parkCharacterKeyStringList = new List<string>();
					parkCharacterKeyStringList.AddRange(ObscuredPrefs.GetString("parkCharacterKey").Split(System.Convert.ToChar("@")));
				}

				// 空き場所を
				int canPopInt = 0;
				List<string> placeStringList = new List<string>();
				// Counts seats usable in the current weather. Each non-empty position of each
				// goods adds capacity seats, but sunny_only goods add none while the weather is
				// rainy, storm or snowy. For example, two placed benches with capacity 2 give
				// canPopInt 4.
				foreach(KeyValuePair<string,ObscuredString> goodsDic in Singleton.goodsPositionDictionary) {
					Singleton.GoodsClass goodsClass = JsonUtility.FromJson<Singleton.GoodsClass>(I2.Loc.ScriptLocalization.Get("shop_goods/param/" + goodsDic.Key));
					string[] goodsPositionArray = goodsDic.Value.GetDecrypted().Split(System.Convert.ToChar("+"));
					for(int ia = 0; ia < goodsPositionArray.Length; ia++) {
						if(goodsPositionArray[ia] != string.Empty) {
							for(int ib = 0; ib < goodsClass.capacity; ib++) {
								placeStringList.Add(goodsDic.Key + "+" + goodsPositionArray[ia] + "=p" + ib);
								if(goodsClass.sunny_only != 1 || (goodsClass.sunny_only == 1 && Singleton.nowWeatherString != "rainy" && Singleton.nowWeatherString != "storm" && Singleton.nowWeatherString != "snowy")) {
									canPopInt++;
								}
							}
						}
					}
				}

				// If no seat is usable, the called character is moved to the message slot instead
				// and the pending call is cleared.
				if(canPopInt == 0) { // 空きがない場合
					ObscuredPrefs.SetString("messageCharacterKey",callCharacterSplitArray[0]); // メッセージにセット
					ObscuredPrefs.SetString("callCharacter",string.Empty); // リセット
					ObscuredPrefs.Save();
				}else {
					if(parkCharacterKeyStringList.Count > 0 && parkCharacterKeyStringList[0] != string.Empty) {
						// すでに解放済み
						bool alreadyOpenBool = false;
						for(int ib = 0; ib < parkCharacterKeyStringList.Count; ib++) {
							// Only the character part before "&" is compared, so a character
							// already seated anywhere is not added a second time.
							if(parkCharacterKeyStringList[ib].Split(System.Convert.ToChar("&"))[0] == callCharacterSplitArray[0]) {
								alreadyOpenBool = true;
							}
						}
						if(!alreadyOpenBool) {
							// A newcomer takes over the first entry's seat: the old occupant's key
							// is dropped and the place part after "&" is kept.
							parkCharacterKeyStringList[0] = callCharacterSplitArray[0] + "&" + parkCharacterKeyStringList[0].Split(System.Convert.ToChar("&"))[1];
						}

						// 晴れではない場合、入れ替える
						if(Singleton.nowWeatherString == "rainy" || Singleton.nowWeatherString == "storm" || Singleton.nowWeatherString == "snowy") {
							// In bad weather, a called character sitting on a sunny_only seat is
							// swapped with an occupant of a seat that is not sunny_only. sunnyInt
							// is the called character's index, componentInt is the chosen index on
							// a weather-proof seat, and sunnyChangeString is the key of the
							// occupant there.
							int componentInt = 0;
							int sunnyInt = 0;
							bool changeBool = true;
							string sunnyChangeString = string.Empty;
							for(int ib = 0; ib < parkCharacterKeyStringList.Count; ib++) {
								string[] parkCharacterKeyAndPlaceKeyArray = parkCharacterKeyStringList[ib].Split(System.Convert.ToChar("&"));
								Singleton.GoodsClass parkGoodsClass = JsonUtility.FromJson<Singleton.GoodsClass>(I2.Loc.ScriptLocalization.Get("shop_goods/param/" + parkCharacterKeyAndPlaceKeyArray[1].Split(System.Convert.ToChar("+"))[0]));
								if(parkCharacterKeyAndPlaceKeyArray[0] == callCharacterSplitArray[0]) {
									if(parkGoodsClass.sunny_only == 1) {
										sunnyInt = ib;
									}else {
										// 晴れキャラじゃない
										changeBool = false;
									}
								}
								// 晴れキャラじゃない人
								if(componentInt == 0 && parkGoodsClass.sunny_only == 0) {
									componentInt = ib;
									sunnyChangeString = parkCharacterKeyAndPlaceKeyArray[0];
								}
							}

							// The two assignments exchange only character keys; each entry keeps
							// its own place after "&". For example, ["A&bench+…", "B&sheet+…"]
							// with B called onto a sunny_only sheet becomes ["B&bench+…",
							// "A&sheet+…"].
							if(changeBool) {
								parkCharacterKeyStringList[componentInt] = callCharacterSplitArray[0] + "&" + parkCharacterKeyStringList[componentInt].Split(System.Convert.ToChar("&"))[1];
								parkCharacterKeyStringList[sunnyInt] = sunnyChangeString + "&" + parkCharacterKeyStringList[sunnyInt].Split(System.Convert.ToChar("&"))[1];
							}
						}

						// Rejoins the entries with "@" between them and no trailing separator, so
						// ["a&x", "b&y"] is saved as "a&x@b&y" and a single entry is saved with no
						// separator.
						string callCharacterSaveString = string.Empty;
						for(int ib = 0; ib < parkCharacterKeyStringList.Count; ib++) {
							callCharacterSaveString += parkCharacterKeyStringList[ib];
							if(ib != parkCharacterKeyStringList.Count - 1 && parkCharacterKeyStringList.Count != 1)callCharacterSaveString += "@";
						}
						ObscuredPrefs.SetString("parkCharacterKey",callCharacterSaveString);
						ObscuredPrefs.Save();
					}
					// The pending call is cleared once at least one seat was usable, even when the
					// park list was empty and nothing was merged.
					ObscuredPrefs.SetString("callCharacter",string.Empty);
					ObscuredPrefs.Save();
				}
			}
		}

	

		// A character waiting in the message slot is shown sitting under characterPanel at local x
		// 4, apart from the goods seats.
		if(ObscuredPrefs.GetString("messageCharacterKey") != string.Empty) {
			GameObject messageCharacterGameObject = getRandomCharacterFunction(ObscuredPrefs.GetString("messageCharacterKey"));
			messageCharacterGameObject.transform.parent = characterPanel.transform;
			messageCharacterGameObject.transform.localPosition = new Vector3(4f,0f,0f);

			messageCharacterGameObject.GetComponent<Animator>().SetBool("sitting", true);
		}

		// Collects the keys of characters actually seated in this pass; the cleanup at the end
		// compares the stored list against it.
		List<string> remainStringList = new List<string>();

		// 現在おいているキャラクターを表示処理
		foreach(KeyValuePair<string,ObscuredString> goodsDic in Singleton.goodsPositionDictionary) {
			string[] goodsPositionArray = goodsDic.Value.GetDecrypted().Split(System.Convert.ToChar("+"));

			for(int ia = 0; ia < goodsPositionArray.Length; ia++) {
				if(goodsPositionArray[ia] != string.Empty) {
					// Each position string is "centerX,centerY:offsetX,offsetY:rotation", for
					// example "2,3:0.5,0:90".
					string[] goodsPositionArray2 = goodsPositionArray[ia].Split(System.Convert.ToChar(":"));

					string[] goodsPositionCenter = goodsPositionArray2[0].Split(System.Convert.ToChar(","));
					float posCenterX = float.Parse(goodsPositionCenter[0]);
					float posCenterY = float.Parse(goodsPositionCenter[1]);

					string[] goodsOffsetCenter = goodsPositionArray2[1].Split(System.Convert.ToChar(","));
					float posOffsetX = float.Parse(goodsOffsetCenter[0]);
					float posOffsetY = float.Parse(goodsOffsetCenter[1]);

					int goodsRotate = int.Parse(goodsPositionArray2[2]);


					Singleton.GoodsClass goodsClass = JsonUtility.FromJson<Singleton.GoodsClass>(I2.Loc.ScriptLocalization.Get("shop_goods/param/" + goodsDic.Key));
					string[] goodsLengthArray = goodsClass.size.Split(System.Convert.ToChar(","));

					GameObject goodsParentGameObject = Instantiate(Resources.Load("Prefabs/goods/" + goodsDic.Key)) as GameObject;
					goodsParentGameObject.transform.localScale = new Vector3(1f,1f,1f);
					goodsParentGameObject.transform.parent = goodsPanelGameObject.transform;
					// Grid cell to local position. With gridSingleX 10 and gridSingleY 10,
					// "2,3:0.5,0:90" gives x = -(5 - 0.5) + 20 + 0.5 = 16 and z = -30. The size's
					// first or third component then shifts the pivot depending on rotation: size
					// "2,1,3" at 90° gives x = 16 - (1.5 - 0.5) = 15 and z = -30 + (1 - 0.5) =
					// -29.5.
					Vector3 corVector = new Vector3(-((float)gridSingleX / 2f - 0.5f) + (posCenterX * gridSingleX) + posOffsetX,0f, -posCenterY * gridSingleY - posOffsetY);
					if(goodsRotate == 0 || goodsRotate == 180) {
						goodsParentGameObject.transform.localPosition = new Vector3(corVector.x - ((float.Parse(goodsLengthArray[0]) / 2f) - 0.5f),
																					corVector.y,
																					corVector.z + ((float.Parse(goodsLengthArray[2]) / 2f) - 0.5f));
					}else if(goodsRotate == 90 || goodsRotate == 270) {
						goodsParentGameObject.transform.localPosition = new Vector3(corVector.x - ((float.Parse(goodsLengthArray[2]) / 2f) - 0.5f),
																					corVector.y,
																					corVector.z + ((float.Parse(goodsLengthArray[0]) / 2f) - 0.5f));
					}
					// The instance name combines the goods key and this position's index in its
					// "+"-split list.
					goodsParentGameObject.name = goodsDic.Key + "=" + ia; // つける場所

					// 借りれるやつ借りてくる
					for(int ib = 0; ib < goodsClass.capacity; ib++) {
						bool parkCharacterAroundBool = false;
						string parkCharacterAroundKeyString = string.Empty;
						// A stored entry matches this seat when its goods key, its full position
						// string and its "pN" seat name all equal this goods, this position and
						// this ib.
						if(parkCharacterKeyStringList.Count > 0 && parkCharacterKeyStringList[0] != string.Empty) {
							for(int ic = 0; ic < parkCharacterKeyStringList.Count; ic++) {
								string[] bgCharacterKeyAndPlaceKeyArray = parkCharacterKeyStringList[ic].Split(System.Convert.ToChar("&"));
								string[] bgCharacterKeyAndPlaceKeyArray2 = bgCharacterKeyAndPlaceKeyArray[1].Split(System.Convert.ToChar("+"));
								string[] bgCharacterKeyAndPlaceKeyArray3 = bgCharacterKeyAndPlaceKeyArray2[1].Split(System.Convert.ToChar("="));
								if (goodsPositionArray[ia] == bgCharacterKeyAndPlaceKeyArray3[0] && goodsDic.Key == bgCharacterKeyAndPlaceKeyArray2[0] && ("p" + ib) == bgCharacterKeyAndPlaceKeyArray3[1]) {
									parkCharacterAroundBool = true;
									parkCharacterAroundKeyString = bgCharacterKeyAndPlaceKeyArray[0];
								}
							}
						}

						// 天気の処理
						if(goodsClass.sunny_only == 1) {
							if(Singleton.nowWeatherString == "rainy" || Singleton.nowWeatherString == "storm" || Singleton.nowWeatherString == "snowy") {
								parkCharacterAroundBool = false;
							}
						}

						// The main character is never seated in the park.
						if(parkCharacterAroundKeyString == ObscuredPrefs.GetString("mainCharacterKey")) {
							parkCharacterAroundBool = false;
						}

						if(parkCharacterAroundBool) {
							remainStringList.Add(parkCharacterAroundKeyString);
							GameObject parkCharacterAroundGameObject = getRandomCharacterFunction(parkCharacterAroundKeyString);
							parkCharacterAroundGameObject.transform.parent = goodsParentGameObject.transform;
							// Snaps to the world position of seat child "p"+ib and copies its
							// local Y rotation. This happens before the goods itself is rotated at
							// the end of the loop.
							parkCharacterAroundGameObject.transform.position = goodsParentGameObject.transform.Find("p" + ib).transform.position;

							parkCharacterAroundGameObject.transform.localEulerAngles = new Vector3(0f,goodsParentGameObject.transform.Find("p" + ib).transform.localEulerAngles.y,0f);
							// A "rotate_"+ib child, when present, is driven by the seated
							// character's hips bone. The seesaw instead feeds both seats into
							// "rotate_0", facing 180 for seat 1 and 0 for seat 0.
							if(goodsParentGameObject.transform.Find("rotate_" + ib)) goodsParentGameObject.transform.Find("rotate_" + ib).GetComponent<GoodsRotate>().hipsTransform = parkCharacterAroundGameObject.transform.Find("metarig").Find("hips");
							if(goodsDic.Key == "seesaw" && ib == 1) {
								goodsParentGameObject.transform.Find("rotate_0").GetComponent<GoodsRotate>().hipsTransform = parkCharacterAroundGameObject.transform.Find("metarig").Find("hips");
								goodsParentGameObject.transform.Find("rotate_0").GetComponent<GoodsRotate>().characterRotateY = 180;
							}else if(goodsDic.Key == "seesaw" && ib == 0) {
								goodsParentGameObject.transform.Find("rotate_0").GetComponent<GoodsRotate>().hipsTransform = parkCharacterAroundGameObject.transform.Find("metarig").Find("hips");
								goodsParentGameObject.transform.Find("rotate_0").GetComponent<GoodsRotate>().characterRotateY = 0;
							}

							// 現在アニメーション中のモーションの名前を取得
							AnimatorControllerParameter[] animParams = parkCharacterAroundGameObject.GetComponent<Animator>().parameters;
							// Clears every Animator bool and keeps the parameter names so that the
							// available variants can be probed below.
							List<string> currentAnimationStrList = new List<string>();
							foreach (AnimatorControllerParameter p in animParams)
							{
								parkCharacterAroundGameObject.GetComponent<Animator>().SetBool(p.name, false); // 初期化
								currentAnimationStrList.Add(p.name);
							}

							// ランダム
							string animModeString = string.Empty;

							// Prefers seat-specific parameters "goods_ib" or "goods_ib+rN",
							// otherwise goods-wide "goods" or "goods+rN". The loop counts
							// consecutive +r0, +r1, … names. If bench_0+r0 and bench_0+r1 exist,
							// the count is 2 and Random.Range(0,2) picks r0 or r1. If only bench_0
							// exists, the count is 0 and the plain name is used.
							if(currentAnimationStrList.Contains(goodsDic.Key + "_" + ib) || currentAnimationStrList.Contains(goodsDic.Key + "_" + ib + "+r0")) {
								int animMotionCount = 0;
								while(currentAnimationStrList.Contains(goodsDic.Key + "_" + ib + "+r" + animMotionCount)) {
									animMotionCount++;
								}
								if(animMotionCount == 0) {
									animModeString = goodsDic.Key + "_" + ib;
								}else {
									animModeString = goodsDic.Key + "_" + ib + "+r" + Random.Range(0,animMotionCount);
								}
							}else {
								int animMotionCount = 0;
								while(currentAnimationStrList.Contains(goodsDic.Key + "+r" + animMotionCount)) {
									animMotionCount++;
								}

								if(animMotionCount == 0) {
									animModeString = goodsDic.Key;
								}else {
									animModeString = goodsDic.Key + "+r" + Random.Range(0,animMotionCount);
								}
							}

							parkCharacterAroundGameObject.GetComponent<Animator>().SetBool(animModeString, true);

							// For goods with props, the listed "+r1" variants get their own prop.
							// Otherwise clear weather gets an empty prop name. In snowy, cloudy,
							// rainy or storm weather, "u+upper_kasa_loop" is passed except on the
							// parasols, the tent and maruta seats other than 0.
							if(goodsClass.props == 1) {
								if(animModeString == "sheet+r1" || animModeString == "parasol_blue+r1" || animModeString == "parasol_red+r1" || animModeString == "parasol_yellow+r1") {
									initParkCharacterPropsFunction(parkCharacterAroundGameObject,animModeString);
								}else {
									if(Singleton.nowWeatherString != "snowy" && Singleton.nowWeatherString != "cloudy" && Singleton.nowWeatherString != "rainy" && Singleton.nowWeatherString != "storm") {
										initParkCharacterPropsFunction(parkCharacterAroundGameObject,string.Empty);
									}else {
										if((goodsDic.Key == "maruta" && ib == 0) || (goodsDic.Key != "maruta" && goodsDic.Key != "parasol_blue" && goodsDic.Key != "parasol_yellow" && goodsDic.Key != "parasol_red" && goodsDic.Key != "tent")) {
											initParkCharacterPropsFunction(parkCharacterAroundGameObject,"u+upper_kasa_loop");
										}
									}
								}
							}else {
								initParkCharacterPropsFunction(parkCharacterAroundGameObject,animModeString);
							}
						}
					}
					// The goods is rotated only after its characters are parented. Those
					// characters were placed against the unrotated seats, so they now turn with it
					// as one group.
					goodsParentGameObject.transform.localEulerAngles = new Vector3(0f,goodsRotate,0f);
				}
			}
		}

		// 置いてないキャラクターを移動
		if(remainStringList.Count < parkCharacterKeyStringList.Count && parkCharacterKeyStringList.Count > 0 && parkCharacterKeyStringList[0] != string.Empty) {
			List<string> saveParkCharacterKeyStringList = new List<string>();
			for(int ia = 0; ia < parkCharacterKeyStringList.Count; ia++) {
				bool remainBool = false;
				for(int ib = 0; ib < remainStringList.Count; ib++) {
					if(parkCharacterKeyStringList[ia].Split(System.Convert.ToChar("&"))[0] == remainStringList[ib]) {
						remainBool = true;
					}
				}
				if(remainBool) {
					saveParkCharacterKeyStringList.Add(parkCharacterKeyStringList[ia]);
				}
			}
			string callCharacterSaveString = string.Empty;
			for(int ib = 0; ib < saveParkCharacterKeyStringList.Count; ib++) {
				callCharacterSaveString += saveParkCharacterKeyStringList[ib];
				if(ib != saveParkCharacterKeyStringList.Count - 1 && saveParkCharacterKeyStringList.Count != 1)callCharacterSaveString += "@";
			}
			ObscuredPrefs.SetString("parkCharacterKey",callCharacterSaveString);
			ObscuredPrefs.Save();

			changeParkBool = true;
		}
	}

	/// <summary>
	/// Opening variant with a floating bottle. The bottle bobs between local y -1 and -1.2 every
	/// 1.5 s in ping-pong. The camera holds at z 63 for 2 s, then eases to z 0, y 8 over 3 s and
	/// calls endOpFunction.
	/// </summary>
	void initSendBottleFunction ()
	{
		Singleton.modeString = "op";
		GameObject bottleGameObject = Instantiate(Resources.Load("Prefabs/IndexScene/bottle")) as GameObject;
		bottleGameObject.transform.localScale = new Vector3(1f,1f,1f); 
		bottleGameObject.name = "bottle";
		bottleGameObject.layer = (LayerMask.NameToLayer("Default"));
		bottleGameObject.transform.localPosition = new Vector3(0f,-1f,50f);
		bottleGameObject.transform.localEulerAngles = new Vector3(10f,90f,0f);

		iTween.MoveTo(bottleGameObject,iTween.Hash("y",-1.2f,"easeType","linear","delay",0f,"time",1.5f,"isLocal",true,"loopType","pingPong"));

		cameraAxisGameObject.transform.localPosition = new Vector3(0f,-1.8f,63f);
		iTween.MoveTo(cameraAxisGameObject,iTween.Hash("z",0,"y",8,"easeType","easeInOutCubic","delay",2f,"time",3f,"isLocal",true,"oncompletetarget",this.gameObject, "oncomplete","endOpFunction"));

		hideMainUIFunction();
	}

	/// <summary>
	/// Opening pan sized to the owned land. The largest Y among the "x,y" entries of haveLandList,
	/// plus one, sets how far back the camera starts and how long it takes to glide to z 0 before
	/// endOpFunction runs.
	/// </summary>
	void initOpFunction ()
	{
		// 解放場所の最大取得
		Singleton.modeString = "op";
		int maxYInt = 0;
		for(int i = 0; i < Singleton.haveLandList.Count; i++) {
			if(maxYInt < int.Parse(Singleton.haveLandList[i].Split(System.Convert.ToChar(","))[1]))maxYInt = int.Parse(Singleton.haveLandList[i].Split(System.Convert.ToChar(","))[1]);
		}
		maxYInt += 1;

		float changeZ = goodsPanelGameObject.transform.localPosition.z - (maxYInt * gridSingleY);
		cameraAxisGameObject.transform.localPosition = new Vector3(0f,8f,changeZ);

		// The duration is 0.75 s per row with a floor of 3 s. A max Y of 4 gives maxYInt 5 and
		// 3.75 s, while maxYInt 3 gives 2.25 s, raised to 3.
		float opTime = 1.5f * maxYInt / 2;
		if(opTime < 3) {
			opTime = 3;
		}
		iTween.MoveTo(cameraAxisGameObject,iTween.Hash("z",0,"easeType","easeInOutCubic","delay",0f,"time", opTime,"isLocal",true,"oncompletetarget",this.gameObject, "oncomplete","endOpFunction"));

		hideMainUIFunction();
	}

	/// <summary>
	/// Runs when the opening camera tween completes. A "howto" value of 1, set by
	/// nameOkButtonCallback, means naming is done, so normal mode starts. Otherwise the clock mode
	/// is loaded and the name window opens.
	/// </summary>
	void endOpFunction ()
	{
		if (ObscuredPrefs.GetInt("howto") == 1) {
			// 名前つけてた場合
			Singleton.modeString = "default";
			titleImageGameObject.SetActive(false);
			showMainUIFunction();
			initClockFunction();

			// 空きあるか
			bool spaceBool = false;
			// spaceBool becomes true once any goods has a non-empty position and capacity above
			// zero. Weather is not considered here.
			foreach(KeyValuePair<string,ObscuredString> goodsDic in Singleton.goodsPositionDictionary) {
				Singleton.GoodsClass goodsClass = JsonUtility.FromJson<Singleton.GoodsClass>(I2.Loc.ScriptLocalization.Get("shop_goods/param/" + goodsDic.Key));
				string[] goodsPositionArray = goodsDic.Value.GetDecrypted().Split(System.Convert.ToChar("+"));

				for(int ia = 0; ia < goodsPositionArray.Length; ia++) {
					if(goodsPositionArray[ia] != string.Empty && goodsClass.capacity > 0) {
						spaceBool = true;
					}
				}
			}

			List<string> parkCharacterKeyStringList = new List<string>();
			parkCharacterKeyStringList.AddRange(ObscuredPrefs.GetString("parkCharacterKey").Split(System.Convert.ToChar("@")));
			// Shows at most one notice. A missing seat takes precedence; otherwise an empty or
			// just-changed park shows the weather message in rain, storm or snow and the character
			// message in other weather.
			if(!spaceBool) {
				windowPanelGameObject.SetActive(true);
				windowPanelGameObject.transform.Find("window").Find("Text").GetComponent<Text> ().text = I2.Loc.ScriptLocalization.Get("ui/attention/alart_empty_goods");
				Singleton.openWindowAnimationFunction(windowPanelGameObject.transform.Find("window").gameObject);
			}else if(parkCharacterKeyStringList[0] == string.Empty || changeParkBool) {
				windowPanelGameObject.SetActive(true);
				if(Singleton.nowWeatherString == "rainy" || Singleton.nowWeatherString == "storm" || Singleton.nowWeatherString == "snowy") {
					windowPanelGameObject.transform.Find("window").Find("Text").GetComponent<Text> ().text = I2.Loc.ScriptLocalization.Get("ui/attention/alart_empty_weather");
				}else {
					windowPanelGameObject.transform.Find("window").Find("Text").GetComponent<Text> ().text = I2.Loc.ScriptLocalization.Get("ui/attention/alart_empty_chara");
				}
				Singleton.openWindowAnimationFunction(windowPanelGameObject.transform.Find("window").gameObject);
			}
		} else {
			// 名前をつけてない場合
			clockModeString = ObscuredPrefs.GetString ("clockModeString");
			Singleton.modeString = "howto";
			nameWindowPanelGameObject.SetActive (true);
			Singleton.openWindowAnimationFunction (nameWindowPanelGameObject.transform.Find ("window").gameObject);

		}
	}

	/// <summary>
	/// Tutorial loop. The cursor starts at (-160,-8) and sweeps three legs starting at 0.3, 1.3 and
	/// 2.3 s. A zero-length move at 3.6 s calls this method again through oncomplete, so the
	/// pattern repeats until the cursor's move tweens are stopped.
	/// </summary>
	void howtoGetFishFunction ()
	{
		Singleton.modeString =  "howto_fish";

		handCursorImageGameObject.SetActive(true);
		handCursorImageGameObject.transform.localPosition = new Vector3(-160f,-8f,0f);

		iTween.MoveTo(handCursorImageGameObject,iTween.Hash("x",160,"y",-8,"easeType","linear","delay",0.3f,"time",0.7f,"isLocal",true));
		iTween.MoveTo(handCursorImageGameObject,iTween.Hash("x",-160,"y",-80,"easeType","linear","delay",1.3f,"time",0.7f,"isLocal",true));
		iTween.MoveTo(handCursorImageGameObject,iTween.Hash("x",160,"y",-80,"easeType","linear","delay",2.3f,"time",0.7f,"isLocal",true));

		iTween.MoveTo(handCursorImageGameObject,iTween.Hash("x",160,"y",-80,"easeType","linear","delay",3.6f,"time", 0f,"isLocal",true,"oncompletetarget",this.gameObject, "oncomplete","howtoGetFishFunction"));

		// The text panel is set up only while inactive, so the repeated calls from the loop do not
		// restart its slide-in. The name plate is sized to the label's preferred width plus 16, at
		// a height of 24.
		if(!howtoTextPanelGameObject.activeSelf) {
			Text nameText = howtoTextPanelGameObject.transform.Find ("nameImage").Find ("Text").GetComponent<Text> ();
			nameText.text = I2.Loc.ScriptLocalization.Get ("ui/howto/howto");
			howtoTextPanelGameObject.transform.Find ("nameImage").gameObject.GetComponent<RectTransform> ().sizeDelta = new Vector2 (nameText.preferredWidth + 16, 24);

			howtoTextPanelGameObject.SetActive (true);

			iTween.Stop (howtoTextPanelGameObject, "move");
			howtoTextPanelGameObject.transform.localPosition = new Vector3 (0f, -184f, 0f);
			iTween.MoveTo (howtoTextPanelGameObject, iTween.Hash ("y", -110, "easeType", "easeOutQuad", "delay", 0f, "time", 0.4f, "isLocal", true));

			howtoTextPanelGameObject.transform.Find ("Text").GetComponent<Text> ().text = I2.Loc.ScriptLocalization.Get ("ui/howto/text_0");
		}
	}

	/// <summary>
	/// Stopping the cursor's move tweens also cancels the pending self-call from
	/// howtoGetFishFunction. The cursor then pulses 8 units up and down at (6,0).
	/// </summary>
	void howtoStartStoryFunction ()
	{
		Singleton.modeString =  "howto_story";

		iTween.Stop(handCursorImageGameObject,"move");
		handCursorImageGameObject.transform.localPosition = new Vector3(6f,0f,0f);
		iTween.MoveTo(handCursorImageGameObject,iTween.Hash("y",8,"easeType","linear","delay",0f,"time",0.3f,"isLocal",true,"loopType","pingPong"));

		iTween.Stop(howtoTextPanelGameObject,"move");
		howtoTextPanelGameObject.transform.localPosition = new Vector3(0f,-184f,0f);
		iTween.MoveTo(howtoTextPanelGameObject,iTween.Hash("y",-110,"easeType","easeOutQuad","delay",0f,"time", 0.4f,"isLocal",true));

		howtoTextPanelGameObject.transform.Find ("Text").GetComponent<Text> ().text = I2.Loc.ScriptLocalization.Get ("ui/howto/text_1");
	}

	/// <summary>
	/// Hides the cat menu close button so the player cannot leave this step. The cursor is turned
	/// and pulses between local x 52 and 60.
	/// </summary>
	void howtoStartStory2Function ()
	{
		Singleton.modeString =  "howto_story2";

		catMenuCloseButtonGameObject.SetActive(false);

		iTween.Stop(handCursorImageGameObject,"move");
		handCursorImageGameObject.transform.localEulerAngles = new Vector3(180f,0f,90f);
		handCursorImageGameObject.transform.localPosition = new Vector3(52f,108f,0f);
		iTween.MoveTo(handCursorImageGameObject,iTween.Hash("x",handCursorImageGameObject.transform.localPosition.x + 8f,"easeType","linear","delay",0f,"time",0.3f,"isLocal",true,"loopType","pingPong"));

		iTween.Stop(howtoTextPanelGameObject,"move");
		howtoTextPanelGameObject.transform.localPosition = new Vector3(0f,-184f,0f);
		iTween.MoveTo(howtoTextPanelGameObject,iTween.Hash("y",-110,"easeType","easeOutQuad","delay",0f,"time", 0.4f,"isLocal",true));

		howtoTextPanelGameObject.transform.Find ("Text").GetComponent<Text> ().text = I2.Loc.ScriptLocalization.Get ("ui/howto/text_2");

		Singleton.firstStoryBool = true;
	}

	/// <summary>
	/// "howto" is set to 1 before the save, so later openings skip the naming step. The input text
	/// is stored both in prefs and in Singleton.playerNameString before the fishing tutorial
	/// starts.
	/// </summary>
	public void nameOkButtonCallback() {
		SingletonMonoBehaviour<AudioManager>.Instance.PlaySE("click_1",false,false);

		ObscuredPrefs.SetInt ("howto", 1);
		nameWindowPanelGameObject.SetActive(false);
		ObscuredPrefs.SetString("playerNameString",nameWindowPanelGameObject.transform.Find("window").Find("InputField").GetComponent<InputField>().text);
		Singleton.playerNameString = nameWindowPanelGameObject.transform.Find("window").Find("InputField").GetComponent<InputField>().text;
		ObscuredPrefs.Save();

		howtoGetFishFunction();
	}

	public void nameRandomButtonCallback() {
		SingletonMonoBehaviour<AudioManager>.Instance.PlaySE("click_1",false,false);
		nameWindowPanelGameObject.transform.Find("window").Find("InputField").GetComponent<InputField>().text = I2.Loc.ScriptLocalization.Get("ui/setting/player_name");
	}

	/// <summary>
	/// Disables OK only for an empty string, a single ASCII space or a single full-width space. Any
	/// other text, including two spaces, enables it.
	/// </summary>
	public void inputFieldValueChange(string text) {
		if(text == string.Empty || text == " " || text == "　") {
			nameWindowPanelGameObject.transform.Find("window").Find("buttonPanel").Find("okButton").GetComponent<Button>().interactable = false;
		}else {
			nameWindowPanelGameObject.transform.Find("window").Find("buttonPanel").Find("okButton").GetComponent<Button>().interactable = true;
		}
	}

	/// <summary>
	/// Drives all per-second updates in a fixed order: fishing, timer count, clock display, then
	/// sun and weather. It loops until the coroutine is stopped or its object is destroyed.
	/// </summary>
	IEnumerator countUpCoroutine() {
		while(true) {
			yield return new WaitForSeconds(1f);

			// 釣りの計測
			countUpFishFunction();

			// 時間ボタンの計測
			if(timerStateString == "start") timerNowTime += 1;
			countUpTimeFunction();

			// 天気を一時間ごとに取得
			changeSunFunction();
		}
	}

	// 1秒ごとにおこなう
	void countUpFishFunction() {
		// Catching stops once the list reaches maxFishInt. The counter is checked before it is
		// incremented, so after a reset a need of 3 catches on the fourth tick: 0→1→2→3, then
		// catch.
		if(fishKeyStringList.Count < Singleton.maxFishInt) {
			if(nowCountInt >= Singleton.needFishingTimeInt) {
				string fishGetKeyString = randomFishFunction((string)Singleton.selectBaitKeyString);
				fishKeyStringList.Add(fishGetKeyString);

				// ゲットした魚を保存
				addFishFunction(fishGetKeyString,true,"null");

				nowCountInt = 0;

				saveFishFunction();

				moveMainCharacterFunction("u+sit_raise_rod_finish",true);
				if(fishKeyStringList.Count == Singleton.maxFishInt) {
					// The one-second ScaleTo is used for its oncomplete. After the raise-rod
					// motion, the character sleeps if the catch filled the list and otherwise
					// throws the rod again.
					iTween.ScaleTo(menuButtonGameObject,iTween.Hash("x",1,"easeType","linear","delay",0f,"time",1f,"isLocal",true,"oncompletetarget",this.gameObject, "oncomplete","mainCharacterStartSleepFunction"));
				}else {
					iTween.ScaleTo(menuButtonGameObject,iTween.Hash("x",1,"easeType","linear","delay",0f,"time",1f,"isLocal",true,"oncompletetarget",this.gameObject, "oncomplete","mainCharacterStartFishingFunction"));
				}
			}else {
				nowCountInt++;
			}
		}
	}

	void mainCharacterStartSleepFunction() {
		moveMainCharacterFunction("fish_sleep",true);
		changeCharacterTextureFunction(characterMainGameObject,characterMainGameObject.name,"smile");
	}

	/// <summary>
	/// The water particle is scaled to 0.2 and started 1.6 s after the throw. The throw sound plays
	/// at 0.333 s only when the timer is not working.
	/// </summary>
	void mainCharacterStartFishingFunction() {
		moveMainCharacterFunction("u+sit_throw_rod",true);
		waterParticleSystem.transform.localScale = new Vector3(0.2f,0.2f,0.2f);
		Invoke ("startWaterParticleFunction", 1.6f);

		if (!Singleton.timerWorkingBool) {
			Invoke ("saoThrowSeFunction", 0.333f);
		}

	}

	void saoThrowSeFunction() {
		SingletonMonoBehaviour<AudioManager>.Instance.PlaySE("sao_throw",false,false);
	}


	/// <summary>
	/// Toggles the clock: "date" switches to "timer", and any other mode switches to "date".
	/// </summary>
	public void clockButtonCallback() {
		SingletonMonoBehaviour<AudioManager>.Instance.PlaySE("click_1",false,false);

		if(clockModeString == "date") {
			changeClockModeFunction("timer");
		}else {
			changeClockModeFunction("date");
		}
	}

	// 時計modeを変更
	void changeClockModeFunction(string mode) {
		GameObject clockDateGameObject = clockButtonGameObject.transform.Find("dateImage").gameObject;
		GameObject clockTimerGameObject = clockButtonGameObject.transform.Find("timerPanel").gameObject;

		if(mode == "date") {
			clockModeString = "date";
			clockDateGameObject.SetActive(true);
			clockTimerGameObject.SetActive(false);
			clockButtonGameObject.transform.Find("timeColonTextMesh").gameObject.SetActive(false);
		}else {
			clockModeString = "timer";
			clockDateGameObject.SetActive(false);
			clockTimerGameObject.SetActive(true);
			clockButtonGameObject.transform.Find("timeColonTextMesh").gameObject.SetActive(true);

			if(timerModeString == "work") {
				setTimerTimeFunction(timerWorkTotalTimeInt - timerNowTime);
			}else {
				setTimerTimeFunction(timerBreakTotalTimeInt - timerNowTime);
			}
		}

		countUpTimeFunction();
	}

	public void timerResetButtonCallback() {
		SingletonMonoBehaviour<AudioManager>.Instance.PlaySE("click_1",false,false);
		timerManagerFunction("reset",string.Empty);
	}

	/// <summary>
	/// Only the "pause" state resumes; any other state pauses.
	/// </summary>
	public void timerPlayPauseButtonCallback() {
		SingletonMonoBehaviour<AudioManager>.Instance.PlaySE("click_1",false,false);
		if(timerStateString == "pause") {
			timerManagerFunction("start",string.Empty);
		}else {
			timerManagerFunction("pause",string.Empty);
		}
	}

	/// <summary>
	/// Resets the timer into the phase opposite the current timerModeString.
	/// </summary>
	public void timerWorkBreakButtonCallback() {
		SingletonMonoBehaviour<AudioManager>.Instance.PlaySE("click_1",false,false);
		if(timerModeString == "work") {
			timerManagerFunction("reset","break");
		}else {
			timerManagerFunction("reset","work");
		}
	}

	public void timerWorkButtonCallback() {
		SingletonMonoBehaviour<AudioManager>.Instance.PlaySE("click_1",false,false);
		timerManagerFunction("reset","work");
	}

	public void timerBreakButtonCallback() {
		SingletonMonoBehaviour<AudioManager>.Instance.PlaySE("click_1",false,false);
		timerManagerFunction("reset","break");
	}
}
