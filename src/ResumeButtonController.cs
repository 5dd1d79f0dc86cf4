/// <summary>
/// Class xử lí sự kiện nút resume
/// </summary>

using UnityEngine;

public class ResumeButtonController : BaseButtonController
{
    #region Override methods
    protected override void OnButtonClicked()
    {
        var playController = GameObject.FindGameObjectWithTag("GameController").GetComponent<PlaySceneController>();
        if (playController != null)
        {
            // Only a found controller is resumed; the popup is destroyed and the banner hidden
            // either way.
            playController.ResumeGame();
        }

        // Destroys the popup that contains this button, which is the parent of its GameObject.
        Destroy(transform.parent.gameObject);
        StaticInterop.StopBannerAds();
    }
    #endregion
}
