/*
 * Spins this object 3 degrees per frame. Every 0.3 seconds, through Invoke, it appends a dot to
 * the sibling "TextMesh" text, wrapping "LOADING...." back to "LOADING".
 */
using UnityEngine;
using TMPro;

public class LoadingIcon : MonoBehaviour {

	// Use this for initialization
	void Start () {


		textLoopFunction();

	}

	void textLoopFunction() {
		string nowText = transform.parent.Find("TextMesh").GetComponent<TextMeshProUGUI>().text + ".";
		if (nowText == "LOADING....")
		{
			nowText = "LOADING";
		}

		transform.parent.Find("TextMesh").GetComponent<TextMeshProUGUI>().text = nowText;

		Invoke("textLoopFunction", 0.3f);
	}

	// Update is called once per frame
	void Update () {
		transform.localEulerAngles = new Vector3(0, 0, transform.localEulerAngles.z - 3);


	}
}
