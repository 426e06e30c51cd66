/*
 * Reads player taps, drags and pinches in the index scene and turns them into mode changes, object
 * pickups and camera movement; the class's other parts supply the fields and helpers used here.
 * Update runs every frame and tests one tap against the Fish, Present or Airship, Bottle and Cat
 * layers in that order, returning after the first match, and only then falls through to pinch zoom
 * or one-finger camera rotate and move. Singleton.modeString is the shared switch every branch
 * reads and writes, and cameraModeString is empty unless camera mode is on. cameraMoveRotateString
 * picks rotate or move for drags. The button callbacks flip these strings and the matching UI, and
 * the character helpers load the main cat prefab, its textures and the prop held in its hand.
 */
using System.Collections.Generic;
using UnityEngine;
using System;
using UnityEngine.UI;

public partial class IndexScene : MonoBehaviour {

	/// <summary>
	/// Either leaves camera mode, when cameraModeString is set, or leaves the bottle view and eases
	/// the camera rig back to the character over 0.6 s.
	/// </summary>
	public void prevBottleButtonCallback() {
		SingletonMonoBehaviour<AudioManager>.Instance.PlaySE("click_1");

		// A non-empty cameraModeString means camera mode is on; this branch only restores the menu
		// UI and the blur and leaves the camera where it is.
		if (cameraModeString != string.Empty){
			cameraModeString = string.Empty;

			cameraStillVideoButtonGameObject.SetActive(false);
			bottlePrevButtonGameObject.SetActive(false);
			shutterButtonGameObject.SetActive(false);

			menuPanelGameObject.SetActive(true);
			helpButtonGameObject.SetActive(true);
			menuSubCloseButtonGameObject.SetActive(true);

			mainCameraGameObject.GetComponent<UnityStandardAssets.ImageEffects.Blur>().enabled = true;
		}else{
			// Back to "default", which re-enables the tap checks in Update that require that mode.
			Singleton.modeString = "default";

			showMainUIFunction();

			bottlePrevButtonGameObject.SetActive(false);
			// The open button is made non-interactable before it slides down to local y -192, and
			// the money panel slides to -208, both over 0.2 s.
			bottleOpenButtonGameObject.GetComponent<Button>().interactable = false;

			iTween.MoveTo(bottleOpenButtonGameObject, iTween.Hash("y", -192, "easeType", "easeOutQuad", "delay", .0f, "time", .2f, "isLocal", true));

			iTween.MoveTo(moneySetPanel, iTween.Hash("y", -208, "easeType", "easeOutQuad", "delay", .0f, "time", .2f, "isLocal", true));

			// The axis moves in world space (isLocal false) to a point 0.15 above the character,
			// with zero rotation. The main camera goes to local (0, 3, -17) with a 15 degree
			// downward tilt.
			iTween.MoveTo(cameraAxisGameObject, iTween.Hash("x", characterMainGameObject.transform.position.x, "y", characterMainGameObject.transform.position.y +.15f, "z", characterMainGameObject.transform.position.z, "easeType", "easeOutQuad", "delay", .0f, "time", .6f, "isLocal", false));
			iTween.RotateTo(cameraAxisGameObject, iTween.Hash("x", 0, "y", 0, "z", 0, "easeType", "easeOutQuad", "delay", .0f, "time", .6f, "isLocal", true));
			iTween.MoveTo(mainCameraGameObject, iTween.Hash("x", 0, "y", 3f, "z", -17f, "easeType", "easeOutQuad", "delay", .0f, "time", .6f, "isLocal", true));
			iTween.RotateTo(mainCameraGameObject, iTween.Hash("x", 15, "y", 0, "z", 0, "easeType", "easeOutQuad", "delay", .0f, "time", .6f, "isLocal", true));

		}
	}

	/// <summary>
	/// Resetting the mode to "default" lets Update's tap checks run again after the cat menu
	/// closes.
	/// </summary>
	public void catMenuCloseButtonCallback(){
		
		Singleton.modeString = "default";
		
		catMenuButtonSetGameObject.SetActive(false);
		catMenuCloseButtonGameObject.SetActive(false);

	}

	/// <summary>
	/// Opens the present window in its first state. The caller in Update sets presentModeString
	/// first. Mode "present" makes Update return at its top, so taps on the 3D scene are ignored
	/// while the window is open.
	/// </summary>
	void initPresentFunction(){
		Singleton.skipReloadBool = true;

		SingletonMonoBehaviour<AudioManager>.Instance.PlaySE("click_2");

		Singleton.modeString = "present";

		presentWindowPanelGameObject.SetActive(true);

		Singleton.openWindowAnimationFunction(presentWindowPanelGameObject.transform.Find("window").gameObject);

		// Starts an endless linear z rotation of housyaImage with a 10 s period. It is set up each
		// time the window opens.
		iTween.RotateBy(presentWindowPanelGameObject.transform.Find("window").Find("housyaImage").gameObject, iTween.Hash("z", -1f, "easeType", "linear", "delay", .0f, "time", 10, "isLocal", true, "loopType", "loop"));

		// Resets the window: the okButton and fishImage are hidden, the buttonPanel and Image are
		// shown, and the title is loaded from the localization table.
		presentWindowPanelGameObject.transform.Find("window").Find("okButton").gameObject.SetActive(false);
		presentWindowPanelGameObject.transform.Find("window").Find("buttonPanel").gameObject.SetActive(true);
		presentWindowPanelGameObject.transform.Find("window").Find("Image").gameObject.SetActive(true);
		presentWindowPanelGameObject.transform.Find("window").Find("fishImage").gameObject.SetActive(false);


		presentWindowPanelGameObject.transform.Find("window").Find("housyaImage").transform.localPosition = new Vector3(0, 10, 0);
		presentWindowPanelGameObject.transform.Find("window").Find("Text").GetComponent<Text>().text = I2.Loc.ScriptLocalization.Get("ui/present/title");

	}

	/// <summary>
	/// Tap branches are ordered and each returns, so on one press a fish wins over a present,
	/// bottle or cat, and any hit stops the camera drag code for that frame.
	/// </summary>
	void Update(){
		changeFukidashiPositionFunction();

		// No input is handled in these modes or while the level-up panel is visible.
		if (Singleton.modeString == "present" || Singleton.modeString == "op" || Singleton.modeString == "purchase" || levelUpPanelGameObject.activeSelf) return;
		if (cameraModeString == string.Empty){
			// Outside camera mode, an open menu (closeImage active), another scene or the howto
			// mode also hides the move/rotate button and blocks input.
			if (menuButtonGameObject.transform.Find("closeImage").gameObject.activeSelf == true || Singleton.nowSceneString != "IndexScene" || Singleton.modeString == "howto" || Singleton.modeString == "op"){
				cameraMoveRotateButtonGameObject.SetActive(false);
				return;
			}
		}

		if (Input.GetMouseButtonDown(0) && Singleton.modeString == "default" && cameraModeString == string.Empty){
			// The mask has a single bit set at the layer index; for example, layer 9 gives 1 << 9
			// = 512, so the ray ignores every other layer.
			int layerFish = LayerMask.NameToLayer("Fish");
			int layerMaskFish = 1 << layerFish;
			Ray rayFish = Camera.main.ScreenPointToRay(Input.mousePosition);
			RaycastHit hitFish;
			if (Physics.Raycast(rayFish, out hitFish, Mathf.Infinity, layerMaskFish)){
				Singleton.modeString = "getFish";
				// The collider's grandparent is passed as the fish object, so fish colliders must
				// sit two levels below that object.
				getFishFunction(hitFish.collider.gameObject.transform.parent.parent.gameObject);

				// The money panel rises to -144 only when neither the level-up nor the open button
				// is interactable and the grandparent is named "fish".
				if (!levelUpButton.GetComponent<Button>().interactable && !bottleOpenButtonGameObject.GetComponent<Button>().interactable && hitFish.collider.gameObject.transform.parent.parent.gameObject.name == "fish" && Singleton.modeString != "howto_fish"){
					iTween.MoveTo(moneySetPanel, iTween.Hash("y", -144, "easeType", "easeOutQuad", "delay", .01f, "time", .2f, "isLocal", true));
				}

				return;
			}			
		}

		// On the press frame the branch above has already returned, so this one runs on later held
		// frames. Each frame the ray hits a fish, getFishFunction runs again, so dragging across
		// fish collects each one it passes.
		if (Input.GetMouseButton(0)){
			if (Singleton.modeString == "getFish" || Singleton.modeString == "howto_fish"){
				if (cameraModeString == string.Empty){
					int layerFish = LayerMask.NameToLayer("Fish");
					int layerMaskFish = 1 << layerFish;
					Ray rayFish = Camera.main.ScreenPointToRay(Input.mousePosition);
					RaycastHit hitFish;
					if (Physics.Raycast(rayFish, out hitFish, Mathf.Infinity, layerMaskFish)){
						getFishFunction(hitFish.collider.gameObject.transform.parent.parent.gameObject);
						


						if (Singleton.modeString == "howto_fish"){
							// This counts held frames that hit a fish, not distinct fish.
							howtoFishNumber++;
						}else{
							if (hitFish.collider.gameObject.transform.parent.parent.gameObject.name == "fish"){
								iTween.MoveTo(moneySetPanel, iTween.Hash("y", -144, "easeType", "easeOutQuad", "delay", .01f, "time", .2f, "isLocal", true));
							}
						}
						return;
					}			
				}
			}
		}



		// On release the cooler box futa closes after 0.6 s, the catch is saved, and the money
		// panel drops back after a 4 s delay.
		if (Input.GetMouseButtonUp(0)){
			if (Singleton.modeString == "getFish" || Singleton.modeString == "howto_fish"){
				if (cameraModeString == string.Empty){

					iTween.RotateTo(groundPanelGameObject.transform.Find("coolerbox").Find("futa").gameObject, iTween.Hash("x", 0, "easeType", "easeInExpo", "delay", .6f, "time", .4f, "isLocal", true));

					saveFishFunction();
					Singleton.saveHaveFishFunction();

					if (!levelUpButton.GetComponent<Button>().interactable && !bottleOpenButtonGameObject.GetComponent<Button>().interactable){
						iTween.MoveTo(moneySetPanel, iTween.Hash("y", -208, "easeType", "easeOutQuad", "delay", 4, "time", .2f, "isLocal", true));
					}

					// Only "getFish" returns to "default". The howto mode stays and moves to the
					// story once more than two hit frames have been counted.
					if (Singleton.modeString == "getFish") Singleton.modeString = "default";

					if (Singleton.modeString == "howto_fish" && howtoFishNumber > 2){
						howtoStartStoryFunction();
					}

					return;
				}
			}
		}

		// The Airship layer counts only while the "airshipOpenBool" preference is false. The
		// Present ray is cast again to tell the two apart, so a Present hit wins when both layers
		// are hit.
		if (Input.GetMouseButtonDown(0) && Singleton.modeString == "default" && cameraModeString == string.Empty){
			int layerPresent = LayerMask.NameToLayer("Present");
			int layerAirship = LayerMask.NameToLayer("Airship");

			int layerMaskPresent = 1 << layerPresent;
			int layerMaskAirship = 1 << layerAirship;

			Ray rayPresent = Camera.main.ScreenPointToRay(Input.mousePosition);
			RaycastHit hitPresent;

			if (Physics.Raycast(rayPresent, out hitPresent, Mathf.Infinity, layerMaskPresent) || (Physics.Raycast(rayPresent, out hitPresent, Mathf.Infinity, layerMaskAirship) && CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.GetBool("airshipOpenBool") == false)){
				if (Physics.Raycast(rayPresent, out hitPresent, Mathf.Infinity, layerMaskPresent)){
					presentModeString = "box";
				}else{
					presentModeString = "airship";
				}
				initPresentFunction();

				return;
			}			
		}





		if (Input.GetMouseButtonDown(0) && Singleton.modeString == "default" && cameraModeString == string.Empty){
			int layerBottle = LayerMask.NameToLayer("Bottle");
			int layerMaskBottle = 1 << layerBottle;

			Ray rayBottle = Camera.main.ScreenPointToRay(Input.mousePosition);
			RaycastHit hitBottle;

			// Unlike fish, the hit collider's own GameObject is passed to initBottleFunction.
			if (Physics.Raycast(rayBottle, out hitBottle, Mathf.Infinity, layerMaskBottle)){
				SingletonMonoBehaviour<AudioManager>.Instance.PlaySE("click_2");

				Singleton.modeString = "bottle";

				initBottleFunction(hitBottle.collider.gameObject);

				return;
			}			
		}


		// Cat taps also work in "howto_story". There the mode is kept and the story moves on,
		// while in "default" the mode becomes "catMenu" after the menu opens.
		if (Input.GetMouseButtonDown(0)){
			if (Singleton.modeString == "default" || Singleton.modeString == "howto_story"){
				if (cameraModeString == string.Empty){
					int layerCat = LayerMask.NameToLayer("Cat");
					int layerMaskCat = 1 << layerCat;
					Ray rayCat = Camera.main.ScreenPointToRay(Input.mousePosition);
					RaycastHit hitCat;
					if (Physics.Raycast(rayCat, out hitCat, Mathf.Infinity, layerMaskCat)){
						
						SingletonMonoBehaviour<AudioManager>.Instance.PlaySE("click_2");

						catMenuFunction(hitCat.collider.gameObject);

						if (Singleton.modeString == "default"){
							Singleton.modeString = "catMenu";
						}
						if (Singleton.modeString == "howto_story"){
							howtoStartStory2Function();
						}

						return;
					}			
				}
			}
		}


		// A two-finger touch in the free camera modes takes over as pinch zoom. The one-finger
		// rotate and move code is then skipped until fewer than two touches remain.
		if (Input.touchCount >= 2 && (Singleton.modeString == "default" || Singleton.modeString == "zoomCamera")){ //タッチの数
			// Switching to "zoomCamera" tells the else branch below to restore "default" once
			// fewer than two touches remain.
			Singleton.modeString = "zoomCamera";
			
			Touch t1 = Input.GetTouch(0);
			Touch t2 = Input.GetTouch(1);
			
			if (t2.phase == TouchPhase.Began) {
				// タッチ開始時の2点間の距離を求める
				backDist = Vector2.Distance(t1.position, t2.position);
			}
			else if(t1.phase == TouchPhase.Moved && t2.phase == TouchPhase.Moved) {
				//移動後の距離を求める
				float distance = Vector2.Distance(t1.position, t2.position);
				// For example, fingers spreading from 200 to 264 px give move = (200 - 264) / 32 =
				// -2, and the camera's local z goes from -17 to -15, nearer the axis.
				float move = (backDist - distance) / 32;
				if (move != 0){
					Vector3 mainCameraTempVector3 = mainCameraGameObject.transform.localPosition;
					mainCameraTempVector3.z += move * -1;

					// A step that would leave [-32, -4] is dropped and backDist is kept, so the
					// next frame measures the whole spread from the last accepted step.
					if (-32 <= mainCameraTempVector3.z && mainCameraTempVector3.z <= -4){
						mainCameraGameObject.transform.localPosition = mainCameraTempVector3;

						backDist = distance;
					}
				}

				// Unity reports pitch in [0, 360), so a negative pitch reads above 90. When the
				// camera is pulled back (z < -1) the pitch is reset to 0.
				if (cameraAxisGameObject.transform.localEulerAngles.x > 90){
					if (mainCameraGameObject.transform.localPosition.z < -1){
						cameraAxisGameObject.transform.localEulerAngles = new Vector3(0, cameraAxisGameObject.transform.localEulerAngles.y, cameraAxisGameObject.transform.localEulerAngles.z);
					}
				}
				

			}
		}else{

			// The frame the pinch ends only resets the mode, and one-finger handling resumes on
			// the next frame.
			if (Singleton.modeString == "zoomCamera"){
				Singleton.modeString = "default";
			}else{
				if (Singleton.modeString == "default"){
					if (Input.GetMouseButtonDown(0)){
						// The press point, axis rotation and both positions are the base all later
						// drag deltas are measured from. Rotate and move are therefore absolute
						// from the press, not frame to frame.
						startMouseVector3 = Input.mousePosition;
						startRotateVector3 = cameraAxisGameObject.transform.localEulerAngles;
						startCameraPositionVector3 = cameraAxisGameObject.transform.localPosition;
						startMainCameraPositionVector3 = mainCameraGameObject.transform.localPosition;

						iTween.Stop(cameraMoveRotateButtonGameObject, "move");

						cameraMoveRotateButtonGameObject.SetActive(true);

					}
					
					if (Input.GetMouseButton(0)){
						// cameraControllerBool is only raised by the threshold check further down.
						// On the frame a drag first passes 5 px, this block still sees false and
						// starts acting on the next frame.
						if (cameraControllerBool){
							
							// A zero start point means no press has been recorded since the scene
							// began.
							if (startMouseVector3 == Vector3.zero) return;

							Vector3 mousePosition = Input.mousePosition;
							mousePosition.z = 10;
							
							// The pointer is put at depth 10 in front of Camera.main, a marker is
							// moved there, and the point is projected back through the main camera
							// into canvas-local coordinates using the UI camera.
							Vector3 mouseToScreenPosition = Camera.main.ScreenToWorldPoint(mousePosition);
							
							mousePositionGameObject.transform.position = mouseToScreenPosition;
							
							Vector2 mouseRectPositionVector2 = Vector2.zero;
							
							Camera uiCamera = uiCameraGameObject.GetComponent<Camera>();
							Camera mainCamera = mainCameraGameObject.GetComponent<Camera>();
							
							RectTransform currentRect = canvas.GetComponent<RectTransform>();
							Vector2 screenPosition = RectTransformUtility.WorldToScreenPoint(mainCamera, mousePositionGameObject.transform.position);
							
							RectTransformUtility.ScreenPointToLocalPointInRectangle(currentRect, screenPosition, uiCamera, out mouseRectPositionVector2);
							
							// The button eases one eighth of the way toward a point 48 units above
							// the finger each frame; for example, from x 0 toward 80 it moves to
							// 10.
							float cameraMoveRotateButtonGameObjectLocalPositionVector3X = cameraMoveRotateButtonGameObject.transform.localPosition.x + (mouseRectPositionVector2.x - cameraMoveRotateButtonGameObject.transform.localPosition.x) / 8;
							float cameraMoveRotateButtonGameObjectLocalPositionVector3Y = cameraMoveRotateButtonGameObject.transform.localPosition.y + (mouseRectPositionVector2.y + 48 - cameraMoveRotateButtonGameObject.transform.localPosition.y) / 8;
							
							// X stays within half the canvas width minus 32 on each side, and Y
							// stays within ±144.
							if (cameraMoveRotateButtonGameObjectLocalPositionVector3X > canvas.GetComponent<RectTransform>().sizeDelta.x / 2 - 32){
								cameraMoveRotateButtonGameObjectLocalPositionVector3X = canvas.GetComponent<RectTransform>().sizeDelta.x / 2 - 32;
							}else if (cameraMoveRotateButtonGameObjectLocalPositionVector3X < canvas.GetComponent<RectTransform>().sizeDelta.x / 2 * -1 + 32){
								cameraMoveRotateButtonGameObjectLocalPositionVector3X = canvas.GetComponent<RectTransform>().sizeDelta.x / 2 * -1 + 32;
							}
							
							if (cameraMoveRotateButtonGameObjectLocalPositionVector3Y > 144){
								cameraMoveRotateButtonGameObjectLocalPositionVector3Y = 144;
							}else if (cameraMoveRotateButtonGameObjectLocalPositionVector3Y < -144){
								cameraMoveRotateButtonGameObjectLocalPositionVector3Y = -144;
							}
							cameraMoveRotateButtonGameObject.transform.localPosition = new Vector3(cameraMoveRotateButtonGameObjectLocalPositionVector3X, cameraMoveRotateButtonGameObjectLocalPositionVector3Y, 0);
							
							cameraMoveRotateButtonGameObject.SetActive(true);
							
							if (cameraMoveRotateString == "rotate"){
								
								// Three pixels of drag make one degree; dragging up 90 px lowers
								// the pitch by 30 from the value at press.
								Vector3 v = Input.mousePosition - startMouseVector3;
								
								float cameraAxisGameObjectX = startRotateVector3.x - (v.y / 3);
								// With the camera pulled back (z < -1) the pitch stays in [0, 90].
								// With z in [-1, 1] it may go down to -90.
								if (cameraAxisGameObjectX < -90 && mainCameraGameObject.transform.localPosition.z >= -1 && mainCameraGameObject.transform.localPosition.z <= 1){
									cameraAxisGameObjectX = -90;
								}else if (cameraAxisGameObjectX < 0 && mainCameraGameObject.transform.localPosition.z < -1){
									cameraAxisGameObjectX = 0;
								}else if (cameraAxisGameObjectX > 90 && mainCameraGameObject.transform.localPosition.z < -1){
									cameraAxisGameObjectX = 90;
								}
								
								float cameraAxisGameObjectY = startRotateVector3.y + (v.x / 3);
								// Yaw is wrapped once into [0, 360]; for example, -10 becomes 350.
								if (cameraAxisGameObjectY < 0){
									cameraAxisGameObjectY = 360 + cameraAxisGameObjectY;
								}else if (cameraAxisGameObjectY > 360){
									cameraAxisGameObjectY = cameraAxisGameObjectY - 360;
								}
								
								cameraAxisGameObject.transform.localEulerAngles = new Vector3(cameraAxisGameObjectX, cameraAxisGameObjectY, 0);
							}else if (cameraMoveRotateString == "move"){
								
								// Drag offsets scale at 0.001 per pixel. The main camera is
								// shifted for a moment only to read its world position, and the
								// axis is then moved there.
								float v = (startMouseVector3.x - Input.mousePosition.x) * .001f;
								float z = (startMouseVector3.y - Input.mousePosition.y) * .001f;
								
								mainCameraGameObject.transform.localPosition = new Vector3(startMainCameraPositionVector3.x - v, startMainCameraPositionVector3.y, -z);


								cameraAxisGameObject.transform.localEulerAngles = new Vector3(0, cameraAxisGameObject.transform.localEulerAngles.y, cameraAxisGameObject.transform.localEulerAngles.z);
								


								float cameraAxisGameObjectYPosition = cameraAxisGameObject
								.transform.position.y;

								// The axis height eases one eighth of the way toward 8 each frame;
								// for example, 0 becomes 1 and 4 becomes 4.5.
								cameraAxisGameObjectYPosition += ((8 - cameraAxisGameObject.transform.position.y) / 8);
								
								cameraAxisGameObject.transform.position = new Vector3(mainCameraGameObject.transform.position.x, cameraAxisGameObjectYPosition, mainCameraGameObject.transform.position.z);

								// The camera's local offset and the axis rotation saved at press
								// are restored, so only the axis position carries the move.
								mainCameraGameObject.transform.localPosition = startMainCameraPositionVector3;
								cameraAxisGameObject.transform.localEulerAngles = startRotateVector3;

								// maxZ is the largest second comma field in haveLandList, plus
								// one; for example, "0,2" and "3,5" give 6, and an empty list
								// gives 1. A field that isn't an integer makes int.Parse throw.
								int maxZ = 0;
								for (int i = 0; i < Singleton.haveLandList.Count; i++){
									if (maxZ < int.Parse(Singleton.haveLandList[i].Split(","[0])[1]))
										maxZ = int.Parse(Singleton.haveLandList[i].Split(","[0])[1]);
								}
								maxZ = maxZ + 1;
								
								// X is bounded by half the grid width on each side. In Z, tempMinZ
								// acts as the upper cap, and tempMaxZ is the lower cap, reaching
								// maxZ rows of gridSingleY back from the goods panel.
								float tempMinX = -1 * (gridTotalX * gridSingleX / 2f);
								float tempMaxX = gridTotalX * gridSingleX / 2f;
								
								float tempMinZ = -1 * mainCameraGameObject.transform.localPosition.z / 2;
								float tempMaxZ = goodsPanelGameObject.transform.localPosition.z - (maxZ * gridSingleY) - mainCameraGameObject.transform.localPosition.z / 2;
								
								float cxf = cameraAxisGameObject.transform.localPosition.x;
								float cyf = cameraAxisGameObject.transform.localPosition.y;
								float czf = cameraAxisGameObject.transform.localPosition.z;
								
								if (cxf < tempMinX){
									cxf = tempMinX;
								}if (cxf > tempMaxX){
									cxf = tempMaxX;
								}
								
								if (czf < tempMaxZ){
									czf = tempMaxZ;
								}
								if (czf > tempMinZ){
									czf = tempMinZ;
								}
								
								cameraAxisGameObject.transform.localPosition = new Vector3(cxf, cyf, czf);
								
							}
						}
					}
					
					// Any drag beyond 5 px on either axis turns camera control on, and it stays on
					// until release.
					if (Input.GetMouseButton(0)){
						Vector3 v = Input.mousePosition - startMouseVector3;
						if (v.y > 5 || v.y < -5){
							cameraControllerBool = true;
						}else if (v.x > 5 || v.x < -5){
							cameraControllerBool = true;
						}
					}
					
					// Stopping the earlier scale tween cancels a pending hide. The new zero-length
					// scale with a 4 s delay acts as a timer that calls
					// hideMoveRotateButtonFunction.
					if (Input.GetMouseButtonUp(0)){
						iTween.Stop(cameraMoveRotateButtonGameObject, "scale");
						cameraControllerBool = false;
						
						iTween.ScaleTo(cameraMoveRotateButtonGameObject, iTween.Hash("x", 1, "easeType", "easeOutQuad", "delay", 4, "time", 0, "isLocal", true, "oncompletetarget", gameObject, "oncomplete", "hideMoveRotateButtonFunction"));
						
					}
				}
			}
		}
	}
	
	/// <summary>
	/// Runs as the oncomplete target of the delayed tween set on release.
	/// </summary>
	void hideMoveRotateButtonFunction(){
		cameraMoveRotateButtonGameObject.SetActive(false);
	}


	/// <summary>
	/// With an argument, the opposite value is stored first so the toggle below lands on the
	/// requested mode; "still" ends in "still", and any other value ends in "video". The still or
	/// video callback runs only when no argument is given.
	/// </summary>
	public void cameraStillVideoButtonCallback(string mode = ""){
		SingletonMonoBehaviour<AudioManager>.Instance.PlaySE("click_1");

		if (mode != string.Empty){
			if (mode == "still"){
				cameraModeString = "video";
			}else{
				cameraModeString = "still";
			}
		}

		// Without an argument, "still" toggles to "video", and any other value, including an empty
		// one, becomes "still".
		if (cameraModeString == "still"){
			cameraModeString = "video";

			cameraStillVideoButtonGameObject.transform.Find("videoButton").Find("bgImage").gameObject.SetActive(true);
			cameraStillVideoButtonGameObject.transform.Find("stillButton").Find("bgImage").gameObject.SetActive(false);
			if(mode == string.Empty)videoButtonCallback();
		}else{
			cameraModeString = "still";

			cameraStillVideoButtonGameObject.transform.Find("videoButton").Find("bgImage").gameObject.SetActive(false);
			cameraStillVideoButtonGameObject.transform.Find("stillButton").Find("bgImage").gameObject.SetActive(true);
			if(mode == string.Empty)stillButtonCallback();
		}
	}

	/// <summary>
	/// Works like the still/video toggle: "move" as an argument ends in "move", and any other value
	/// ends in "rotate". With no argument, "move" toggles to "rotate", and anything else becomes
	/// "move".
	/// </summary>
	public void cameraMoveRotateButtonCallback(string mode = ""){
		SingletonMonoBehaviour<AudioManager>.Instance.PlaySE("click_1");

		if (mode != string.Empty){
			if (mode == "move"){
				cameraMoveRotateString = "rotate";
			}else{
				cameraMoveRotateString = "move";
			}
		}

		if (cameraMoveRotateString == "move"){
			cameraMoveRotateString = "rotate";

			cameraMoveRotateButtonGameObject.transform.Find("rotateButton").Find("bgImage").gameObject.SetActive(true);
			cameraMoveRotateButtonGameObject.transform.Find("moveButton").Find("bgImage").gameObject.SetActive(false);
		}else{
			cameraMoveRotateString = "move";

			cameraMoveRotateButtonGameObject.transform.Find("rotateButton").Find("bgImage").gameObject.SetActive(false);
			cameraMoveRotateButtonGameObject.transform.Find("moveButton").Find("bgImage").gameObject.SetActive(true);
		}
	}





	/// <summary>
	/// Sets the character Animator bool named moveName, true unless told otherwise.
	/// </summary>
	void moveMainCharacterFunction(string moveName, bool mode = true){
		characterMainGameObject.GetComponent<Animator>().SetBool(moveName, mode);
	}

	
	/// <summary>
	/// Hides every prop under hand_R, then shows at most one. The rig path must exist exactly as
	/// written, or Find returns null and the .gameObject access throws.
	/// </summary>
	void initCharacterPropsFunction(GameObject characterGo, string moveName = "", string props = ""){
		Transform tempHandTransform = characterGo.transform.Find("metarig").Find("hips").Find("spine").Find("chest").Find("shoulder_R").Find("upper_arm_R").Find("forearm_R").Find("hand_R").Find("props");
		foreach(Transform p in tempHandTransform){
			p.gameObject.SetActive(false);
		}

		string tempString = string.Empty;
		
		if (moveName == "u+props_upper_uchiwa_loop" || moveName == "shichirin"){
			string[] uchiwaString = new string[]{"uchiwa_mint", "uchiwa_pink", "uchiwa_red", "uchiwa_yellow"};
			// UnityEngine.Random.Range with int bounds excludes the top value, so the index spans
			// 0 to Length - 1, and each variant can appear.
			tempString = uchiwaString[UnityEngine.Random.Range(0,uchiwaString.Length)];
		}else if (moveName == "upper_kasa_loop" || moveName == "u+upper_kasa_loop"){
			string[] uchiwaString = new string[]{"kasa_b", "kasa_b_shima", "kasa_r", "kasa_r_shima", "kasa_y", "kasa_y_shima"};
			tempString = uchiwaString[UnityEngine.Random.Range(0,uchiwaString.Length)];
		}else if (moveName.IndexOf("sit_raise_rod_finish&") > -1 || moveName == "u+sit_raise_rod_finish" || moveName == "u+sit_throw_rod"  || moveName == "sit_throw_rod"  || moveName == "sit_wait_rod_1"  || moveName == "sit_wait_rod_2" || moveName == "sit_raise_rod_hit" || moveName == "sit_raise_rod_finish" || moveName == "standing_with_rod_1"  || moveName == "standing_with_rod_2"  || moveName == "stand_rod_raise_finish" || moveName == "sit_wait_sleep_1"|| moveName == "sit_put_rod" || moveName == "sit_sleeping_2" || moveName == "stand_raise_support_1"){
			tempString = "sao";
		}else if (moveName == "talk_upper_phone" || moveName == "talk_upper_phone_use" || moveName == "u+talk_upper_phone" || moveName == "u+talk_upper_phone_use"){
			tempString = "smartphone";
		}else{
			switch (moveName){
			case "u+props_upper_cup_loop":
				tempString = "cup";
				break;
				
			case "u+props_upper_glass_loop":
				string[] jusStrings = new string[]{"glass2_orange", "glass_blue", "glass_orange"};
				tempString = jusStrings[UnityEngine.Random.Range(0,jusStrings.Length)];
				break;
				
			case "u+props_upper_ice_loop":
				string[] icecrimStrings = new string[]{"ice_choko", "ice_ichigo", "ice_maccya", "ice_vanira"};
				tempString = icecrimStrings[UnityEngine.Random.Range(0,icecrimStrings.Length)];
				break;
				
			case "u+props_upper_icetriple_loop":
				tempString = "ice_triple";
				break;
				
			case "u+props_upper_kushi_loop":
				tempString = "kushi_fish";
				break;
				
			case "u+props_upper_lemon_loop":
				tempString = "lemon";
				break;
				
			case "u+props_upper_sara_loop":
				tempString = "sara";
				break;
				
			case "u+props_upper_tongu_loop":
				tempString = "tongu";
				break;
			}
		}

		// A non-empty props argument overrides the choice made from moveName. A name with no
		// matching child throws at the Find below.
		if (props != string.Empty){
			tempString = props;
		}

		if (tempString != string.Empty){
			tempHandTransform.Find(tempString).gameObject.SetActive(true);
		}
	}

	/// <summary>
	/// Only direct children are scanned. A material whose name contains "body" gets
	/// Textures/cat/&lt;key&gt;/body, and one containing "face" gets face_&lt;texture&gt;, with an
	/// empty texture treated as "default".
	/// </summary>
	void changeCharacterTextureFunction(GameObject mainPrefab, string key = "", string texture = "default"){
		string tempTexture = texture;
		if (tempTexture == string.Empty){
			tempTexture = "default";
		}
		Debug.Log(texture);
		

		foreach(Transform p in mainPrefab.transform){
			if (p.GetComponent<Renderer>() != null){
				Material[] mats = p.GetComponent<Renderer>().materials;
				for(var i=0; i < mats.Length; i++)
				{
					if (mats[i].name.IndexOf("body") != -1){
						// After renaming, later calls still find "body" and "face" in the names.
						mats[i].name = "body";
						mats[i].mainTexture = (Texture)Resources.Load("Textures/cat/" + key + "/body");
					}else if (mats[i].name.IndexOf("face") != -1){
						mats[i].name = "face";						
						mats[i].mainTexture = (Texture)Resources.Load("Textures/cat/" + key + "/face_" + tempTexture);
					}
				}
			}			
		}
	}


	/// <summary>
	/// Rebuilds the main character under characterPanel and stores it in characterMainGameObject,
	/// which later camera moves use as their target.
	/// </summary>
	void initCharacterFunction(){
		List<GameObject> tempList = new List<GameObject>();
		foreach(Transform p in characterPanel.transform){
			Destroy(p.gameObject);
		}

		// An empty saved key falls back to "kurota".
		string tempKey = CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.GetString("mainCharacterKey");
		if (tempKey == string.Empty){
			tempKey = "kurota";
		}
		
		string modelString = I2.Loc.ScriptLocalization.Get("cat_" + tempKey + "/model");
		// Without a localized model entry, the path becomes custom/<key>; for example, key "abc"
		// loads Prefabs/cat/custom/abc.
		if (modelString == string.Empty || modelString == null){
			modelString = "custom/" + tempKey;
		}

		GameObject tempGameObject = Instantiate(Resources.Load("Prefabs/cat/" + modelString)) as GameObject;
		tempGameObject.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
		tempGameObject.name = tempKey;
		tempGameObject.transform.parent = characterPanel.transform;
		tempGameObject.transform.localPosition = new Vector3(0.0f, -0.15f, 0.0f);
		
		characterMainGameObject = tempGameObject;

		// The rod prop is attached to the new character's root before the textures and props are
		// set up.
		GameObject saoGameObject = Instantiate(Resources.Load("Prefabs/props/sao")) as GameObject;
		saoGameObject.transform.parent = tempGameObject.transform;
		saoGameObject.name = "sao";


		changeCharacterTextureFunction(tempGameObject, tempKey, "default");

		initMainCharacterPropsFunction(characterMainGameObject);

	}
}
