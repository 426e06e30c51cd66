using UnityEngine;

public class Fish : MonoBehaviour {

	public GameObject camera;

	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
		// Turns the whole model toward the camera every frame, so it keeps facing it as the device
		// moves.
		transform.LookAt (camera.transform);
	}
}
