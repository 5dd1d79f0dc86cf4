/*
 * Replaces this button's parent layer with a confirm-exit popup, spawned at z -5 when clicked.
 */
using UnityEngine;

public class BackButtonController : BaseButtonController {

	public GameObject ConfirmExitPopup;

	protected override void OnButtonClicked () {
		Destroy(transform.parent.gameObject);
		Instantiate(ConfirmExitPopup, new Vector3(0, 0, -5), Quaternion.identity);
	}
}
