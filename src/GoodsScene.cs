/*
 * Lets the player either buy land plots next to the ones they own or arrange purchased items on
 * their owned plots. Start reads the mode from Singleton.goodsModeString. Item placements live in
 * Singleton.goodsPositionDictionary: each goods key maps to a "+"-joined list of slots of the form
 * "plotX,plotY:cellX,cellY:angle", and each spawned item is named "key=slotIndex" so the scene
 * object and its slot can be matched. Start builds the tiles and items, and Update routes touch
 * and mouse input to land selection, item tapping and dragging, and camera pan and pinch zoom.
 * After each change checkGoodsPositionFunction recolours every cell tile from the stored slots and
 * flags a dragged item that leaves owned land or overlaps another item; on release the item is
 * then either discarded or settled, and the positions are saved.
 */
using UnityEngine;
using UnityEngine.Analytics;
using UnityEngine.UI;
using System.Collections.Generic;
using I2.Loc;
using System.Linq;
using TMPro;

/// <summary>
/// Expects the serialized references to be assigned in the scene. goodsPanelGameObject must have
/// "grid" and "goods" children, because tiles and items are parented under them and looked up there
/// by name.
/// </summary>
public class GoodsScene : MonoBehaviour
{
	///　全体定義
	//public有り
	public GameObject xPanelGameObject;
	public GameObject groundHikousenGameObject;
	public GameObject groundShipGameObject;
	public GameObject groundKamomeGameObject;
	public GameObject groundCloudGameObject;
	public GameObject contentsLoadPanelGameObject;
	public List<int> groundPriceList;
	public GameObject goodsPanelGameObject;
	public GameObject buyLandButtonGameObject;
	public GameObject cursorImageGameObject;
	public GameObject uiCameraGameObject;
	public GameObject mainCameraGameObject;
	public GameObject cameraAxisGameObject;
	public GameObject canvas;
	public GameObject menuButtonGameObject;
	public GameObject nowSelectGoodsGameObject;
	public List<Color> nowSelectGoodsColor;
	/// <summary>
	/// Holds the cells under the dragged item and the cells under every other item. Both are
	/// rebuilt by checkGoodsPositionFunction only when it is given a floor tile; a cell found in
	/// both lists means an overlap.
	/// </summary>
	public List<GameObject> nowSelectGridGameObjectList;
	public List<GameObject> otherSelectGridGameObjectList;
	public List<GameObject> errorObjectList = new List<GameObject>();

	public GameObject resetButtonGameObject;
	public GameObject havePanelGameObject;
	public GameObject moneySetPanelGameObject;

	public GameObject subMenuButtonSetGameObject;
	public GameObject subMenuCloseButtonGameObject;

	public GameObject rotateCameraButtonGameObject;


	//外部
	private GameObject addListGoodsGameObject; //トップのオブジェクト
	private bool addListGoodsMoveBool; //トップのオブジェクト移動フラグ
	/// <summary>
	/// Set by checkGoodsPositionFunction when the dragged item is off owned land or overlapping
	/// another item. If it is still set on release, the item is removed and its counter lowered.
	/// </summary>
	private bool errorGoodsBool; //設置できないオブジェクト判定
	/// <summary>
	/// True only when the item pressed is already the selected one while subMenuBool is set; the
	/// next release then skips tap detection.
	/// </summary>
	private bool sameTopGoodsBool; //押した時のトップかい押されたトップが同じか判定フラグ
	/// <summary>
	/// True from a press on a Goods-layer collider until release. While it is true, holding over a
	/// Floor tile drags the selected item.
	/// </summary>
	private bool tapGoodsBool; //タップしていると動く
	/// <summary>
	/// While true, Update stops right after the UI-touch check, so no tap, drag or camera input
	/// reaches the scene until a submenu button or camera rotation clears it.
	/// </summary>
	private bool subMenuBool; //サブメニュー出てるかフラグ
	/// <summary>
	/// The press position in canvas units, with the canvas centre at zero. It is compared with the
	/// current or release position to tell a tap from a drag.
	/// </summary>
	private Vector2 startTouchPositionVector2;


	/// <summary>
	/// Plots form a 5 by 5 field and each plot is split into 8 by 8 cells. Plot x runs from -2 to 2
	/// around the centre and plot y from 0 to 4, as the bounds in initBuyLandFunction allow.
	/// </summary>
	private int gridTotalX = 5;
	private int gridTotalY = 5;
	private int gridSingleX = 8;
	private int gridSingleY = 8;

	private List<string> usedGridList = new List<string>(); //すでに使われているグリッドリスト


	/// <summary>
	/// Counts placed items against Singleton.maxGoodsInt (capacity other than 0) and
	/// Singleton.maxObjectInt (capacity 0). Both are shown as "n/max" on havePanelGameObject.
	/// </summary>
	private int nowGoodsNumber;
	private int nowObjectNumber;


	/// <summary>
	/// The last Grid-layer tile hit while the pointer was held. Its name is the "x,y" plot key that
	/// is added to Singleton.haveLandList on purchase.
	/// </summary>
	private GameObject nowSelectBuyLandGameObject;

	/// <summary>
	/// Pointer position, camera-axis rotation and camera-axis position captured at press time, so a
	/// pan is measured from the press rather than built up frame by frame.
	/// </summary>
	private Vector3 startMouseVector3 = Vector3.zero;
	private Vector3 startRotateVector3 = Vector3.zero;
	private Vector3 startCameraPositionVector3 = Vector3.zero;

	/// <summary>
	/// Set to "moveObject" after a press on an item, which makes Update return before camera
	/// control; set to "zoomCamera" during a two-finger pinch; otherwise "default".
	/// </summary>
	private string modeString = "default";

	/// <summary>
	/// The finger distance at the last applied pinch step; each zoom step is measured against it.
	/// </summary>
	private float backDist;

	/// <summary>
	/// Set once a single-pointer drag has moved more than 5 pixels from the press; from then on the
	/// drag pans the camera axis.
	/// </summary>
	private bool cameraControllerBool;

	private bool skipDeleteBool;

	/// <summary>
	/// Set when a touch begins or moves over a corner UI area and cleared when that touch ends, so
	/// scene input ignores the whole touch.
	/// </summary>
	private bool touchUiBool;
	///


	void Awake()
	{
		// Sends a "Scene" analytics event, records the scene name on Singleton, then shows the
		// loading panel and calls its fadeOutFunction.
		Analytics.CustomEvent("Scene", new Dictionary<string, object>
		{
			{ "scene", "GoodsScene" },
		});

		Singleton.nowSceneString = "GoodsScene";
		contentsLoadPanelGameObject.SetActive(true);
		contentsLoadPanelGameObject.GetComponent<AwaBackground>().fadeOutFunction();
	}

	void OnDestroy()
	{
	}

	/// <summary>
	/// Land mode sets up a tilted overview camera and a bobbing cursor before building buy tiles.
	/// Goods and list modes build the cell tiles and items, colour the cells and refresh the
	/// counters. initGroundFunction runs in every mode.
	/// </summary>
	void Start()
	{
		//土地買うシーン
		if(Singleton.goodsModeString == "land")
		{
			resetButtonGameObject.SetActive(false);
			havePanelGameObject.SetActive(false);
			moneySetPanelGameObject.SetActive(true);
			rotateCameraButtonGameObject.SetActive(false);

			cameraAxisGameObject.transform.localPosition = new Vector3(0,8,-45);
			cameraAxisGameObject.transform.localEulerAngles = new Vector3(60,0,0);

			mainCameraGameObject.transform.localPosition = new Vector3(0,0,-41);

			cursorImageGameObject.transform.Find("Image").GetComponent<RectTransform>().localPosition = new Vector2(0,0);
			// The cursor's child image bobs 6 units up and down in an endless ping-pong, while
			// Update moves the cursor itself over the chosen plot.
			iTween.MoveTo(cursorImageGameObject.transform.Find("Image").gameObject,iTween.Hash("y",6 , "easeType","easeInOutQuad", "delay", 0f, "time",0.3f,"isLocal", true,"loopType","pingPong"));

			initBuyLandFunction();

		}
		//アイテム追加するシーン
		else if(Singleton.goodsModeString == "goods" || Singleton.goodsModeString == "list")
		{
			Singleton.skipOpBool = false;

			mainCameraGameObject.transform.localPosition = new Vector3(0,0,-32);

			resetButtonGameObject.SetActive(true);
			havePanelGameObject.SetActive(true);
			moneySetPanelGameObject.SetActive(false);
			rotateCameraButtonGameObject.SetActive(true);

			initAddGoodsFunction();

			// Called without a floor, so it only colours the cells taken by stored slots; no item
			// is validated here.
			checkGoodsPositionFunction();

			// With the default capacity of 0 this sets the shop mode to "object". In list mode the
			// later call passes the new item's own capacity and replaces that choice.
			changeHavePanelFunction();
			


		}
		//フレンドリストからアイテム追加
		if(Singleton.goodsModeString == "list")
		{
			

			// goodsListString holds "key=slotIndex". The new item is spawned floating above the
			// camera axis, and subMenuFunction runs for it once the camera zoom finishes.
			string[] splitArray = Singleton.goodsListString.Split(char.Parse("="));
				addListGoodsFunction(int.Parse(splitArray[1]),splitArray[0]);
				Singleton.GoodsClass goodsClass = JsonUtility.FromJson<Singleton.GoodsClass>(ScriptLocalization.Get("shop_goods/param/"+splitArray[0]));
				// A capacity of 0 counts toward the object cap, and any other value counts toward
				// the goods cap. The same rule appears in initAddGoodsFunction and popHaveNumberFunction.
				if(goodsClass.capacity == 0)
				{
					nowObjectNumber += 1;
				}
				else
				{
					nowGoodsNumber += 1;
				}
				changeHavePanelFunction(goodsClass.capacity);

		}
		

		//土地の初期化
		initGroundFunction();

		
	}


	private void changeHavePanelFunction(int capacity = 0)
	{
		Debug.Log(capacity);
		// A capacity of 0 opens the shop on objects next time, and any other value opens it on goods.
		if(capacity == 0)
		{
			Singleton.shopModeString = "object";
		}
		else
		{
			Singleton.shopModeString = "goods";
		}

		// Labels read "placed/max"; for example, 3 objects with a cap of 10 shows "3/10".
		havePanelGameObject.transform.Find("numberObjectTextMesh").GetComponent<TextMeshProUGUI>().text = nowObjectNumber + "/" + Singleton.maxObjectInt;
		havePanelGameObject.transform.Find("numberTextMesh").GetComponent<TextMeshProUGUI>().text = nowGoodsNumber + "/" + Singleton.maxGoodsInt;
	}

    //grid初期設置
    private void initAddGoodsFunction()
    {
		// Builds 64 cell tiles for each owned plot. Each is named "plotX,plotY:cellX,cellY" so a
		// slot can reach its anchor cell with Transform.Find.
		for(int i = 0; i < Singleton.haveLandList.Count; i++)
		{
			string[] splitArray = Singleton.haveLandList[i].Split(char.Parse(","));
			int x = int.Parse(splitArray[0]);
			int y = int.Parse(splitArray[1]);
			for (int l = 0; l < gridSingleX * gridSingleY; l++)
			{
				GameObject createImageGameObject;
				createImageGameObject = Instantiate(Resources.Load("Prefabs/GoodsScene/goodsGridAddSet")) as GameObject;
				createImageGameObject.transform.localScale = new Vector3(1,1,1);
				createImageGameObject.transform.parent = goodsPanelGameObject.transform.Find("grid");
				// Worked example: plot "0,1" with l = 10 gives cell (2,1), local x = 0*8 - 3.5 + 2
				// = -1.5 and z = (8 - 8) + 3.5 - 1 = 2.5. Cell x grows with x, and cell y grows
				// toward smaller z.
				createImageGameObject.transform.localPosition = new Vector3(x*gridSingleX - 3.5f + (l%gridSingleX), 0 ,(gridSingleY-y*gridSingleY) + 3.5f - (Mathf.Floor(l/gridSingleY)));
				createImageGameObject.name = x + "," + y + ":" + l%gridSingleX + "," + Mathf.Floor(l/gridSingleY);
				// Cells start orange. checkGoodsPositionFunction then repaints free cells blue and
				// occupied cells green.
				createImageGameObject.GetComponent<MeshRenderer>().materials[0].color = new Color(1,129/255f,90/255f);
			}
		}

		// The counters are rebuilt from the stored slots, one per non-empty slot, split by
		// capacity the same way as in Start.
		nowGoodsNumber = 0;
		nowObjectNumber = 0;
		//アイテム設置
		foreach(KeyValuePair<string,CodeStage.AntiCheat.ObscuredTypes.ObscuredString> goodsData in Singleton.goodsPositionDictionary)
		{
			string[] goodsArray = goodsData.Value.GetDecrypted().Split(char.Parse("+"));
			for(int i = 0; i < goodsArray.Length; i++)
			{
				// An empty slot is a deleted item kept as a gap, so later slot indices, and the
				// "key=index" names that point at them, stay valid.
				if(goodsArray[i] != string.Empty)
				{
					Singleton.GoodsClass goodsClass = JsonUtility.FromJson<Singleton.GoodsClass>(ScriptLocalization.Get("shop_goods/param/"+goodsData.Key));
					if(goodsClass.capacity == 0)
					{
						nowObjectNumber += 1;
					}
					else
					{
						nowGoodsNumber += 1;
					}
					addGoodsFunction(i,goodsData.Key,goodsArray[i]);
				}
			}
		}

		//カメラのいろいろ設置
		int maxZ = 0;
		// Finds the largest owned plot y. Worked example: owned y up to 2 gives maxZ 3, so the
		// camera axis sits at panel z + 20 - 24, which is 4 below the panel.
		for(int i = 0; i < Singleton.haveLandList.Count; i++)
		{
			if(maxZ < int.Parse(Singleton.haveLandList[i].Split(char.Parse(","))[1]))
			{
				maxZ = int.Parse(Singleton.haveLandList[i].Split(char.Parse(","))[1]);
			}
		}
		maxZ += 1;

		float z = goodsPanelGameObject.transform.localPosition.z + 20 - (maxZ*gridSingleY);

		cameraAxisGameObject.transform.localPosition = new Vector3(0,8,z);
	}

    //指定したアイテムを設置
    private void addGoodsFunction(int id, string key, string value)
    {
		// A slot value is "px,py:cx,cy:angle"; its first two parts name the cell tile the item is
		// anchored to.
		string[] valueArray = value.Split(char.Parse(":"));
		string[] positionArray = valueArray[0].Split(char.Parse(","));
		string[] towardArray = valueArray[1].Split(char.Parse(","));
		int angle = int.Parse(valueArray[2]);
		
		Singleton.GoodsClass goodsArrayData = JsonUtility.FromJson<Singleton.GoodsClass>(ScriptLocalization.Get("shop_goods/param/"+key));
		// Size is "x,y,z" in cells. Only the x and z parts set the floor footprint, and they swap
		// when the item is turned 90 or 270 degrees.
		string[] sizeArray = goodsArrayData.size.Split(char.Parse(","));

		GameObject goodsGameObject;
		goodsGameObject = Instantiate(Resources.Load("Prefabs/goods/"+key)) as GameObject;
		goodsGameObject.transform.localScale = new Vector3(1,1,1);
		goodsGameObject.transform.parent = goodsPanelGameObject.transform.Find("goods");

		// The anchor cell must exist on an owned plot, or .gameObject on the null Find result
		// throws.
		GameObject floorGameObject = goodsPanelGameObject.transform.Find("grid").Find(valueArray[0]+":"+valueArray[1]).gameObject;
		if(angle == 0 || angle == 180)
		{
			// Offsets the item centre so the anchor cell is its corner with the highest cell x and
			// cell y, and the footprint reaches toward lower cell indices, as
			// checkGoodsPositionFunction assumes. Worked example: size "3,2,2" at angle 0 on a
			// cell at (1.5, 0, 2.5) gives (0.5, 0.5, 3.0). Any angle other than 0, 90, 180 or 270
			// leaves the position unset.
			goodsGameObject.transform.localPosition = new Vector3(floorGameObject.transform.localPosition.x - ((float.Parse(sizeArray[0])/2)-0.5f) ,floorGameObject.transform.localPosition.y+0.5f , floorGameObject.transform.localPosition.z + ((float.Parse(sizeArray[2])/2)-0.5f));
		}
		else if(angle == 90 || angle == 270)
		{
			goodsGameObject.transform.localPosition = new Vector3(floorGameObject.transform.localPosition.x - ((float.Parse(sizeArray[2])/2)-0.5f) ,floorGameObject.transform.localPosition.y+0.5f , floorGameObject.transform.localPosition.z + ((float.Parse(sizeArray[0])/2)-0.5f));
		}
		goodsGameObject.transform.localEulerAngles = new Vector3(0,angle,0);
		// Deletion, dragging and saving all find the item's slot through this "key=slotIndex"
		// name.
		goodsGameObject.name = key + "=" + id;
	}
	//フレンドリストでのアイテム設置
    private void addListGoodsFunction(int id, string key, GameObject selectFloorGameObject = null)
    {
		// Spawns an item that floats above the camera axis, bobbing between 3 and 3.5 units above
		// it, and tracks it in addListGoodsGameObject. Without a floor it is a new item whose zoom
		// ends in subMenuFunction. With a floor it stands in for that object at its spot and
		// becomes the selected item.
		Singleton.GoodsClass goodsArrayData = JsonUtility.FromJson<Singleton.GoodsClass>(ScriptLocalization.Get("shop_goods/param/"+key));

		string[] sizeArray = goodsArrayData.size.Split(char.Parse(","));

		GameObject goodsGameObject;
		goodsGameObject = Instantiate(Resources.Load("Prefabs/goods/"+key)) as GameObject;
		goodsGameObject.transform.localScale = new Vector3(1,1,1);
		goodsGameObject.transform.parent = goodsPanelGameObject.transform.Find("goods");

		float height = cameraAxisGameObject.transform.position.y + 3.5f;

		if(selectFloorGameObject == null)
		{
			goodsGameObject.transform.position = new Vector3(cameraAxisGameObject.transform.position.x , cameraAxisGameObject.transform.position.y + 3 , cameraAxisGameObject.transform.position.z);
			goodsGameObject.transform.localEulerAngles = new Vector3(0,0,0);
		}
		else
		{
			nowSelectGoodsGameObject = goodsGameObject;
			goodsGameObject.transform.position = new Vector3(selectFloorGameObject.transform.position.x , cameraAxisGameObject.transform.position.y + 3 , selectFloorGameObject.transform.position.z);
			goodsGameObject.transform.localEulerAngles = selectFloorGameObject.transform.localEulerAngles;
		}
		goodsGameObject.name = key + "=" + id;

		addListGoodsGameObject = goodsGameObject;

		iTween.Stop(goodsGameObject,"move");
		iTween.MoveTo(goodsGameObject,iTween.Hash("y",height , "easeType","easeInOutQuad", "delay", 0.01f, "time",1f,"isLocal", false,"loopType","pingPong"));

		//sizeマックス取る
		int maxSize = 0;
		string[] sizeSplitArray = goodsArrayData.size.Split(char.Parse(","));
		for(int i = 0; i < sizeSplitArray.Length; i++)
		{
			if(maxSize < int.Parse(sizeSplitArray[i]))
			{
				maxSize = int.Parse(sizeSplitArray[i]);
			}
		}
		// Centres the camera axis on the item, offset 3 units toward +z.
		cameraAxisGameObject.transform.position = new Vector3(goodsGameObject.transform.position.x , cameraAxisGameObject.transform.position.y , goodsGameObject.transform.position.z + 3);
		if(selectFloorGameObject == null)
		{
			// Setting subMenuBool here blocks Update input during the one-second zoom, before
			// subMenuFunction opens the buttons.
			subMenuBool = true;
			iTween.MoveTo(mainCameraGameObject,iTween.Hash("z",-9-maxSize , "easeType","easeOutQuad", "delay", 0f, "time",1f,"isLocal", true, "oncompletetarget", gameObject, "oncomplete", "subMenuFunction", "oncompleteparams",goodsGameObject));
		}
		else
		{
			iTween.MoveTo(mainCameraGameObject,iTween.Hash("z",-9-maxSize , "easeType","easeOutQuad", "delay", 0f, "time",1f,"isLocal", true));
		}
    }

	//アイテム削除
	private void deleteGoodsFunction(GameObject go)
	{
		// Blanks the object's slot instead of removing it, so other slot indices stay the same;
		// for example, "a+b+c" with index 1 becomes "a++c". The key must be in the dictionary and
		// the index must fall inside the split list.
		string[] splitArray = go.name.Split(char.Parse("="));
		string[] goodsArray = Singleton.goodsPositionDictionary[splitArray[0]].GetDecrypted().Split(char.Parse("+"));
		goodsArray[int.Parse(splitArray[1])] = string.Empty;

		string resultString = string.Empty;
		for(int i = 0; i < goodsArray.Length; i++)
		{
			resultString += goodsArray[i];
			if(i != goodsArray.Length-1 && goodsArray.Length != 0)
			{
				resultString += "+";
			}
		}
		Singleton.goodsPositionDictionary[splitArray[0]] = resultString;
		// Destroy takes effect at the end of the frame, but the slot is already blank, so the
		// recolour below no longer counts the item.
		Destroy(go);
		// Clears any error left by the item, then repaints all cells from the remaining slots.
		errorGoodsBool = false;
		checkGoodsPositionFunction();
	}

	//土地購入
	private void initBuyLandFunction()
	{
		foreach(Transform child in goodsPanelGameObject.transform.Find("grid")) 
		{
   
		}

		// For each owned plot, adds its bought tile plus a buy tile for each of the four
		// neighbours that lies inside the field. Worked example: owned "2,0" offers "1,0" and
		// "2,1", while x 3 and y -1 fall outside.
		for(int i = 0; i < Singleton.haveLandList.Count; i++)
		{
			string[] splitArray = Singleton.haveLandList[i].Split(char.Parse(","));
			addBuyLandFunction(int.Parse(splitArray[0]),int.Parse(splitArray[1]),true);
			if(int.Parse(splitArray[0])+1 <= (gridTotalX-1)/2f)
            {
				addBuyLandFunction(int.Parse(splitArray[0])+1,int.Parse(splitArray[1]));
			}
			if(int.Parse(splitArray[0])-1 >= -1*((gridTotalX-1)/2f))
            {
				addBuyLandFunction(int.Parse(splitArray[0])-1,int.Parse(splitArray[1]));
			}
			if(int.Parse(splitArray[1])+1 < gridTotalY)
            {
				addBuyLandFunction(int.Parse(splitArray[0]),int.Parse(splitArray[1])+1);
			}
			if(int.Parse(splitArray[1])-1 >= 0)
            {
				addBuyLandFunction(int.Parse(splitArray[0]),int.Parse(splitArray[1])-1);
			}
		}
		
		
	}
	//個別土地追加
	private void addBuyLandFunction(int x, int y, bool bought = false)
	{
		// A buy tile is added only where no tile of that name exists, while a bought tile replaces
		// any existing tile of its name. So an owned plot wins over a buy offer whatever the order
		// of haveLandList, and each call rebuilds every bought tile.
		string key = x + "," + y;
		bool existsFlag = false;
		foreach(Transform child in goodsPanelGameObject.transform.Find("grid")) 
		{
			if(child.name == key && !bought)
			{
				existsFlag = true;
			}
		}

		if(!existsFlag)
		{
			
			// Destroy is deferred to the end of the frame, so the old tile still sits under "grid"
			// until then.
			if(goodsPanelGameObject.transform.Find("grid").Find(key) != null)
			{
				//同じのあったらは消す
				Destroy(goodsPanelGameObject.transform.Find("grid").Find(key).gameObject);
			}


			GameObject createImageGameObject;
			if(bought)
			{
				createImageGameObject = Instantiate(Resources.Load("Prefabs/GoodsScene/goodsGridBoughtSet")) as GameObject;
			}
			else
			{
				createImageGameObject = Instantiate(Resources.Load("Prefabs/GoodsScene/goodsGridBuySet")) as GameObject;
			}
			// Each tile covers one whole plot (8 by 8) at (x*8, 0, 16 - y*8); for example, plot
			// "1,2" sits at (8, 0, 0).
			createImageGameObject.transform.localScale = new Vector3(gridSingleX,1,gridSingleY);
			createImageGameObject.transform.parent = goodsPanelGameObject.transform.Find("grid");
			createImageGameObject.transform.localPosition = new Vector3(x*gridSingleX , 0 ,16-y*gridSingleY);
			createImageGameObject.name = key;

		}
		
	}

	//オブジェクトタップ時の処理
	private void subMenuFunction(GameObject go)
	{
		// Runs when a placed item is tapped or a new item's zoom ends. It shows the delete and
		// rotate buttons, swaps the item for a floating copy that becomes the selected item, and
		// places the buttons over it on the canvas.
		cameraAxisGameObject.transform.position = new Vector3(go.transform.position.x , cameraAxisGameObject.transform.position.y , go.transform.position.z + 3);
		rotateCameraButtonGameObject.SetActive(false);

		subMenuButtonSetGameObject.SetActive(true);
		subMenuCloseButtonGameObject.SetActive(true);
		//タップ時のポジションにほかわん呼び出してアニメさせる

		subMenuButtonSetGameObject.transform.Find("deleteButton").localScale = new Vector3(0,0,0);
		subMenuButtonSetGameObject.transform.Find("rotateButton").localScale = new Vector3(0,0,0);

		iTween.ScaleTo(subMenuButtonSetGameObject.transform.Find("deleteButton").gameObject,iTween.Hash("x",1, "y",1, "z",1, "easeType","easeOutBack", "delay", 0.1f, "time",0.2f,"isLocal", true));
		iTween.ScaleTo(subMenuButtonSetGameObject.transform.Find("rotateButton").gameObject,iTween.Hash("x",1, "y",1, "z",1, "easeType","easeOutBack", "delay", 0f, "time",0.2f,"isLocal", true));



		string[] splitArray = go.name.Split(char.Parse("="));
		// The copy is spawned before the original is deleted, so deleteGoodsFunction blanks the
		// original's slot. The copy keeps the same "key=index" name and gets a slot again only
		// when it is dragged onto a cell.
		addListGoodsFunction(int.Parse(splitArray[1]), splitArray[0],go);
		deleteGoodsFunction(go);

		//Vector2に変換
		Vector2 resultVector2 = Vector2.zero;
		Camera uiCamera = uiCameraGameObject.GetComponent<Camera>();
		Camera mainCamera = mainCameraGameObject.GetComponent<Camera>();
		RectTransform rt = canvas.GetComponent<RectTransform>();
		// Projects the copy's world position through the main camera to the screen, then into
		// canvas-local units through the UI camera, and raises it by 32.
		Vector2 screenpos = RectTransformUtility.WorldToScreenPoint(mainCamera, addListGoodsGameObject.transform.position);
		RectTransformUtility.ScreenPointToLocalPointInRectangle(rt,screenpos,uiCamera,out resultVector2);
		float resultX = resultVector2.x;
		float resultY = resultVector2.y + 32;

		// Clamps the button set: y stays between -(106 + 480) * 1.5 = -879 and 106 * 1.5 = 159,
		// and x within ±(960 - 60) / 2 = ±450.
		if(resultY > (32 + 34 + 32 + 8)*3f/2f)
		{
			resultY = (32 + 34 + 32 + 8)*3f/2f;
		}
		else if(resultY < -1*(32 + 34 + 32 + 8+480)*3f/2f)
		{
			resultY = -1*(32 + 34 + 32 + 8+480)*3f/2f;
		}

		if(resultX > (1920f/2f-12-48)/2f)
		{
			resultX = (1920f/2f-12-48)/2f;
		}
		else if(resultX < -1*(1920f/2f-12-48)/2f)
		{
			resultX = -1*(1920f/2f-12-48)/2f;
		}
		
		subMenuButtonSetGameObject.GetComponent<RectTransform>().localPosition = new Vector2(resultX,resultY);
	}

	//オブジェクト設置できるか確認、判定
	private void checkGoodsPositionFunction(GameObject floor = null)
	{

		//現在設置してるオブジェクトのグリッドキープ
		if(floor != null)
		{
			// When given a floor tile during a drag, first writes the dragged item's slot as that
			// tile's name plus its rounded yaw, such as "1,0:3,4:90", so the occupancy pass below
			// sees the new spot.
			otherSelectGridGameObjectList = new List<GameObject>();
			nowSelectGridGameObjectList = new List<GameObject>();
			
			string[] splitArray = nowSelectGoodsGameObject.name.Split(char.Parse("="));

			string[] goodsArray = Singleton.goodsPositionDictionary[splitArray[0]].GetDecrypted().Split(char.Parse("+"));
			goodsArray[int.Parse(splitArray[1])] = floor.name + ":" + (Mathf.RoundToInt(nowSelectGoodsGameObject.transform.localEulerAngles.y));
			string resultString = string.Empty;
			for(int i = 0; i < goodsArray.Length; i++)
			{
				resultString += goodsArray[i];
				if(i != goodsArray.Length-1 && goodsArray.Length != 0)
				{
					resultString += "+";
				}
			}
			Singleton.goodsPositionDictionary[splitArray[0]] = resultString;
		}

		//リセット
        foreach(Transform child in goodsPanelGameObject.transform.Find("grid")) 
		{
			// Every cell is first painted blue, meaning free.
			child.GetComponent<MeshRenderer>().materials[0].color = new Color(4/255f,133/255f,178/255f);
		}

		bool errorBool = false;
		//グリッドにオブジェクト設置して色かえる
		foreach(KeyValuePair<string,CodeStage.AntiCheat.ObscuredTypes.ObscuredString> goodsData in Singleton.goodsPositionDictionary)
		{
			string[] goodsArray = goodsData.Value.GetDecrypted().Split(char.Parse("+"));
			for(int i = 0; i < goodsArray.Length; i++)
			{
				if(goodsArray[i] != string.Empty)
				{
					// nowSelectFlag marks the slot that belongs to the dragged item. Its cells go
					// to nowSelectGridGameObjectList and all other items' cells go to
					// otherSelectGridGameObjectList.
					bool nowSelectFlag = false;
					if(floor != null)
					{
						string[] splitArray = nowSelectGoodsGameObject.name.Split(char.Parse("="));

						if(goodsData.Key == splitArray[0] && i == int.Parse(splitArray[1]))
						{
							nowSelectFlag = true;
						}
					}
					
					//sizeGet
					Singleton.GoodsClass goodsArrayData = JsonUtility.FromJson<Singleton.GoodsClass>(ScriptLocalization.Get("shop_goods/param/"+goodsData.Key));
					string[] sizeArray = goodsArrayData.size.Split(char.Parse(","));

					string[] goodsData2Array = goodsArray[i].Split(char.Parse(":"));

					int maxX = 0;
					int maxZ = 0;
					// Rotation swaps footprint width and depth, so at 90 and 270 degrees size z
					// runs along x.
					if(int.Parse(goodsData2Array[2]) == 90 || int.Parse(goodsData2Array[2]) == 270)
					{
						maxX = int.Parse(sizeArray[2]);
						maxZ = int.Parse(sizeArray[0]);
					}
					else
					{
						maxX = int.Parse(sizeArray[0]);
						maxZ = int.Parse(sizeArray[2]);
					}
					
					string[] positionArray = goodsData2Array[0].Split(char.Parse(","));
					string[] towardArray = goodsData2Array[1].Split(char.Parse(","));

					int potisionX = int.Parse(positionArray[0]);
					int potisionZ = int.Parse(positionArray[1]);

					int offsetX = int.Parse(towardArray[0]);//レンダー位置決定のズレX
					int offsetZ = int.Parse(towardArray[1]);//レンダー位置決定のズレZ

					int nowPositionX = potisionX;
					int nowPositionZ = potisionZ;

					int nowOffsetX = offsetX;
					int nowOffsetZ = offsetZ;
					// Walks back from the anchor cell by x and y cells, and a negative cell index
					// wraps into the previous plot. Worked example: anchor "1,0:1,3" with width 3
					// gives offset -1 at x = 2, so plot x drops by ceil(1/8) = 1 and cell x
					// becomes 8 + (-1 % 8) = 7, giving key "0,0:7,3". An offset of -8 leaves
					// remainder 0 and is set back to cell 0, one plot earlier.
					for(int x = 0; x < maxX; x++)
                	{
						int nowOffsetX2 = nowOffsetX-x;
						int nowPositionX2 = nowPositionX;
						if(nowOffsetX2 < 0)
                    	{
							nowPositionX2 -= Mathf.CeilToInt((-1)*((float)nowOffsetX2/(float)gridSingleX));
							nowOffsetX2 = gridSingleX+nowOffsetX2%gridSingleX;
							if(nowOffsetX2 == gridSingleX)
							{
								nowOffsetX2 = 0;
							}
						}
						for(int y = 0; y < maxZ; y++)
                    	{
							int nowOffsetZ2 = nowOffsetZ-y;
							int nowPositionZ2 = nowPositionZ;
							if(nowOffsetZ2 < 0)
                        	{
								nowPositionZ2 -= Mathf.CeilToInt((-1)*((float)nowOffsetZ2/(float)gridSingleY));
								nowOffsetZ2 = gridSingleY+nowOffsetZ2%gridSingleY;
								if(nowOffsetZ2 == gridSingleY)
								{
									nowOffsetZ2 = 0;
								}
							}

							string key = nowPositionX2 + "," + nowPositionZ2 + ":" + nowOffsetX2 + "," + nowOffsetZ2;
							// Occupied cells turn green. A missing key means the cell is not on an
							// owned plot, which counts as an error only for the dragged item.
							if(goodsPanelGameObject.transform.Find("grid").Find(key) != null){
								goodsPanelGameObject.transform.Find("grid").Find(key).GetComponent<MeshRenderer>().materials[0].color = new Color(132/255f,199/255f,115/255f);
								if(floor != null)
								{
									if(nowSelectFlag)
									{
										nowSelectGridGameObjectList.Add(goodsPanelGameObject.transform.Find("grid").Find(key).gameObject);
									}
									else
									{
										otherSelectGridGameObjectList.Add(goodsPanelGameObject.transform.Find("grid").Find(key).gameObject);
									}
								}
							}
							else{
								if(nowSelectFlag)
								{
									errorBool = true;
								}
							}
							
						}
					}
					
				}
			}			
		}

		if(floor != null)
		{
			//重複判定エラー処理
			for(int i = 0; i < nowSelectGridGameObjectList.Count; i++)
			{
				// Any cell shared by the dragged item and another item is an overlap error.
				if(otherSelectGridGameObjectList.Contains( nowSelectGridGameObjectList[i]  ))
				{
					errorBool = true;
				}
			}

			//エラー処理
			if(errorBool)
			{
				errorGoodsBool = true;
				for(int i = 0; i < nowSelectGridGameObjectList.Count; i++)
				{
					nowSelectGridGameObjectList[i].GetComponent<MeshRenderer>().materials[0].color = new Color(1,129/255f,90/255f);
				}
				Renderer[] renders = nowSelectGoodsGameObject.GetComponentsInChildren<Renderer>() ;
				foreach(Renderer render in renders)
				{
					foreach(Material mat in render.materials)
					{
						mat.SetOverrideTag("RenderType", "Transparent");

						mat.SetInt("_SrcBlend", (int)UnityEngine.Rendering.BlendMode.One);
						mat.SetInt("_DstBlend", (int)UnityEngine.Rendering.BlendMode.One);
						mat.SetInt("_ZWrite", 0);
						mat.DisableKeyword("_ALPHATEST_ON");
						mat.DisableKeyword("_ALPHABLEND_ON");
						mat.EnableKeyword("_ALPHAPREMULTIPLY_ON");
						mat.renderQueue = 3000;
						mat.color = new Color(mat.color.r, mat.color.g, mat.color.b,100/255f);
					}
				}
				
			}
			else
			{
				// A valid spot restores opaque settings: One/Zero blending, depth writes on, no
				// alpha keywords, renderQueue -1 so the shader's own queue applies, and full
				// alpha.
				errorGoodsBool = false;

				Renderer[] renders = nowSelectGoodsGameObject.GetComponentsInChildren<Renderer>() ;
				foreach(Renderer render in renders)
				{
					foreach(Material mat in render.materials)
					{
						mat.SetOverrideTag("RenderType", string.Empty);

						mat.SetInt("_SrcBlend", (int)UnityEngine.Rendering.BlendMode.One);
						mat.SetInt("_DstBlend", (int)UnityEngine.Rendering.BlendMode.Zero);
						mat.SetInt("_ZWrite", 1);
						mat.DisableKeyword("_ALPHATEST_ON");
						mat.DisableKeyword("_ALPHABLEND_ON");
						mat.DisableKeyword("_ALPHAPREMULTIPLY_ON");
						mat.renderQueue = -1;
						mat.color = new Color(mat.color.r, mat.color.g, mat.color.b,255/255f);
					}
				}
			}
		}
	}

	///　クリックしたときに呼び出される関数
	// Button Callback
	public void resetButtonCallback()
	{

		// Clears every placed item. Each child under "goods" goes through deleteGoodsFunction,
		// which blanks its slot, and because Destroy is deferred the loop still visits every
		// child. Both counters are then zeroed and the shop mode is set to "goods".
		AudioManager.Instance.PlaySE("click_1");

		//リセットボタン
		foreach(Transform child in goodsPanelGameObject.transform.Find("goods")) 
		{
			nowGoodsNumber -= 1;
			deleteGoodsFunction(child.gameObject);
		}
		nowGoodsNumber = 0;
		nowObjectNumber = 0;
		changeHavePanelFunction(1);
	}

	public void menuButtonCallback()
	{
		// The shop is refused only when both caps are reached; one free cap is enough to open it.
		if(nowGoodsNumber >= Singleton.maxGoodsInt && nowObjectNumber >= Singleton.maxObjectInt)
		{
			//エラー処理
			AudioManager.Instance.PlaySE("bad");
			
			// The error shake widens the button and both counter labels to 1.1 and back twice over
			// 0.4 s, and the last step calls errorShakeEndFunction.
			iTween.ScaleTo(menuButtonGameObject,iTween.Hash("x",1.1f, "easeType","easeOutQuad", "delay", 0f, "time",0.1f,"isLocal", true));
			iTween.ScaleTo(menuButtonGameObject,iTween.Hash("x",1, "easeType","easeOutQuad", "delay", 0.1f, "time",0.1f,"isLocal", true));
			iTween.ScaleTo(menuButtonGameObject,iTween.Hash("x",1.1f, "easeType","easeOutQuad", "delay", 0.2f, "time",0.1f,"isLocal", true));
			iTween.ScaleTo(menuButtonGameObject,iTween.Hash("x",1,  "easeType","easeOutQuad", "delay", 0.3f, "time",0.1f,"isLocal", true, "oncompletetarget", gameObject, "oncomplete", "errorShakeEndFunction"));

			iTween.ScaleTo(havePanelGameObject.transform.Find("numberTextMesh").gameObject,iTween.Hash("x",1.1f, "easeType","easeOutQuad", "delay", 0f, "time",0.1f,"isLocal", true));
			iTween.ScaleTo(havePanelGameObject.transform.Find("numberTextMesh").gameObject ,iTween.Hash("x",1, "easeType","easeOutQuad", "delay", 0.1f, "time",0.1f,"isLocal", true));
			iTween.ScaleTo(havePanelGameObject.transform.Find("numberTextMesh").gameObject,iTween.Hash("x",1.1f, "easeType","easeOutQuad", "delay", 0.2f, "time",0.1f,"isLocal", true));
			iTween.ScaleTo(havePanelGameObject.transform.Find("numberTextMesh").gameObject,iTween.Hash("x",1,  "easeType","easeOutQuad", "delay", 0.3f, "time",0.1f,"isLocal", true));

			iTween.ScaleTo(havePanelGameObject.transform.Find("numberObjectTextMesh").gameObject,iTween.Hash("x",1.1f, "easeType","easeOutQuad", "delay", 0f, "time",0.1f,"isLocal", true));
			iTween.ScaleTo(havePanelGameObject.transform.Find("numberObjectTextMesh").gameObject ,iTween.Hash("x",1, "easeType","easeOutQuad", "delay", 0.1f, "time",0.1f,"isLocal", true));
			iTween.ScaleTo(havePanelGameObject.transform.Find("numberObjectTextMesh").gameObject,iTween.Hash("x",1.1f, "easeType","easeOutQuad", "delay", 0.2f, "time",0.1f,"isLocal", true));
			iTween.ScaleTo(havePanelGameObject.transform.Find("numberObjectTextMesh").gameObject,iTween.Hash("x",1,  "easeType","easeOutQuad", "delay", 0.3f, "time",0.1f,"isLocal", true));


		}
		else
		{
			AudioManager.Instance.PlaySE("click_1");
			// An empty shop mode, as left by prevButtonCallback, falls back to "goods".
			if(Singleton.shopModeString == string.Empty)
			{
				Singleton.shopModeString = "goods";
			}
			contentsLoadPanelGameObject.SetActive(true);
			FadeManager.Instance.LoadAsyncLevel("UI_shop");
			contentsLoadPanelGameObject.GetComponent<AwaBackground>().fadeInFunction();
		}
	}
	public void prevButtonCallback()
	{
		AudioManager.Instance.PlaySE("click_1");
		// Clears the shop tab choice before fading back to IndexScene.
		Singleton.shopModeString = string.Empty;
		contentsLoadPanelGameObject.SetActive(true);
		FadeManager.Instance.LoadAsyncLevel("IndexScene");
		contentsLoadPanelGameObject.GetComponent<AwaBackground>().fadeInFunction();
	}

	public void rotateButtonCallback()
	{
		// Turns the selected item 90 degrees. Rounding keeps the yaw a whole number, so the
		// 0/90/180/270 checks elsewhere still match after Unity reads the angle back in the 0–360
		// range.
		AudioManager.Instance.PlaySE("click_1");
		//Menu内の回転ボタン
		nowSelectGoodsGameObject.transform.localEulerAngles = new Vector3(0, Mathf.RoundToInt(nowSelectGoodsGameObject.transform.localEulerAngles.y + 90) , 0);
		
	}

	//deleteボタン=売却もここ
	private void popHaveNumberFunction()
	{
		//設置アイテム所持分ポップ
		Singleton.GoodsClass goodsArrayData = JsonUtility.FromJson<Singleton.GoodsClass>(ScriptLocalization.Get("shop_goods/param/"+nowSelectGoodsGameObject.name.Split(char.Parse("="))[0]));
		// Lowers the counter chosen by the selected item's capacity (0 means objects), then
		// refreshes the labels and the shop tab. A selected item is required.
		if(goodsArrayData.capacity == 0)
		{
			nowObjectNumber -= 1;
		}
		else
		{
			nowGoodsNumber -= 1;

		}
		changeHavePanelFunction(goodsArrayData.capacity);
	}
	public void deleteButtonCallback()
	{
		// Closes the submenu and brings back the camera-rotate button. It then lowers the counter
		// and deletes the selected floating item along with its slot.
		AudioManager.Instance.PlaySE("click_1");
		subMenuBool = false;
		subMenuButtonSetGameObject.SetActive(false);
		subMenuCloseButtonGameObject.SetActive(false);

		errorGoodsBool = false;
		rotateCameraButtonGameObject.SetActive(true);

		//売却
		popHaveNumberFunction();
		deleteGoodsFunction(nowSelectGoodsGameObject);
		checkGoodsPositionFunction();
	}

	public void buyLandButtonCallback()
	{
		// Plot price grows with the number of plots already owned: with 3 plots and a default
		// price of 100, the next one costs 300. The label in Update uses the same formula and must
		// stay in step with it.
		int price = Singleton.haveLandList.Count*Singleton.defaultGroundPrice;
		if(Singleton.haveFishDictionary["fish"] >= price)
		{
			AudioManager.Instance.PlaySE("coin");
			// The selected tile's name is the plot key. It is saved as owned before the tiles are
			// rebuilt, so initBuyLandFunction adds a bought tile there and buy offers around it.
			Singleton.haveLandList.Add(nowSelectBuyLandGameObject.name);
			Singleton.saveHaveLandFunction();
			Destroy(nowSelectBuyLandGameObject);
			initBuyLandFunction();

			// Takes the price from the fish balance and saves it separately from the land list.
			Singleton.haveFishDictionary["fish"] -= price;
			Singleton.saveHaveFishFunction();

			// Hides the cursor and slides the now-disabled buy button down to y -192 until Update
			// picks another plot.
			cursorImageGameObject.SetActive(false);
			buyLandButtonGameObject.GetComponent<Button>().interactable = false;
			iTween.MoveTo(buyLandButtonGameObject, iTween.Hash("y",-192, "easeType","easeOutQuad", "delay", 0f, "time",0.2f,"isLocal", true));

			// Runs the "get_plaza" achievement check after each purchase.
			Singleton.checkAchieveFunction("get_plaza");


		}
		else
		{
			// When there is not enough fish, the button and money panel shake the same way as in
			// menuButtonCallback.
			AudioManager.Instance.PlaySE("bad");
			iTween.ScaleTo(buyLandButtonGameObject, iTween.Hash("x",1.1f, "easeType","easeOutQuad", "delay", 0f, "time",0.1f,"isLocal", true));
			iTween.ScaleTo(buyLandButtonGameObject ,iTween.Hash("x",1, "easeType","easeOutQuad", "delay", 0.1f, "time",0.1f,"isLocal", true));
			iTween.ScaleTo(buyLandButtonGameObject ,iTween.Hash("x",1.1f, "easeType","easeOutQuad", "delay", 0.2f, "time",0.1f,"isLocal", true));
			iTween.ScaleTo(buyLandButtonGameObject ,iTween.Hash("x",1,  "easeType","easeOutQuad", "delay", 0.3f, "time",0.1f,"isLocal", true, "oncompletetarget", gameObject, "oncomplete", "errorShakeEndFunction"));

			iTween.ScaleTo(moneySetPanelGameObject, iTween.Hash("x",1.1f, "easeType","easeOutQuad", "delay", 0f, "time",0.1f,"isLocal", true));
			iTween.ScaleTo(moneySetPanelGameObject ,iTween.Hash("x",1, "easeType","easeOutQuad", "delay", 0.1f, "time",0.1f,"isLocal", true));
			iTween.ScaleTo(moneySetPanelGameObject ,iTween.Hash("x",1.1f, "easeType","easeOutQuad", "delay", 0.2f, "time",0.1f,"isLocal", true));
			iTween.ScaleTo(moneySetPanelGameObject ,iTween.Hash("x",1, "easeType","easeOutQuad", "delay", 0.3f, "time",0.1f,"isLocal", true));
		}


	}


	void Update()
	{


		//Isゲームタッチの中にUIタッチの判定が入っている
		//ゲーム内の普通のタッチ１指判定

		if (Input.touchCount > 0)
        {
			Touch touch = Input.GetTouch(0);
			// タッチを開始
			if (touch.phase == TouchPhase.Began || touch.phase == TouchPhase.Moved)
			{
				Vector3 touchPos = mainCameraGameObject.GetComponent<Camera>().ScreenToViewportPoint(touch.position);
				float padding = xPanelGameObject.GetComponent<RectTransform>().anchorMin.x;
				float paddingMax = 1 - xPanelGameObject.GetComponent<RectTransform>().anchorMax.x;
				float paddingY = xPanelGameObject.GetComponent<RectTransform>().anchorMin.y;
				float paddingMaxY = 1 - xPanelGameObject.GetComponent<RectTransform>().anchorMax.y;
				// Because && binds tighter than ||, this tests two zones. The first is a bottom
				// band below 135/1080 of the height, within 104/1920 of either side. The second is
				// a top band above (1080 - 138.65)/1080, within 44/1920 of either side. Both are
				// inset by xPanelGameObject's anchor margins.
				if((touchPos.x < (240-32f)/2/1920 + padding || touchPos.x > (1920-((240-32f)/2))/1920 - paddingMax) && touchPos.y < 135f/1080 + paddingY ||
				(touchPos.x < (120-32f)/2/1920 + padding || touchPos.x > (1920-((120-32f)/2))/1920 - paddingMax) && touchPos.y > (1080-(106.65f+32f))/1080 - paddingMaxY)
				{
					touchUiBool = true;
					return;
				}
			}
			else if(touch.phase == TouchPhase.Ended || touch.phase == TouchPhase.Canceled)
			{
				touchUiBool = false;
			}
		}

		if(touchUiBool)
		{
			return;
		}

		if(subMenuBool)
		{
			return;
		}


		//アイテム設置のところに落ちた時
        if (Input.GetMouseButton(0))
        {
			// While the pointer is held, a hit on a Grid-layer tile selects a plot to buy.
			int layerMask = LayerMask.NameToLayer("Grid");
			layerMask = 1 << layerMask;

			Ray ray = Camera.main.ScreenPointToRay( Input.mousePosition );
			RaycastHit hit;
			if( Physics.Raycast( ray, out hit, Mathf.Infinity,layerMask ) ) {

				buyLandButtonGameObject.GetComponent<Button>().interactable = true;
				// Shows the buy button at y -100 with the price of the next plot, using the same
				// formula as buyLandButtonCallback.
				iTween.MoveTo(buyLandButtonGameObject, iTween.Hash("y",-100, "easeType","easeOutQuad", "delay", 0f, "time",0.2f,"isLocal", true));


				buyLandButtonGameObject.transform.Find("priceTextMesh").GetComponent<TextMeshProUGUI>().text = (Singleton.haveLandList.Count*Singleton.defaultGroundPrice).ToString();

				

				Vector2 resultVector2 = Vector2.zero;
				Camera uiCamera = uiCameraGameObject.GetComponent<Camera>();
				Camera mainCamera = mainCameraGameObject.GetComponent<Camera>();
				RectTransform rt = canvas.GetComponent<RectTransform>();
				Vector2 screenpos = RectTransformUtility.WorldToScreenPoint(mainCamera, hit.collider.gameObject.transform.position);
				RectTransformUtility.ScreenPointToLocalPointInRectangle(rt,screenpos,uiCamera,out resultVector2);
				float resultX = resultVector2.x;
				float resultY = resultVector2.y + 28;
				// The cursor jumps to the tile's canvas position, 28 units higher, only when a
				// different tile is hit.
				if(nowSelectBuyLandGameObject != hit.collider.gameObject)
				{
					cursorImageGameObject.SetActive(true);
					cursorImageGameObject.GetComponent<RectTransform>().localPosition = new Vector2(resultX,resultY);
				}

				nowSelectBuyLandGameObject = hit.collider.gameObject;
			}
			else {
				// 当たらなかった時の処理
			}

		}

        //タッチした瞬間
		//タッチ時
        if (Input.GetMouseButtonDown(0))
        {
			// A press on an item selects it, stops its bobbing and records the press position.
			// Setting modeString to "moveObject" keeps the camera code at the end of Update from
			// running for this press.
			int layerMask = LayerMask.NameToLayer("Goods");
			layerMask = 1 << layerMask;

			Ray ray = Camera.main.ScreenPointToRay( Input.mousePosition );
			RaycastHit hit;
			if( Physics.Raycast( ray, out hit, Mathf.Infinity,layerMask ) ) 
			{
				modeString = "moveObject";
				//当たった時の処理

				//同じトップか判定
				if(nowSelectGoodsGameObject == hit.collider.gameObject && subMenuBool)
				{
					sameTopGoodsBool = true;
				}
				else
				{
					sameTopGoodsBool = false;
				}

				nowSelectGoodsGameObject = hit.collider.gameObject;
				iTween.Stop(nowSelectGoodsGameObject,"move");
				tapGoodsBool = true;

				// Worked example: on a 1920 by 1080 canvas, viewport (0.75, 0.5) becomes (480, 0).
				Vector3 mousePos = mainCameraGameObject.GetComponent<Camera>().ScreenToViewportPoint(Input.mousePosition);
				// The press and release positions are converted the same way, from the viewport to
				// canvas units. A tap is a release within 10 units of the press on both axes, and
				// anything further counts as a drag.
				startTouchPositionVector2 = new Vector2(mousePos.x*canvas.GetComponent<RectTransform>().sizeDelta.x - canvas.GetComponent<RectTransform>().sizeDelta.x * 0.5f,mousePos.y*canvas.GetComponent<RectTransform>().sizeDelta.y - canvas.GetComponent<RectTransform>().sizeDelta.y * 0.5f);
			}
			else 
			{
				// 当たらなかった時の処理
			}
		}
		
		if (Input.GetMouseButtonUp(0))
        {
			int layerMask = LayerMask.NameToLayer("Goods");
			layerMask = 1 << layerMask;

			Ray ray = Camera.main.ScreenPointToRay( Input.mousePosition );
			// Release ends the press for both item dragging and the camera.
			modeString = "default";

			tapGoodsBool = false;

			
			if(!subMenuBool)
			{
				RaycastHit hit;

				//一番上選んでたら特定
				if(nowSelectGoodsGameObject != null && nowSelectGoodsGameObject == addListGoodsGameObject)
				{
					bool existsBool = false;
					string[] splitArray = addListGoodsGameObject.name.Split(char.Parse("="));

					//該当アイテムの配置データ
					foreach(KeyValuePair<string,CodeStage.AntiCheat.ObscuredTypes.ObscuredString> goodsData in Singleton.goodsPositionDictionary)
					{
						if(splitArray[0] == goodsData.Key)
						{
							string[] goodsArray = goodsData.Value.GetDecrypted().Split(char.Parse("+"));
							if(goodsArray[int.Parse(splitArray[1])] != string.Empty)
							{
								existsBool = true;
							}
						}
					}
					if(existsBool)
					{
						addListGoodsGameObject = null;
						iTween.Stop(nowSelectGoodsGameObject,"move");
					}
				}
				
				//設置場所選択前になんか出てる時
				if(!addListGoodsMoveBool && addListGoodsGameObject != null)
				{
					iTween.Stop(addListGoodsGameObject,"move");
					addListGoodsGameObject.transform.position = new Vector3(addListGoodsGameObject.transform.position.x , cameraAxisGameObject.transform.position.y + 3 , addListGoodsGameObject.transform.position.z);
					iTween.MoveTo(addListGoodsGameObject,iTween.Hash("y",cameraAxisGameObject.transform.position.y+3.5f , "easeType","easeInOutQuad", "delay", 0.01f, "time",1f,"isLocal", false,"loopType","pingPong"));
				}

				if(!sameTopGoodsBool)//違うトップのオブジェクトタッチ時
				{
					//追加されたばかりのオブジェクトタップ時にクリックと判断してサブメニュー出す判定
					Vector3 mousePos = mainCameraGameObject.GetComponent<Camera>().ScreenToViewportPoint(Input.mousePosition);
					Vector2 endTouchPositionVector2 = new Vector2(mousePos.x*canvas.GetComponent<RectTransform>().sizeDelta.x - canvas.GetComponent<RectTransform>().sizeDelta.x * 0.5f,mousePos.y*canvas.GetComponent<RectTransform>().sizeDelta.y - canvas.GetComponent<RectTransform>().sizeDelta.y * 0.5f);
					// A release within 10 canvas units of the press on both axes, over an item,
					// counts as a tap and opens that item's submenu.
					if(startTouchPositionVector2.x + 10 > endTouchPositionVector2.x && startTouchPositionVector2.x - 10 < endTouchPositionVector2.x && 
					startTouchPositionVector2.y + 10 > endTouchPositionVector2.y && startTouchPositionVector2.y - 10 < endTouchPositionVector2.y)
					{
						if(Physics.Raycast( ray, out hit, Mathf.Infinity,layerMask ) )
						{
							subMenuBool = true;
							subMenuFunction(hit.collider.gameObject);
						}
					}
				}

				//サブメニュー出さないタイミングで２重に呼ばれてるから
				if(!subMenuBool)
				{
					// A release on an invalid spot removes the dragged item and lowers its
					// counter. Otherwise, once no floating new item remains, the selected item
					// drops from the drag height of 1.5 to 0.5.
					if(errorGoodsBool)
					{
						popHaveNumberFunction();
						deleteGoodsFunction(nowSelectGoodsGameObject);
					}
					else
					{
						if(addListGoodsMoveBool || addListGoodsGameObject == null)
						{
							if(nowSelectGoodsGameObject != null)
							{
								nowSelectGoodsGameObject.transform.localPosition = new Vector3(nowSelectGoodsGameObject.transform.localPosition.x , 0.5f , nowSelectGoodsGameObject.transform.localPosition.z);
							}
						}
						
					}
				}

				// Positions are saved on every release outside the submenu, after the changes
				// above.
				Singleton.saveGoodsPositionFunction();
			}
			else
			{
				sameTopGoodsBool = false;
			}

		}

		if (Input.GetMouseButton(0))
        {
			// While the pointer is held, hits on Floor-layer tiles drive item dragging.
			int layerMask = LayerMask.NameToLayer("Floor");
			layerMask = 1 << layerMask;

			Ray ray = Camera.main.ScreenPointToRay( Input.mousePosition );
			RaycastHit hit;
			
			if( Physics.Raycast( ray, out hit, Mathf.Infinity,layerMask ) ) {
				if(tapGoodsBool)
				{
					//移動時トップをグリッドに合わせて移動
					Vector3 mousePos = mainCameraGameObject.GetComponent<Camera>().ScreenToViewportPoint(Input.mousePosition);
					Vector2 endTouchPositionVector2 = new Vector2(mousePos.x*canvas.GetComponent<RectTransform>().sizeDelta.x - canvas.GetComponent<RectTransform>().sizeDelta.x * 0.5f,mousePos.y*canvas.GetComponent<RectTransform>().sizeDelta.y - canvas.GetComponent<RectTransform>().sizeDelta.y * 0.5f);
					// Only a move beyond 10 canvas units from the press on either axis counts as a
					// drag, so a tap never moves the item.
					if(startTouchPositionVector2.x + 10 < endTouchPositionVector2.x || startTouchPositionVector2.x - 10 > endTouchPositionVector2.x || 
					startTouchPositionVector2.y + 10 < endTouchPositionVector2.y || startTouchPositionVector2.y - 10 > endTouchPositionVector2.y)
					{
						errorGoodsBool = false;
						Singleton.GoodsClass goodsArrayData = JsonUtility.FromJson<Singleton.GoodsClass>(ScriptLocalization.Get("shop_goods/param/"+nowSelectGoodsGameObject.name.Split(char.Parse("="))[0]));

						string[] sizeArray = goodsArrayData.size.Split(char.Parse(","));

						// Snaps the item with the same centre offset as addGoodsFunction, lifted
						// to 1.5 above the tile while dragging. The slot is then rewritten and
						// checked against the hit tile.
						if(Mathf.RoundToInt(nowSelectGoodsGameObject.transform.localEulerAngles.y) == 0 || Mathf.RoundToInt(nowSelectGoodsGameObject.transform.localEulerAngles.y) == 180)
						{
							nowSelectGoodsGameObject.transform.localPosition = 
							new Vector3(hit.collider.gameObject.transform.localPosition.x - ((float.Parse(sizeArray[0])/2)-0.5f) ,
							hit.collider.gameObject.transform.localPosition.y+1.5f , 
							hit.collider.gameObject.transform.localPosition.z + ((float.Parse(sizeArray[2])/2)-0.5f));
						}
						else if(Mathf.RoundToInt(nowSelectGoodsGameObject.transform.localEulerAngles.y) == 90 || Mathf.RoundToInt(nowSelectGoodsGameObject.transform.localEulerAngles.y) == 270)
						{
							nowSelectGoodsGameObject.transform.localPosition = 
							new Vector3(hit.collider.gameObject.transform.localPosition.x - ((float.Parse(sizeArray[2])/2)-0.5f) ,
							hit.collider.gameObject.transform.localPosition.y+1.5f , 
							hit.collider.gameObject.transform.localPosition.z + ((float.Parse(sizeArray[0])/2)-0.5f));
						}
						
						checkGoodsPositionFunction(hit.collider.gameObject);
					}

					//端寄ったら平行移動

					Vector3 viewPos = Camera.main.ScreenToViewportPoint(mousePos);
					
					float x = cameraAxisGameObject.transform.localPosition.x;
					float y = cameraAxisGameObject.transform.localPosition.y;
					float z = cameraAxisGameObject.transform.localPosition.z;

					// The rounded yaw picks which world axes the viewPos thresholds move along.
					// Each threshold moves the camera axis 0.2 per frame, and the four cases are
					// the same mapping turned by 90 degrees each.
					float ratio_y = Mathf.RoundToInt(cameraAxisGameObject.transform.localEulerAngles.y) % 360;

					//y軸の回転に対応して移動先を変更したい
					//y 0時
					if(ratio_y == 0)
					{
						if(viewPos.x < 0.2f)
						{
							x -= 0.2f;
						}
						else if(viewPos.x > 0.8f)
						{
							x += 0.2f;
						}
						if(viewPos.y < 0.1f)
						{
							z -= 0.2f;
						}
						else if(viewPos.y > 0.9f)
						{
							z += 0.2f;
						}
					}
					//90時
					else if(ratio_y == 90)
					{
						if(viewPos.x < 0.2f)
						{
							z += 0.2f;
						}
						else if(viewPos.x > 0.8f)
						{
							z -= 0.2f;
						}
						if(viewPos.y < 0.1f)
						{
							x -= 0.2f;
						}
						else if(viewPos.y > 0.9f)
						{
							x += 0.2f;
						}
					}
					//180時
					else if(ratio_y == 180)
					{
						if(viewPos.x < 0.2f)
						{
							x += 0.2f;
						}
						else if(viewPos.x > 0.8f)
						{
							x -= 0.2f;
						}
						if(viewPos.y < 0.1f)
						{
							z += 0.2f;
						}
						else if(viewPos.y > 0.9f)
						{
							z -= 0.2f;
						}
					}
					//270時
					else if(ratio_y == 270)
					{
						if(viewPos.x < 0.2f)
						{
							z -= 0.2f;
						}
						else if(viewPos.x > 0.8f)
						{
							z += 0.2f;
						}
						if(viewPos.y < 0.1f)
						{
							x += 0.2f;
						}
						else if(viewPos.y > 0.9f)
						{
							x -= 0.2f;
						}
					}

					

					


					cameraAxisGameObject.transform.localPosition = new Vector3(x, y, z);
				}
				

			}
			else
			{
			}

		}

		// A press on an item, or land mode, skips all camera control below.
		if(modeString == "moveObject")
		{
			return;
		}

		if(Singleton.goodsModeString == "land")
		{
			return;
		}

		if(Input.touchCount >= 2)
		{
			//pinchInOut
			
			modeString = "zoomCamera";
			Touch t1 = Input.GetTouch(0);
			Touch t2 = Input.GetTouch(1);

			if(t2.phase == TouchPhase.Began)
			{
				backDist = Vector2.Distance(t1.position, t2.position);
			}
			else if(t1.phase == TouchPhase.Moved && t2.phase == TouchPhase.Moved)
			{
				float dist = Vector2.Distance(t1.position, t2.position);
				// 1920/60 is integer division, giving 32. Worked example: fingers spreading from
				// 320 to 384 px give (320 - 384) / 32 = -2, which moves the camera from z -32 to
				// -30, closer. A step that would leave the -64 to -12 range is not applied and
				// backDist is kept, so the next step is measured from the last applied distance.
				float get_diff = (backDist - dist) / (1920/60);

				if(get_diff != 0){
					Vector3  pos = mainCameraGameObject.transform.localPosition;
					pos.z += get_diff * -1f;
					
					if(pos.z >= -64f && pos.z <= -12f) {
						mainCameraGameObject.transform.localPosition = pos;
						backDist = dist;
					}

				}

				if(cameraAxisGameObject.transform.localEulerAngles.x > 90)
				{
					if(mainCameraGameObject.transform.localPosition.z < -1)
					{
						cameraAxisGameObject.transform.localEulerAngles = new Vector3(0,cameraAxisGameObject.transform.localEulerAngles.y,cameraAxisGameObject.transform.localEulerAngles.z);
					}
				}

			}	
		}
		else
		{

			if (Input.GetMouseButtonDown(0))
			{
				//タッチした瞬間の情報
				startMouseVector3 =  Input.mousePosition;
				startRotateVector3 =  cameraAxisGameObject.transform.localEulerAngles;
				startCameraPositionVector3 = cameraAxisGameObject.transform.localPosition;
			}
			if (Input.GetMouseButton(0))
			{
				//なぞってる時の情報
				Vector3 endMouseVector3 = Input.mousePosition - startMouseVector3;

				// The pan is the pixel delta times 0.15 times camera z over -64, so a closer
				// camera pans less. Worked example: a 100-pixel drag at z -32 moves 100 * 0.15 *
				// 0.5 = 7.5 units.
				if(cameraControllerBool)
				{

					//平行移動
					float x = (startMouseVector3.x-Input.mousePosition.x)*(0.15f * (mainCameraGameObject.transform.localPosition.z/-64));
					float y = (startMouseVector3.y-Input.mousePosition.y)*(0.15f * (mainCameraGameObject.transform.localPosition.z/-64));


					// Uses the same yaw mapping as edge panning, but offsets from the axis
					// position captured at press time.
					float ratio_y = Mathf.RoundToInt(cameraAxisGameObject.transform.localEulerAngles.y) % 360;
					if(ratio_y == 0)
					{
						cameraAxisGameObject.transform.localPosition = new Vector3(startCameraPositionVector3.x+x, startCameraPositionVector3.y, startCameraPositionVector3.z+y);
					}
					else if(ratio_y == 90)
					{
						cameraAxisGameObject.transform.localPosition = new Vector3(startCameraPositionVector3.x+y, startCameraPositionVector3.y, startCameraPositionVector3.z-x);
					}
					else if(ratio_y == 180)
					{
						cameraAxisGameObject.transform.localPosition = new Vector3(startCameraPositionVector3.x-x, startCameraPositionVector3.y, startCameraPositionVector3.z-y);
					}
					else if(ratio_y == 270)
					{
						cameraAxisGameObject.transform.localPosition = new Vector3(startCameraPositionVector3.x-y, startCameraPositionVector3.y, startCameraPositionVector3.z+x);
					}

					// Clamps x to ±20 (5 plots of 8, halved) and z to between panel z - 40 -
					// camZ/2 and panel z - camZ/2 + 12. Despite their names, minZ is the upper
					// limit and maxZ the lower. Worked example: panel z 0 with camera z -32 gives
					// z from -24 to 28.
					float minX = 0 - ((gridTotalX*gridSingleX)/2);
					float maxX = (gridTotalX*gridSingleX)/2;

					float minZ = goodsPanelGameObject.transform.localPosition.z - (mainCameraGameObject.transform.localPosition.z/2)+12;
					float maxZ = goodsPanelGameObject.transform.localPosition.z - (gridTotalY*gridSingleY) - (mainCameraGameObject.transform.localPosition.z/2);

					float trueX = cameraAxisGameObject.transform.localPosition.x;
					float trueY = cameraAxisGameObject.transform.localPosition.y;
					float trueZ = cameraAxisGameObject.transform.localPosition.z;

					if(trueX < minX){trueX = minX;}
					if(trueX > maxX){trueX = maxX;}

					if(trueZ < maxZ){trueZ = maxZ;}
					if(trueZ > minZ){trueZ = minZ;}

					cameraAxisGameObject.transform.localPosition = new Vector3(trueX, trueY, trueZ);


				}

				
				// The 5-pixel threshold is checked after the pan step, so panning starts on the
				// frame after it is crossed.
				if(endMouseVector3.x > 5 || endMouseVector3.x < -5|| endMouseVector3.y > 5 || endMouseVector3.y < -5)
				{
					cameraControllerBool = true;
				}

			}
			if (Input.GetMouseButtonUp(0))
			{
				if(cameraControllerBool)
				{
					cameraControllerBool = false;
				}
			}

			// A single-touch frame clears the pinch mode.
			if(modeString == "zoomCamera")
			{
				modeString = "default";
			}

		}

		

	}

	

	public void cameraRotateButtonCallback()
	{
		AudioManager.Instance.PlaySE("click_1");
		// Turns the view -90 degrees of yaw around the camera axis, keeping pitch and zeroing
		// roll. It clears subMenuBool without hiding the submenu buttons.
		cameraAxisGameObject.transform.localEulerAngles = new Vector3(cameraAxisGameObject.transform.localEulerAngles.x , cameraAxisGameObject.transform.localEulerAngles.y - 90 , 0);

		subMenuBool = false;
	}

	//サブメニュー閉じる
	public void closeSubMenuButtonCallback()
	{
		// Hides the submenu buttons, re-enables the camera-rotate button, and clears subMenuBool
		// so Update input resumes.
		AudioManager.Instance.PlaySE("click_1");
		subMenuBool= false;
		subMenuButtonSetGameObject.SetActive(false);
		subMenuCloseButtonGameObject.SetActive(false);
		rotateCameraButtonGameObject.SetActive(true);

	}

	// 森とか海とか
    private void initGroundFunction()
    {
        // Each ground object starts at a random yaw of 0–359 degrees and then turns forever.
        // iTween RotateBy counts whole turns, so y 1 or -1 is one revolution per cycle. The
        // periods are 240–299 s for the first two objects, 50–54 s for the third and 480–539 s for
        // the fourth, and the first turns the opposite way to the rest.
        groundHikousenGameObject.transform.localEulerAngles = new Vector3(0,Random.Range(0,360),0);
        groundShipGameObject.transform.localEulerAngles = new Vector3(0,Random.Range(0,360),0);
        groundKamomeGameObject.transform.localEulerAngles = new Vector3(0,Random.Range(0,360),0);
        groundCloudGameObject.transform.localEulerAngles = new Vector3(0,Random.Range(0,360),0);
        iTween.RotateBy(groundHikousenGameObject,iTween.Hash("y", 1, "easeType","linear", "delay", 0, "time",240f+Random.Range(0,60),"isLocal", true, "loopType","loop"));
        iTween.RotateBy(groundShipGameObject,iTween.Hash("y", -1, "easeType","linear", "delay", 0, "time",240f+Random.Range(0,60),"isLocal", true, "loopType","loop"));
        iTween.RotateBy(groundKamomeGameObject,iTween.Hash("y", -1, "easeType","linear", "delay", 0, "time",50f+Random.Range(0,5),"isLocal", true, "loopType","loop"));
        iTween.RotateBy(groundCloudGameObject,iTween.Hash("y", -1, "easeType","linear", "delay", 0, "time",480f+Random.Range(0,60),"isLocal", true, "loopType","loop"));
		

    }
}
