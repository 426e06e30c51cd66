/// <summary>
/// Waits 4 seconds, then switches the marker's material color from opaque to fully transparent
/// white through a zero-length iTween value tween that calls UpdateMarkerColorHandler.
/// </summary>
public class ArMarkerFadeOut : UnityEngine.MonoBehaviour {
	void Start () {
		iTween.ValueTo(gameObject,
			iTween.Hash("from", new UnityEngine.Color(1f, 1f, 1f, 1f),
				"to", new UnityEngine.Color(1f, 1f, 1f, 0f),
				"easeType", "linear",
				"delay", 4f,
				"time", 0f,
				"onupdate", "UpdateMarkerColorHandler",
				"onupdatetarget", gameObject
			)
		);
	}

	void UpdateMarkerColorHandler(UnityEngine.Color c) {
		GetComponent<UnityEngine.MeshRenderer>().material.color = c;
	}

	void Update () {
		
	}
}
