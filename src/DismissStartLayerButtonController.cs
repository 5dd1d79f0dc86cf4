/*
 * Removes the start overlay, starts the level timer and shows a popup ad.
 */
using UnityEngine;

public class DismissStartLayerButtonController : BaseButtonController {

    protected override void OnButtonClicked ()
    {
        Destroy(transform.parent.gameObject);
        FindObjectOfType<TimeBarController>().StartTimer();
        StaticInterop.ShowPopupAds();
	}
}
