/*
 * Places the level label left of the time bar, 0.25 units beyond its half width; SetLevel writes
 * "Lv n" into it.
 */
using UnityEngine;

public class LevelAreaController : MonoBehaviour {

	private TextMesh _text;

	// Use this for initialization
	void Start () {
		_text = GetComponent<TextMesh>();
		TimeBarController timeBar = FindObjectOfType<TimeBarController>();
		float x = -(timeBar.GetObjectSize().x /2f + 0.25f);
		transform.position = new Vector3(x, transform.position.y, transform.position.z);
	}

	public void SetLevel (int lvl) {
		_text.text = string.Format("Lv {0}", lvl);
	}
}
