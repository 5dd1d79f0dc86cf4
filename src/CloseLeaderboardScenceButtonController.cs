/*
 * Closes the leaderboard popup: stops its pending network coroutines, re-shows the hidden previous
 * layer, then destroys the whole popup hierarchy.
 */
using UnityEngine;

public class CloseLeaderboardScenceButtonController : BaseButtonController {

	protected override void OnButtonClicked ()
	{
		base.OnButtonClicked ();
		FindObjectOfType<LeaderboardSceneController>().StopAllCoroutines();
		FindObjectOfType<LeaderboardSceneController>().ShowPreviousLayer();
		Destroy(transform.root.gameObject);
	}
}
