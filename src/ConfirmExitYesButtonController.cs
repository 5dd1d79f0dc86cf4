/*
 * Confirms quitting: loads the home scene, tells the play controller to exit, and stops banner
 * ads.
 */
using UnityEngine;

public class ConfirmExitYesButtonController : BaseButtonController {

	protected override void OnButtonClicked ()
	{
        Application.LoadLevel("HomeScene");
        FindObjectOfType<PlaySceneController>().ExitGame();
        StaticInterop.StopBannerAds();
	}
}
