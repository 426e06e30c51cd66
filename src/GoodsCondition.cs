/*
 * Hides every object in objList once at start when the current scene is ARScene, GoodsScene or
 * UI_shop, or when the shared hour, season or weather value appears in its delete list.
 */
using System.Collections.Generic;
using UnityEngine;

public class GoodsCondition : MonoBehaviour {

	//カエルの場合はオブジェクト一つなのでリストでなくてよいが、今後同じ特性をもつ可能性もあるのでとりあえずリストに
	public List<GameObject> objList;
	public List<int> deleteTimeInt;
	public List<string> deleteSeasonString;
	public List<string> deleteWeatherString;

	// Use this for initialization
	void Start () {
		// Checked only in Start, so later time or weather changes leave objects as they are.
		if(Singleton.nowSceneString == "ARScene"
			|| Singleton.nowSceneString == "GoodsScene" 　|| Singleton.nowSceneString == "UI_shop" || deleteTimeInt.Contains (Singleton.nowTimeHourInt) || deleteSeasonString.Contains (Singleton.nowSeasonString) || deleteWeatherString.Contains (Singleton.nowWeatherString)) {
			for (int i = 0; i < objList.Count; i++) {
				objList [i].SetActive (false);
			}
		}

	}
	
	// Update is called once per frame
	void Update () {
		
	}
}
