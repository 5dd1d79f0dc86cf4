using UnityEngine;

public class GameModeButtonController : ToggleButtonController {
	public bool UpdateGameModeNow;
}
