/*
 * Turns Unity mouse events on a collider into a click. A press dims the sprite to 70% alpha and
 * arms the button. A release fires OnButtonClicked only if the pointer is still over the button,
 * then restores full alpha. Subclasses hook in through OnStart, PreButtonClicked and
 * OnButtonClicked.
 */
using UnityEngine;

public class BaseButtonController : MonoBehaviour {

	private bool _isMouseDown;
	private bool _isMouseOver;

	public bool Freeze { get; set; }

	void Start () {
		OnStart();
	}

	void OnMouseEnter () {
		if (_isMouseDown) {
			_isMouseOver = true;
		}
	}

	void OnMouseExit () {
		if (_isMouseDown) {
			_isMouseOver = false;
		}
	}

	void OnMouseDown () {
		// PreButtonClicked runs before the Freeze check, so it still fires on a frozen button.
		PreButtonClicked();
        if (Freeze)
        {
            return;
        }
		_isMouseOver = true;
		_isMouseDown = true;
		SetRendererAlpha(0.7f);
	}

	void OnMouseUp () {
		// While frozen the button is never armed, so a release does not fire a click.
		if (_isMouseOver) {
			OnButtonClicked();
		}
		SetRendererAlpha(1f);
		_isMouseDown = false;
		_isMouseOver = false;
	}

	protected virtual void OnStart () {

	}

	protected virtual void OnButtonClicked () {

	}

	protected virtual void PreButtonClicked () {

	}

	void SetRendererAlpha (float alpha) {
		SpriteRenderer renderer = GetComponent<SpriteRenderer>();
		if (renderer == null) {
			return;
		}
		Color color = renderer.color;
		renderer.color = new Color(color.r, color.g, color.b, alpha);
	}
}
