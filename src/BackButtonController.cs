using UnityEngine;

public class BackButtonController : BaseButtonController {

	public GameObject ConfirmExitPopup;

	protected override void OnButtonClicked () {
		Destroy(transform.parent.gameObject);
		FindObjectOfType<PlaySceneController>().ExitGame();
	}
}
