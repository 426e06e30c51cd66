using UnityEngine;

public class ExampleScript : MonoBehaviour
{
	public bool remoteLogger = true;

	// Start is called before the first frame update
	void Start()
	{
		// Set logging first, so the three test messages below follow this setting.
		if (remoteLogger)
		{
			RemoteLogger.Enable();
		}
		else
		{
			RemoteLogger.Disable();
		}

		Debug.Log("Test - Log");
		Debug.LogWarning("Test - Warning");
		Debug.LogError("Test - Error");
	}
}
