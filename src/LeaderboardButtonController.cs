/*
 * Opens the leaderboard layer at z -6 and gives its popup controller this root to restore later.
 * It then hides this root until the leaderboard closes.
 */
using UnityEngine;

public class LeaderboardButtonController : BaseButtonController {

	public GameObject LeaderboardLayer;

	protected override void OnButtonClicked ()
    {
		base.OnButtonClicked ();
		GameObject layer = Instantiate(LeaderboardLayer, new Vector3(0, 0, -6f), Quaternion.identity) as GameObject;
		LeaderboardSceneController controller = layer.transform.FindChild("LeaderboardPopup").GetComponent<LeaderboardSceneController>();
		controller.SetPreviousLayer(transform.root.gameObject);
		transform.root.gameObject.SetActive(false);
	}
}
