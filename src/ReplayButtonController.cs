/// <summary>
/// Class xử lí nút Replay
/// </summary>

using UnityEngine;

public class ReplayButtonController : BaseButtonController
{
    #region Override methods
    // Khi click vào
    protected override void OnButtonClicked()
    {
        var playScene = GameObject.FindGameObjectWithTag("GameController").GetComponent<PlaySceneController>();
        if (playScene != null)
        {
            // Resets the board in order: existing blocks are cleared before a new map is generated
            // and laid out, and then the timer restarts.
            playScene.ClearPokemon();
            playScene.GenerateMap();
            playScene.ArrangePokemonBlocks();
            playScene.ResetTimer();
            // Removes the popup this button sits in before ResetLevel runs.
            Destroy(transform.parent.gameObject);
            playScene.ResetLevel();
        }
        // The banner ad is hidden even when the tagged object has no PlaySceneController.
        StaticInterop.StopBannerAds();
    }

    #endregion
}
