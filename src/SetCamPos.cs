/*
 * Moves and turns the camera so the meshes under the target objects come into view.
 * resetCameraFunction turns the camera by small steps for each held key, then builds a CamAutoPos
 * from its rotation, half field-of-view angles and clip planes. It places the camera at the
 * position CamAutoPos returns for the world-space vertices that getMeshVerts collects, and stores
 * the call time and camera parameters.
 */
using System.Collections.Generic;
using UnityEngine;

public class SetCamPos : MonoBehaviour
{
	//　カメラの移動限界を決定するターゲットのオブジェクト
	public GameObject[] targetObject = new GameObject[0];
	//　最後にターゲットの座標を更新した時刻（秒）
	public float lastUpdateTime;
	//　デバッグ用のGUI
	public GUISkin guiskin;
	//　前回のターゲットの座標を更新した時のカメラのパラメータ
	CamAutoPos prevCam;

	//　オブジェクトに適用する行列（移動、回転）と元の座標を受け取って、変換後の座標を返す関数
	Vector3[] transVec (Matrix4x4 mat, Vector3[] vec)
	{
		// The output has the same length and order as the input, so each result vertex lines up
		// with its source.
		Vector3[] nvec = new Vector3[vec.Length];
		for (int i = 0; i < vec.Length; i++) {
			nvec [i] = mat.MultiplyPoint3x4 (vec [i]);
		}
		return nvec;
	}

	//　座標の配列の配列を受け取って、それを結合した配列を返す関数
	Vector3[] combVec (Vector3[][] v)
	{
		int copyindex = 0;
		int size = 0;
		// The lengths are summed first so that one array of the exact size is made, then each part
		// is copied in at a running offset.
		foreach (Vector3[] vv in v) {
			size += vv.Length;
		}
		Vector3[] outvec = new Vector3[size];
		foreach (Vector3[] vv in v) {
			vv.CopyTo (outvec, copyindex);
			copyindex += vv.Length;
		}
		return outvec;
	}

	//　オブジェクトの配列を受け取って、それらの子オブジェクトのメッシュについている、全ての座標を返す関数
	Vector3[] getMeshVerts (GameObject[] gobj)
	{
		List<Vector3[]> l = new List<Vector3[]>();
		foreach (GameObject go in gobj) {
			foreach (MeshFilter mf in go.GetComponentsInChildren<MeshFilter>()) {
				// Only meshes active in the hierarchy count, and their vertices are moved into
				// world space with the object's local-to-world matrix.
				if (mf.gameObject.activeInHierarchy) l.Add (transVec (mf.transform.localToWorldMatrix, mf.mesh.vertices));
			}
		}
		return combVec (l.ToArray ());
	}

	void OnGUI ()
	{
	}

	void Start ()
	{
	}

	//　毎フレームごとに呼ばれる関数
	void Update ()
	{
	}

	public void resetCameraFunction(){
		float time = Time.realtimeSinceStartup;
		Transform cameraTransform = this.gameObject.transform;
		Camera camera = this.gameObject.GetComponent<Camera> ();

			// Each held key adds a 0.1 degree turn per call, multiplied on the right so it turns
			// around the camera's own axes.
			if (Input.GetKey ("a")) {
				this.transform.localRotation = this.transform.localRotation * Quaternion.Euler (new Vector3 (0f, 0.1f, 0));
			}
			if (Input.GetKey ("d")) {
				this.transform.localRotation = this.transform.localRotation * Quaternion.Euler (new Vector3 (0f, -0.1f, 0));
			}
			if (Input.GetKey ("w")) {
				this.transform.localRotation = this.transform.localRotation * Quaternion.Euler (new Vector3 (0.1f, 0f, 0));
			}
			if (Input.GetKey ("s")) {
				this.transform.localRotation = this.transform.localRotation * Quaternion.Euler (new Vector3 (-0.1f, 0f, 0));
			}
			if (Input.GetKey ("q")) {
				this.transform.localRotation = this.transform.localRotation * Quaternion.Euler (new Vector3 (0f, 0f, 0.1f));
			}
			if (Input.GetKey ("e")) {
				this.transform.localRotation = this.transform.localRotation * Quaternion.Euler (new Vector3 (0f, 0f, -0.1f));
			}

		CamAutoPos newCam = new CamAutoPos (
			cameraTransform.rotation,
			(0.5f) * camera.fieldOfView,
			Mathf.Rad2Deg * Mathf.Atan (Mathf.Tan (Mathf.Deg2Rad * camera.fieldOfView * 0.5f) * Screen.width / Screen.height),
			camera.nearClipPlane,
			camera.farClipPlane);

		lastUpdateTime = time;
		prevCam = newCam;
		cameraTransform.position = newCam.getCamPos (getMeshVerts (targetObject));
	}
}
