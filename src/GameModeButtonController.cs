using UnityEngine;

public class GameModeButtonController : ToggleButtonController {
	public bool UpdateGameModeNow;

	// The knob on the right ("on") is Hard, on the left Normal.
	protected override void OnButtonClicked () {
		// When false, a click flips the toggle without switching the game mode.
		if (UpdateGameModeNow) {
			FindObjectOfType<PlaySceneController>().ChooseGameMode(State ? PlaySceneController.GameModeEnum.Hard : PlaySceneController.GameModeEnum.Normal);
		}
	}
}
