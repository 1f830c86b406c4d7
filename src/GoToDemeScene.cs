using UnityEngine;

public class GoToDemeScene : MonoBehaviour
{
	// Use this for initialization
	void Start ()
	{
		// Loads the demo scene by name at start; the scene must be in the build settings.
		Application.LoadLevel("DemoScene");
	}
}
