/*
 * Replaces the current root layer with the game-mode selection layer at z -5 and stops banner ads.
 */
using UnityEngine;

public class NewGameButtonController : BaseButtonController {

    public GameObject GameModeLayer;

    protected override void OnButtonClicked ()
    {
        base.OnButtonClicked();
        Destroy(transform.root.gameObject);
        Instantiate(GameModeLayer, new Vector3(0, 0, -5), Quaternion.identity);
		StaticInterop.StopBannerAds();
	}
}
