/*
 * Dismisses the quit confirmation and resumes the paused game when the current scene name contains
 * PlayScene; banner ads stop either way.
 */
using UnityEngine;

public class ConfirmExitNoButtonController : BaseButtonController {

    protected override void OnButtonClicked()
    {
        base.OnButtonClicked();
        Destroy(transform.root.gameObject);

        if (Application.loadedLevelName.Contains("PlayScene"))
        {
            FindObjectOfType<PlaySceneController>().ContinueGame();
        }

        StaticInterop.StopBannerAds();
	}
}
