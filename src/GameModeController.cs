/*
 * Places the Normal and Hard labels on either side of the toggle button, using sprite bounds so
 * each label sits 0.4 units clear of the button's edge.
 */
using UnityEngine;

public class GameModeController : MonoBehaviour {
	// Use this for initialization
	void Start () {
		Transform normalMode = transform.FindChild("NormalMode");
		Vector3 normalModeSize = normalMode.GetComponent<SpriteRenderer>().bounds.size;

		Transform hardMode = transform.FindChild("HardMode");
		Vector3 hardModeSize = hardMode.GetComponent<SpriteRenderer>().bounds.size;

		Transform toggleButton = transform.FindChild("ToggleButton");
		Vector3 buttonSize = toggleButton.GetComponent<SpriteRenderer>().bounds.size;

		// Label centre is the button centre minus half the button width, the gap and half the
		// label width; for example, a button at 0, 2 wide, with a 3-wide label gives -1 - 0.4 -
		// 1.5 = -2.9.
		normalMode.position = new Vector3(toggleButton.position.x - buttonSize.x / 2f - 0.4f - normalModeSize.x / 2f, 
		                                  normalMode.position.y,
		                                  normalMode.position.z);
		hardMode.position = new Vector3(toggleButton.position.x + buttonSize.x / 2f + 0.4f + hardModeSize.x / 2f, 
		                                hardMode.position.y,
		                                hardMode.position.z);
	}
}
