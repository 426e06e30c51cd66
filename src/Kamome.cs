/*
 * Starts looping iTween tweens once in Start: a random up-and-down bob of this object, and
 * mirrored swings of its "left" and "right" children.
 */
using UnityEngine;
using System;

public class Kamome : MonoBehaviour
{


	// Use this for initialization
	void Start()
	{


		// The bob rises 1 or 2 units over 1.0 to 2.4 seconds, then ping-pongs back.
		iTween.MoveTo(
			gameObject,
			iTween.Hash(
				"y", transform.localPosition.y + UnityEngine.Random.Range(1, 3),
				"easeType", "easeInQuad",
				"delay", 0f,
				"time", 0.5f + UnityEngine.Random.Range(5, 20) / 10f,
				"isLocal", true,
				"loopType", "pingPong"
			)
		);



		// Both children share one time (0.2 or 0.3 seconds) and one delay (0.02 to 0.05), so they
		// swing in step to -34 and 34 degrees.
		float time = 0.1f + UnityEngine.Random.Range(1, 3) / 10f;
		float delay = 0.01f + UnityEngine.Random.Range(1, 5) / 100f;

		iTween.RotateTo(
			transform.Find("left").gameObject,
			iTween.Hash(
				"z", -34,
				"easeType", "easeInQuad",
				"delay", delay,
				"time", time,
				"isLocal", true,
				"loopType", "pingPong"
			)
		);

		iTween.RotateTo(
			transform.Find("right").gameObject,
			iTween.Hash(
				"z", 34,
				"easeType", "easeInQuad",
				"delay", delay,
				"time", time,
				"isLocal", true,
				"loopType", "pingPong"
			)
		);



	}

	// Update is called once per frame
	void Update()
	{


	}
}
