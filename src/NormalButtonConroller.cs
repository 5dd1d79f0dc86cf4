/*
 * Closes the mode-choice layer and passes Normal to PlaySceneController.ChooseGameMode.
 */
using UnityEngine;

public class NormalButtonConroller : BaseButtonController {

	protected override void OnButtonClicked ()
	{
		base.OnButtonClicked ();
		Destroy(transform.root.gameObject);
        PlaySceneController playScene = FindObjectOfType<PlaySceneController>();
        playScene.ChooseGameMode(PlaySceneController.GameModeEnum.Normal);
	}
}
