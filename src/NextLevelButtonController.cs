/*
 * Advances to the next level and closes this panel only if a PlaySceneController exists; banner
 * ads stop either way.
 */
using UnityEngine;

public class NextLevelButtonController : BaseButtonController {

    protected override void OnButtonClicked()
    {
        var controller = FindObjectOfType<PlaySceneController>();
        if (controller != null)
        {
            controller.NextLevel();
            Destroy(transform.root.gameObject);
        }
		StaticInterop.StopBannerAds();
    }
}
