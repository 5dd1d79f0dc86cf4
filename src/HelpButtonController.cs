/*
 * A hint button with a cooldown. A completed click asks PlaySceneController for a suggestion and
 * starts an 11-second countdown. During the countdown an inactive layer is pulled in front and
 * shows the seconds left. Presses are ignored while the countdown is above 1 or blocks are frozen.
 */
using UnityEngine;

public class HelpButtonController : MonoBehaviour {

	private float _remainingTime;

	private const float DelayTime = 11f;

	private Transform _inactiveLayer;

	private TextMesh _timerCountTextMesh;

	private Vector3 _startPosition;

	private Animator _animator;
	// Use this for initialization
	void Start () {
		_animator = GetComponent<Animator>();
		_inactiveLayer = transform.GetChild(0);
		_timerCountTextMesh = _inactiveLayer.gameObject.GetComponentInChildren<TextMesh>();

		// x is the midpoint between the camera's right edge (orthographicSize * aspect) and 5.2;
		// for example, a half-width of 8 gives 6.6.
		float x = 0.5f * ((Camera.main.orthographicSize * Camera.main.aspect) + 5.2f);
		transform.position = new Vector3(x, transform.position.y, transform.position.z);
	}

	void OnMouseDown () {
		if (_remainingTime > 1f || PokemonBlockController.Freeze) {
			return;
		}
		_animator.SetBool("IsButtonPressed", true);
		_startPosition = Input.mousePosition;
	}

	void OnMouseUpAsButton () {
		Debug.Log("OnMouseUpAsButton");
		if (_remainingTime > 1f || PokemonBlockController.Freeze) {
			return;
		}
        PlaySceneController playScene = GameObject.FindGameObjectWithTag("GameController").GetComponent<PlaySceneController>();
        playScene.Suggest();
		StartTimer();
	}

	void OnMouseUp () {
		Debug.Log("OnMouseUp");
		if (_remainingTime > 1f || PokemonBlockController.Freeze) {
			return;
		}
		_animator.SetBool("IsButtonPressed", false);
	}
	
	// Update is called once per frame
	void Update () {
		// The countdown stops once it reaches 1 or less, so the text never shows 0; the layer then
		// moves behind the button at z 1.
		if (_remainingTime > 1f) {
			_remainingTime -= Time.deltaTime;
			_timerCountTextMesh.text = Mathf.FloorToInt(_remainingTime).ToString(System.Globalization.CultureInfo.InvariantCulture);
		}
		else
		{
			_inactiveLayer.localPosition = new Vector3(0, 0, 1f);
		}
	}
	
	void StartTimer () {
		_remainingTime = DelayTime;
		_inactiveLayer.localPosition = new Vector3(0,0, -1f);
	}
}
