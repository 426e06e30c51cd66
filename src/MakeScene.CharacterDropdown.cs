/*
 * Lets the user edit the selected character slot (a, b or c) on the current page through
 * dropdowns, and lays out the three speech bubbles to match. Each change callback maps the
 * dropdown index to a key through its parallel *DropdownKeyList, writes that key into the slot's
 * settings from getCharacterClassFunction, then rebuilds the model or the bubbles.
 * nowSelectCharacterString names the slot being edited and decides which settings object gets the
 * writes. initFukidashiGraphicFunction sizes a bubble's shape from its text width, then calls
 * changeFukidashiPositionFunction, which moves the bubble to its character on screen and stacks
 * overlapping bubbles by camera distance.
 */
using UnityEngine;
using System.Diagnostics;
using System.Linq;
using System.Collections.Generic;
using System;
using UnityEngine.UI;
using UnityEngine.EventSystems;

// ゲーム画面設定
public partial class MakeScene: MonoBehaviour {

        // 人物を選択(ドロップダウン時)
    public void changedCharacterDropdownCallback(Dropdown dd) {
		// dd.value indexes characterDropdownKeyList directly, so the list must stay in the same
		// order as the dropdown's options.
		UnityEngine.Debug.Log("人物" + characterDropdownKeyList[dd.value]);
		// Only the dropdown whose name matches the selected slot (for example "character_a")
		// updates settings; a change on another slot's dropdown is only logged.
		if (nowSelectCharacterString == dd.name) {
			getCharacterClassFunction().character = characterDropdownKeyList[dd.value];
			// The key is stored before the model is rebuilt, so initCharacterModelFunction sees
			// the new character.
			characterInfoInteractableFunction(); // 動かしても良いドロップダウンであるかを設定

			initCharacterModelFunction();
			// With no goods, or the "empty" goods key, the goods dropdown goes back to index 0.
			// Setting Dropdown.value to a different index fires that dropdown's onValueChanged.
			if (getCharacterClassFunction().goods == "" || getCharacterClassFunction().goods == "empty") {
				characterInfoPanelGameObject.transform.Find("goodsDropdown").GetComponent<Dropdown>().value = 0;
			} else {
				// Goods may hold several comma-separated keys; only the first one is used to look
				// up the localized goods JSON.
				string[] goodsKeyArray = getCharacterClassFunction().goods.Split(',');

                    Singleton.GoodsClass tempGoodsClass = JsonUtility.FromJson<Singleton.GoodsClass>(I2.Loc.ScriptLocalization.Get("shop_goods/param/" + goodsKeyArray[0]));
				 // The dropdown index is found from the whole goods string, not the first key, and
				 // IndexOf gives -1 when that exact string is not in goodsDropdownKeyList.
				 characterInfoPanelGameObject.transform.Find("goodsDropdown").GetComponent<Dropdown>().value = goodsDropdownKeyList.IndexOf(getCharacterClassFunction().goods);
			}
		}
	}

	//ドロップダウンの選択状態によって操作可否にする用
	private void characterInfoInteractableFunction() {
		// The slot letter is taken from the selected name, so "character_b" splits to "b" and
		// finds the tab's "character_b" dropdown. Its current value picks the character key.
		if (characterDropdownKeyList[characterTabPanelGameObject.transform.Find("character_" + nowSelectCharacterString.Split('_')[1]).GetComponent<Dropdown>().value] == "empty") {
			characterInfoPanelGameObject.transform.Find("faceDropdown").GetComponent<Dropdown>().interactable = false;
			characterInfoPanelGameObject.transform.Find("moveDropdown").GetComponent<Dropdown>().interactable = false;
			characterInfoPanelGameObject.transform.Find("move_upperDropdown").GetComponent<Dropdown>().interactable = false;
			characterInfoPanelGameObject.transform.Find("fukidashiDropdown").GetComponent<Dropdown>().interactable = false;
			characterInfoPanelGameObject.transform.Find("goodsDropdown").GetComponent<Dropdown>().interactable = false;
			// For an "empty" character, every detail dropdown is locked and reset to index 0; a
			// value that changes fires that dropdown's change callback, which writes the index-0
			// key into the settings.
			characterInfoPanelGameObject.transform.Find("faceDropdown").GetComponent<Dropdown>().value = 0;
			characterInfoPanelGameObject.transform.Find("moveDropdown").GetComponent<Dropdown>().value = 0;
			characterInfoPanelGameObject.transform.Find("move_upperDropdown").GetComponent<Dropdown>().value = 0;
			characterInfoPanelGameObject.transform.Find("fukidashiDropdown").GetComponent<Dropdown>().value = 0;
			characterInfoPanelGameObject.transform.Find("goodsDropdown").GetComponent<Dropdown>().value = 0;
		} else {
			// 顔ドロップダウンの応答可否を設定
			characterInfoPanelGameObject.transform.Find("faceDropdown").GetComponent<Dropdown>().interactable = true;

			// 動ドロップダウンの応答可否を設定
			if (characterInfoPanelGameObject.transform.Find("goodsDropdown").GetComponent<Dropdown>().value == 0) {
				// The move dropdown is only enabled when no goods are chosen (index 0); otherwise
				// its interactable state is left unchanged.
				characterInfoPanelGameObject.transform.Find("moveDropdown").GetComponent<Dropdown>().interactable = true;
			} 

			// 動の上半身ドロップダウンの応答可否を設定
			characterInfoPanelGameObject.transform.Find("move_upperDropdown").GetComponent<Dropdown>().interactable = true;

			// フキダシドロップダウンの応答可否を設定
			characterInfoPanelGameObject.transform.Find("fukidashiDropdown").GetComponent<Dropdown>().interactable = true;

			// グッズドロップダウンの応答可否を設定
			characterInfoPanelGameObject.transform.Find("goodsDropdown").GetComponent<Dropdown>().interactable = true;
		}
	}

	// 顔を選択(ドロップダウン時)
	public void changedFaceDropdownCallback(Dropdown dd) {
		UnityEngine.Debug.Log("顔" + faceDropdownKeyList[dd.value]);
		// Store the face key, then rebuild the model so it shows at once; the move and upper-body
		// callbacks below follow the same pattern.
		getCharacterClassFunction().face = faceDropdownKeyList[dd.value];

		// myレスレット人物上書処理
		initCharacterModelFunction();
	}

	// 動を選択(ドロップダウン時)
	public void changedMoveDropdownCallback(Dropdown dd) {
		UnityEngine.Debug.Log("動き" + moveDropdownKeyList[dd.value]);
		getCharacterClassFunction().move = moveDropdownKeyList[dd.value];

		// myレスレット人物上書処理
		initCharacterModelFunction();
	}

	// 上半身の動を選択(ドロップダウン時)
	public void changedMoveUpperDropdownCallback(Dropdown dd) {
		UnityEngine.Debug.Log("動き:上半身" + moveUpperDropdownKeyList[dd.value]);
		getCharacterClassFunction().move_upper = moveUpperDropdownKeyList[dd.value];

		// myレスレット人物上書処理
		initCharacterModelFunction();
	}

	// フキダシを選択(ドロップダウン時)
	public void changedFukidashiDropdownCallback(Dropdown dd) {
		UnityEngine.Debug.Log("フキダシ" + fukidashiDropdownKeyList[dd.value]);
		getCharacterClassFunction().fukidashi = fukidashiDropdownKeyList[dd.value];

		// Starts as bubble a so tempFukidashi is never null when the selected name matches none of
		// the cases.
		GameObject tempFukidashi = characterTextPanelGameObject.transform.Find("character_a").gameObject;
		// 選択中のキャラのフキダシ
		switch (nowSelectCharacterString) {
		case "character_a":
			tempFukidashi = characterTextPanelGameObject.transform.Find("character_a").gameObject;
			break;
		case "character_b":
			tempFukidashi = characterTextPanelGameObject.transform.Find("character_b").gameObject;
			break;
		case "character_c":
			tempFukidashi = characterTextPanelGameObject.transform.Find("character_c").gameObject;
			break;
		}
		// フキダシなし
		if (fukidashiDropdownKeyList[dd.value] == "empty") {
			// 切り替え後のフキダシを非表示
			tempFukidashi.SetActive(false);
			// 切り替え後のセリフをリセット
			tempFukidashi.transform.Find("InputField").GetComponent<InputField>().text = "";
			// フチドリ関連変数初期値戻す
			boldBool = false;
			// Clearing a bubble also puts the shared text-style fields back to their defaults
			// before they are saved.
			italicBool = false;
			fontSizeInt = defaultFontSizeInt;
			fontColorString = defaultFontColorString;
			// フチドリ関連変数を保存
			saveTextStyleFunction();
		} else {
			// 切り替え後のフキダシを表示
			tempFukidashi.SetActive(true);
		}

		// All three bubbles are rebuilt, not just the edited one, because vertical stacking
		// depends on every bubble's visibility, width and overlap.
		initFukidashiGraphicFunction(characterTextPanelGameObject.transform.Find("character_a").gameObject);
		initFukidashiGraphicFunction(characterTextPanelGameObject.transform.Find("character_b").gameObject);
		initFukidashiGraphicFunction(characterTextPanelGameObject.transform.Find("character_c").gameObject);
	}

	// 吹き出しのサイズ判定
	private void initFukidashiGraphicFunction(GameObject fukidashi, bool maxSize = false) {

		// フキダシドロップダウンを取得
		Dropdown tempDropdown = characterInfoPanelGameObject.transform.Find("fukidashiDropdown").GetComponent<Dropdown>();


		// 吹き出しループの中を掃除
		foreach (Transform children1 in fukidashi.transform.Find("loopPanel")) {
			// Destroy takes effect at the end of the frame, so the old tiles stay under loopPanel
			// for the rest of this call while new ones are added.
			Destroy(children1.gameObject);
		}

		// The shared dropdown shows the selected slot's bubble; for any other bubble the key is
		// replaced below by that slot's stored setting, if it has one.
		string tempFukidashi = fukidashiDropdownKeyList[tempDropdown.value];
		// 吹き出しを編集する時以外
		if (nowSelectCharacterString != fukidashi.name) {
			if (fukidashi.name == "character_a") {
				if (getNowPageClassFunction().character_a_setting != null) {
					tempFukidashi = getNowPageClassFunction().character_a_setting.fukidashi;
				}
			} else if (fukidashi.name == "character_b") {
				if (getNowPageClassFunction().character_b_setting != null) {
					tempFukidashi = getNowPageClassFunction().character_b_setting.fukidashi;
				}
			} else if (fukidashi.name == "character_c") {
				if (getNowPageClassFunction().character_c_setting != null) {
					tempFukidashi = getNowPageClassFunction().character_c_setting.fukidashi;
				}
			}
		}
		// 文章幅を取得。MaxWidth = 330
		float preferredWidth = fukidashi.transform.Find("InputField").Find("Text").GetComponent<Text>().preferredWidth;
		//テキスト幅によってサイズ調整
        if (preferredWidth < 80) {
          // Text width is clamped to the range 80 to 330, and maxSize forces 330. For example, 50
          // becomes 80 and 400 becomes 330.
          preferredWidth = 80f;
        }
        if (preferredWidth > 330 || maxSize) {
          preferredWidth = 330f;
        }
        // For a key not handled below, such as "empty", neither branch runs, so fukidashiSizeX
        // stays 0 and the bubble root gets width 0.
        int repeatNum = 1;
		float fukidashiSizeX = 0;
		// 叫び、雲
		if (tempFukidashi == "cry" || tempFukidashi == "cloud") {
			// Cry and cloud bubbles are built from two end caps plus a row of repeated middle
			// tiles that covers the text width.
			fukidashi.transform.Find("singleImage").gameObject.SetActive(false);
			fukidashi.transform.Find("leftImage").gameObject.SetActive(true);
			fukidashi.transform.Find("rightImage").gameObject.SetActive(true);

			fukidashi.transform.Find("leftImage").GetComponent<SVGImporter.SVGImage>().vectorGraphics = Resources.Load("SVG/fukidashi/" + tempFukidashi + "_side") as SVGImporter.SVGAsset;
			fukidashi.transform.Find("rightImage").GetComponent<SVGImporter.SVGImage>().vectorGraphics = Resources.Load("SVG/fukidashi/" + tempFukidashi + "_side") as SVGImporter.SVGAsset;

			float _inititialX = 0;
			float sideSizeX = 0;
			float sideSizeY = 0;
			Vector2 loopSmallAssetSize = new Vector2(32, 56);
			// 叫び
			if (tempFukidashi == "cry") {
				// 横幅を32px単位に分割
				repeatNum = Mathf.CeilToInt(preferredWidth / 32);
				// 両サイドのサイズ
				sideSizeX = 14;
				// Worked sizes: for cry at width 100, ceil(100/32)=4 tiles of 32 make 128, plus
				// two 14-wide caps gives 156. For cloud at width 100, ceil(80/20)=4 tiles of 20
				// make 80, plus two 30-wide caps gives 140.
				sideSizeY = 56;
				// ループパネルパーツのサイズ
				loopSmallAssetSize = new Vector2(32, 56);
			} else if (tempFukidashi == "cloud") {
				// 横幅を20px単位に分割
				repeatNum = Mathf.CeilToInt((preferredWidth - 20) / 20);
				// 両サイドのサイズ
				sideSizeX = 30;
				sideSizeY = 70;
				// ループパネルパーツのサイズ
				loopSmallAssetSize = new Vector2(20, 70);
			}

			// ループパネル
			for (int i = 0; i < repeatNum; i++) {
				// A new tile prefab is instantiated for each repeat; the old ones were queued for
				// destruction above.
				GameObject tempFukidashiLoop = Instantiate(Resources.Load("Prefabs/IndexScene/fukidashiLoop")) as GameObject;
				// The parent is assigned before scale and position are set explicitly, so each
				// tile's local layout does not depend on where the prefab was spawned.
				tempFukidashiLoop.transform.parent = fukidashi.transform.Find("loopPanel");
				tempFukidashiLoop.GetComponent<SVGImporter.SVGImage>().vectorGraphics = Resources.Load("SVG/fukidashi/" + tempFukidashi) as SVGImporter.SVGAsset;
				tempFukidashiLoop.transform.localScale = new Vector3(1, 1, 1);
				// Tiles run left to right from x=0, and each one moves the cursor on by its own
				// width.
				tempFukidashiLoop.transform.localPosition = new Vector3(_inititialX, 0, 0);
				tempFukidashiLoop.GetComponent<RectTransform>().sizeDelta = loopSmallAssetSize;
				// 座標計算
				_inititialX += loopSmallAssetSize.x;
			}
			// The tile row is shifted left by half its length to centre it: 4 cry tiles (128) put
			// loopPanel at x=-64.
			fukidashi.transform.Find("loopPanel").localPosition = new Vector3(_inititialX / 2 * -1, fukidashi.transform.Find("loopPanel").localPosition.y , fukidashi.transform.Find("loopPanel").localPosition.z);
			fukidashi.transform.Find("leftImage").GetComponent<RectTransform>().sizeDelta = new Vector2(sideSizeX, sideSizeY);
			fukidashi.transform.Find("rightImage").GetComponent<RectTransform>().sizeDelta = new Vector2(sideSizeX, sideSizeY);

			// 両サイドのポジション
			fukidashi.transform.Find("leftImage").transform.localPosition = new Vector3(_inititialX / 2 * -1, fukidashi.transform.Find("leftImage").transform.localPosition.y, fukidashi.transform.Find("leftImage").transform.localPosition.z);
			// The caps go at the two ends of the centred row, so 128 of tiles puts them at -64 and
			// +64.
			fukidashi.transform.Find("rightImage").transform.localPosition = new Vector3(_inititialX / 2, fukidashi.transform.Find("rightImage").transform.localPosition.y, fukidashi.transform.Find("rightImage").transform.localPosition.z);

			// Full width is the tiles plus both caps; it sets the bubble root's width and the
			// overlap tests later on.
			fukidashiSizeX = _inititialX + sideSizeX + sideSizeX;
			// 通常、感動、メカ
		} else if (tempFukidashi == "surprise" || tempFukidashi == "default" || tempFukidashi == "imagination" || tempFukidashi == "mecha") {
			// These shapes use one stretched image, with 16 pixels of padding for surprise and 24
			// for the others.
			fukidashi.transform.Find("singleImage").gameObject.SetActive(true);
			fukidashi.transform.Find("leftImage").gameObject.SetActive(false);
			fukidashi.transform.Find("rightImage").gameObject.SetActive(false);

			GameObject tempMainFukidashi = fukidashi.transform.Find("singleImage").gameObject;
			tempMainFukidashi.GetComponent<SVGImporter.SVGImage>().vectorGraphics = Resources.Load("SVG/fukidashi/" + tempFukidashi) as SVGImporter.SVGAsset;

			if (tempFukidashi == "surprise") {
				tempMainFukidashi.GetComponent<RectTransform>().sizeDelta = new Vector2(preferredWidth + 16, 50);
				fukidashiSizeX = preferredWidth + 16;
			} else {
				tempMainFukidashi.GetComponent<RectTransform>().sizeDelta = new Vector2(preferredWidth + 24, 50);
				fukidashiSizeX = preferredWidth + 24;
			}
			// 驚き
			if (tempFukidashi == "surprise") {
				// Surprise also shows side images on top of the single body image.
				fukidashi.transform.Find("leftImage").gameObject.SetActive(true);
				fukidashi.transform.Find("rightImage").gameObject.SetActive(true);

				fukidashi.transform.Find("leftImage").GetComponent<SVGImporter.SVGImage>().vectorGraphics = Resources.Load("SVG/fukidashi/" + tempFukidashi + "_side") as SVGImporter.SVGAsset;
				fukidashi.transform.Find("rightImage").GetComponent<SVGImporter.SVGImage>().vectorGraphics = Resources.Load("SVG/fukidashi/" + tempFukidashi + "_side") as SVGImporter.SVGAsset;

				fukidashi.transform.Find("leftImage").GetComponent<RectTransform>().sizeDelta = new Vector2(32, 64);
				fukidashi.transform.Find("rightImage").GetComponent<RectTransform>().sizeDelta = new Vector2(32, 64);

				// 両サイドのポジション
				fukidashi.transform.Find("leftImage").transform.localPosition = new Vector3(((preferredWidth + 16) / 2 * -1) + 12, fukidashi.transform.Find("leftImage").transform.localPosition.y, fukidashi.transform.Find("leftImage").transform.localPosition.z);
				// Caps sit 12 inside each edge of the body. At width 100 the body is 116, so the
				// caps go at -46 and +46.
				fukidashi.transform.Find("rightImage").transform.localPosition = new Vector3(((preferredWidth + 16) / 2) - 12, fukidashi.transform.Find("rightImage").transform.localPosition.y, fukidashi.transform.Find("rightImage").transform.localPosition.z);

				// Surprise reports 40 extra width for the caps: 100+16+40 = 156.
				fukidashiSizeX = preferredWidth + 16 + 40;
			}
		}

		// サイドが足りないので追加分
		fukidashi.GetComponent<RectTransform>().sizeDelta = new Vector2(fukidashiSizeX, 50);

		// This chooses the tail asset. Default, surprise and mecha share the "normal" tail; any
		// other key loads "<key>_toge".
		string _surfixText = tempFukidashi;
		// ノーマル扱いにして調整
		if (tempFukidashi == "default" || tempFukidashi == "surprise" || tempFukidashi == "mecha") {
			_surfixText = "normal";

			// Shared placement and size for the "normal" tail.
			fukidashi.transform.Find("togeImage").localPosition = new Vector3(fukidashi.transform.Find("togeImage").localPosition.x, -9, fukidashi.transform.Find("togeImage").localPosition.z);
			fukidashi.transform.Find("togeImage").GetComponent<RectTransform>().sizeDelta = new Vector2(22, 20);
		}

		// 叫び処理
		if (tempFukidashi == "cry") {
			fukidashi.transform.Find("togeImage").GetComponent<RectTransform>().sizeDelta = new Vector2(12, 20);
			// The cry tail height depends on the tile count: an odd count puts it at y -7 and an
			// even count at y -9, so 4 tiles give -9.
			if (repeatNum % 2 == 1) {
				fukidashi.transform.Find("togeImage").localPosition = new Vector3(fukidashi.transform.Find("togeImage").localPosition.x, -7, fukidashi.transform.Find("togeImage").localPosition.z);
			} else {
				fukidashi.transform.Find("togeImage").localPosition = new Vector3(fukidashi.transform.Find("togeImage").localPosition.x, -9, fukidashi.transform.Find("togeImage").localPosition.z);
			}
		} else if(tempFukidashi == "cloud") {
			// クラウドのとげ調整
			fukidashi.transform.Find("togeImage").GetComponent<RectTransform>().sizeDelta = new Vector2(8, 20);
			// The cloud tail is narrower (8) and lower (-16).
			fukidashi.transform.Find("togeImage").localPosition = new Vector3(fukidashi.transform.Find("togeImage").localPosition.x, -16, fukidashi.transform.Find("togeImage").localPosition.z);
		} else if(tempFukidashi == "imagination") {
			// イマジネーションのとげ調整
			fukidashi.transform.Find("togeImage").GetComponent<RectTransform>().sizeDelta = new Vector2(16, 20);
			// The imagination tail is 16 wide and sits at -13.
			fukidashi.transform.Find("togeImage").localPosition = new Vector3(fukidashi.transform.Find("togeImage").localPosition.x, -13, fukidashi.transform.Find("togeImage").localPosition.z);
		}

		// Resources.Load yields null for a missing path, and the `as` cast then gives null as
		// well.
		fukidashi.transform.Find("togeImage").GetComponent<SVGImporter.SVGImage>().vectorGraphics = Resources.Load("SVG/fukidashi/" + _surfixText + "_toge") as SVGImporter.SVGAsset;

		// 変化した大きさなどに合わせて吹き出しのポジションを調整する
		changeFukidashiPositionFunction(fukidashi);
	}

	//吹き出しのポジションを調整
	private void changeFukidashiPositionFunction(GameObject fukidashi) {
            // 紐づいているキャラの座標を現在のメインカメラから2D座標に変換して移動させる
            GameObject tempGameObject = null;
            // The bubble's name picks the character model whose hips bone it follows. If that
            // model is missing, the bubble keeps its current x.
            switch (fukidashi.name) {
                case "character_a":
                    if (characterAGameObject != null) {
                        tempGameObject = characterAGameObject.transform.Find("metarig").Find("hips").gameObject;
                    }
                    break;
                case "character_b":
                    if (characterBGameObject != null) {
                        tempGameObject = characterBGameObject.transform.Find("metarig").Find("hips").gameObject;
                    }
                    break;
                case "character_c":
                    if (characterCGameObject != null) {
                        tempGameObject = characterCGameObject.transform.Find("metarig").Find("hips").gameObject;
                    }
                    break;
            }
            if (tempGameObject != null) {
            Vector2 pos = Vector2.zero;
                Camera canvasUICamera = uiCameraGameObject.GetComponent<Camera>();
                Camera canvasMainCamera = mainCameraGameObject.GetComponent<Camera>();
                RectTransform rectCanvas = canvas.GetComponent<RectTransform>();

                // The hips go from world to screen through the main camera, then from screen into
                // canvas-local coordinates through the UI camera.
                Vector2 screenPos = RectTransformUtility.WorldToScreenPoint(canvasMainCamera, tempGameObject.transform.position);

                RectTransformUtility.ScreenPointToLocalPointInRectangle(
                    rectCanvas,
                    screenPos,
                    canvasUICamera,
                    out pos);

                float x = pos.x;
                float y = pos.y;

                // Only x follows the character; y is reset to 0 and set again by the stacking pass
                // below.
                fukidashi.transform.localPosition = new Vector2(x, 0);

            }
            // ソートさせる
            // カメラとキャラとの距離を調べて、距離が近い方から並び替えさせる
            Dictionary<string, float> characterDistanceDic = new Dictionary<string, float>();
		// An absent character gets a small fixed value (a 0.0002, b 0.0001, c 0), so it sorts
		// ahead of real distances in the order c, b, a.
		float a = 0.0002f;
		float b = 0.0001f;
		float c = 0.0f;
		if (characterAGameObject != null) {
			a = Vector3.Distance(characterAGameObject.transform.position, mainCameraGameObject.transform.position);
		}
		if (characterBGameObject != null) {
			b = Vector3.Distance(characterBGameObject.transform.position, mainCameraGameObject.transform.position);
		}
		if (characterCGameObject != null) {
			c = Vector3.Distance(characterCGameObject.transform.position, mainCameraGameObject.transform.position);
		}
		characterDistanceDic.Add("character_a", a);
		characterDistanceDic.Add("character_b", b);
		characterDistanceDic.Add("character_c", c);
		// Ascending order puts the nearest character first.
		var sortedDic = characterDistanceDic.OrderBy(x => x.Value);

		// 配置されている数を調べる
		int tempSelectNum = 0;
		// Counts the visible bubbles, from 0 to 3; this count picks the stacking layout.
		int tempHenseiFukidashiCount = 0;
		GameObject tempFukidashiA = characterTextPanelGameObject.transform.Find("character_a").gameObject;
		GameObject tempFukidashiB = characterTextPanelGameObject.transform.Find("character_b").gameObject;
		GameObject tempFukidashiC = characterTextPanelGameObject.transform.Find("character_c").gameObject;
		// aが配置されている
		if (tempFukidashiA.activeSelf) {
			tempHenseiFukidashiCount++;
		}
		// bが配置されている
		if (tempFukidashiB.activeSelf) {
			tempHenseiFukidashiCount++;
		}
		// cが配置されている
		if (tempFukidashiC.activeSelf) {
			tempHenseiFukidashiCount++;
		}

		// ポジションを調整&ソートを行う処理
		// 被りをチェックする用
		int henseiedNum = 0;
		// aの位置
		float aPosition = tempFukidashiA.transform.localPosition.x;
		// Half widths, so a centre plus or minus its half width gives that bubble's edges.
		float aWidth = tempFukidashiA.GetComponent<RectTransform>().sizeDelta.x / 2;
		// bの位置
		float bPosition = tempFukidashiB.transform.localPosition.x;
		float bWidth = tempFukidashiB.GetComponent<RectTransform>().sizeDelta.x / 2;
		// cの位置
		float cPosition = tempFukidashiC.transform.localPosition.x;
		float cWidth = tempFukidashiC.GetComponent<RectTransform>().sizeDelta.x / 2;
		// フキダシがかぶる距離かを調べる
		bool aFukidasiKaburuFlag = false;
		bool bFukidasiKaburuFlag = false;
		bool cFukidasiKaburuFlag = false;
		// Two visible bubbles overlap when their edges cross. For example, a at 0 (half 78) and b
		// at 100 (half 50) overlap because 78 > 50. Identical centres fail both the < and > tests
		// and are not counted.
		if ((aPosition < bPosition && aPosition + aWidth > bPosition - bWidth && tempFukidashiA.activeSelf && tempFukidashiB.activeSelf) || (aPosition > bPosition && aPosition - aWidth < bPosition + bWidth && tempFukidashiA.activeSelf && tempFukidashiB.activeSelf)) {
			// henseiedNum counts overlapping pairs (0 to 3), and each flag marks a bubble that
			// belongs to at least one such pair.
			henseiedNum++;
			aFukidasiKaburuFlag = true;
			bFukidasiKaburuFlag = true;
		}
		if ((aPosition > cPosition && aPosition - aWidth < cPosition + cWidth && tempFukidashiA.activeSelf && tempFukidashiC.activeSelf) || (aPosition < cPosition && aPosition + aWidth > cPosition - cWidth && tempFukidashiA.activeSelf && tempFukidashiC.activeSelf)) {
			henseiedNum++;
			aFukidasiKaburuFlag = true;
			cFukidasiKaburuFlag = true;
		}
		if ((bPosition < cPosition && bPosition + bWidth > cPosition - cWidth && tempFukidashiB.activeSelf && tempFukidashiC.activeSelf) || (bPosition > cPosition && bPosition - bWidth < cPosition + cWidth && tempFukidashiB.activeSelf && tempFukidashiC.activeSelf)) {
			henseiedNum++;
			bFukidasiKaburuFlag = true;
			cFukidasiKaburuFlag = true;
		}

		// Bubbles are visited nearest first. SetSiblingIndex(0) below moves each one to the front
		// of the list, so the nearest ends up last and is drawn on top.
		foreach (KeyValuePair<string, float> kvp in sortedDic) {
			Transform tranform = characterTextPanelGameObject.transform.Find(kvp.Key);
			if (tranform.gameObject.activeSelf) {
				// ソートを行う
				tranform.SetSiblingIndex(0);
				// ポジションを設定
				if (tempHenseiFukidashiCount == 1) {
					// 1が配置数なら0のみでOK
					tranform.localPosition = new Vector2(tranform.localPosition.x, 0);
				} else if (tempHenseiFukidashiCount == 2) {
					// 2が配置数なら場合分け
					// 被りがここでは1
					if (henseiedNum == 1) {
						// ずらして配置
						tranform.localPosition = new Vector2(tranform.localPosition.x, -50 + 50 * tempSelectNum);
					} else {
						// 0に配置
						tranform.localPosition = new Vector2(tranform.localPosition.x, 0);
					}
				} else if (tempHenseiFukidashiCount == 3) {
					// 3が配置数なら場合分け
					// ２つ重なっている場合
					if ((henseiedNum >= 2 && ((aFukidasiKaburuFlag && kvp.Key == "character_a") || (bFukidasiKaburuFlag && kvp.Key == "character_b") || (cFukidasiKaburuFlag && kvp.Key == "character_c")))) {
						// With three visible bubbles and two or more overlaps, the overlapping
						// ones take rows -100, -50 and 0 in nearest-first order.
						tranform.localPosition = new Vector2(tranform.localPosition.x, -100 + 50 * tempSelectNum);
					} else if (henseiedNum == 1) {
						if ((aFukidasiKaburuFlag && kvp.Key == "character_a") || (bFukidasiKaburuFlag && kvp.Key == "character_b") || (cFukidasiKaburuFlag && kvp.Key == "character_c")) {
							// With a single overlapping pair, its nearer bubble goes to -50 and
							// the farther one to 0; bubbles that don't overlap stay at 0.
							tranform.localPosition = new Vector2(tranform.localPosition.x, -50 + 50 * tempSelectNum);
						} else {
							tranform.localPosition = new Vector2(tranform.localPosition.x, 0);
						}
					} else {
						tranform.localPosition = new Vector2(tranform.localPosition.x, 0);
					}
				}

				// Only overlapping bubbles advance the row counter, so a bubble that doesn't
				// overlap never uses up a row.
				if ((aFukidasiKaburuFlag && kvp.Key == "character_a") || (bFukidasiKaburuFlag && kvp.Key == "character_b") || (cFukidasiKaburuFlag && kvp.Key == "character_c")) {
					tempSelectNum++;
				}
			}

		}
	}

        /// <summary>
        /// Returns the settings for the named slot, or for the selected slot when chara is empty. A
        /// missing slot object is created and stored on the current page so later writes persist.
        /// An unknown name gets a fresh object that is never stored, so changes to it are lost.
        /// </summary>
        private Singleton.CharacterClass getCharacterClassFunction(string chara = "") {
        string tempCharaterString = chara;
		if (tempCharaterString == "") {
			tempCharaterString = nowSelectCharacterString;
		}
		switch (tempCharaterString) {
		case "character_a":
			if (getNowPageClassFunction().character_a_setting == null) {
				getNowPageClassFunction().character_a_setting = new Singleton.CharacterClass();
			}
			return getNowPageClassFunction().character_a_setting;
		case "character_b":
			if (getNowPageClassFunction().character_b_setting == null) {
				getNowPageClassFunction().character_b_setting = new Singleton.CharacterClass();
			}
			return getNowPageClassFunction().character_b_setting;
		case "character_c":
			if (getNowPageClassFunction().character_c_setting == null) {
				getNowPageClassFunction().character_c_setting = new Singleton.CharacterClass();
			}
			return getNowPageClassFunction().character_c_setting;
		default:
			return new Singleton.CharacterClass();
		}
	}
    
}
