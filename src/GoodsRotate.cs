/*
 * Rotates this object either with an endless local pingPong tween from start to goal, or each
 * frame by copying hipsTransform's local angles plus rotateY and characterRotateY on the yaw.
 */
using UnityEngine;

public class GoodsRotate : MonoBehaviour {

	public Transform hipsTransform;

	//チュートリアル用指定方向動きフラグ
	public bool tweenBool;
	public Vector3 start;
	public Vector3 goal;
	public float time;

	public int rotateY;
	//回転するオブジェクトの子になるので考慮した値にしないといけない
	public int characterRotateY;

	// Use this for initialization
	void Start () {
		if(tweenBool == true){
			gameObject.transform.localEulerAngles = start;
			loopFunction ();
		}

		// With no hips to follow, the margin child's local rotation is zeroed.
		if (hipsTransform == null) {
			transform.Find ("margin").localEulerAngles = new Vector3 (0, 0, 0);
		}
	}
	
	// Update is called once per frame
	void Update () {
		if(tweenBool == false && hipsTransform != null){
			transform.localEulerAngles = new Vector3 (
				hipsTransform.localEulerAngles.x,
				hipsTransform.localEulerAngles.y + rotateY + characterRotateY,
				hipsTransform.localEulerAngles.z
			);
		}
	}

	void loopFunction (){
		// Rotation is local, so goal is relative to the parent.
		iTween.RotateTo (gameObject, iTween.Hash (
			"x",goal.x,
			"y",goal.y,
			"z",goal.z,
			"easeType","linear",
			"delay",0,
			"time",time,
			"isLocal",true,
			"loopType", "pingPong"
		));
	}

}
