/*
 * Stretches each panel's anchors over the area that GetSafeArea returns, which is the whole
 * screen. Update compares this area to the last one applied and only writes anchors when it
 * differs, including the first frame, since the stored area starts as zero.
 */
using UnityEngine;

public class SetCanvasBounds : MonoBehaviour
{
	// Canvas に適用する
	public RectTransform canvas;

	// Canvas 内でスマホ固有のセーフエリアに一致させるパネル。基本的に1枚で良いが、複数可。
	public RectTransform[] panel;
	
	// セーフエリアの大きさが変わったかを検知するための変数
	private Rect lastSafeArea = new Rect (0, 0, 0, 0);

	// 画面全体をセーフエリアとして返す
	private Rect GetSafeArea(){

	    float x = 0;
	    float y = 0;
	    float w = Screen.width;
	    float h = Screen.height;

	    return new Rect (x, y, w, h);
	}

	void Start()
	{
	}

	// セーフエリアの値を所定のパネルに適用
	void ApplySafeArea(Rect area){

	    // Pixel corners are divided by the screen size to get anchors from 0 to 1, so the full
	    // screen gives (0,0) to (1,1).
	    var anchorMin = area.position;
	    var anchorMax = area.position + area.size;
	    anchorMin.x /= Screen.width;
	    anchorMin.y /= Screen.height;
	    anchorMax.x /= Screen.width;
	    anchorMax.y /= Screen.height;

	    for(int i = 0; i < panel.Length; i++){
		    panel [i].anchorMin = anchorMin;
		    panel [i].anchorMax = anchorMax;
	    }

	    lastSafeArea = area;
	}

	void Update () {
	    Rect safeArea = GetSafeArea ();
	    if (safeArea != lastSafeArea) {
	    	ApplySafeArea (safeArea);
		}
	}
}
