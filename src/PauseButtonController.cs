/*
 * Pause button that sits near the right edge on wake and, when clicked, pauses the game through
 * the scene's PlaySceneController.
 */
using UnityEngine;

public class PauseButtonController : BaseButtonController
{
    private PlaySceneController _playSceneController;

    private void Awake()
    {
        // Half of ScreenUtility.GetWidth() minus half the sprite's width and a 0.5 margin.
        float positionX = ScreenUtility.GetWidth()/2f - GetComponent<Renderer>().bounds.size.x/2f - 0.5f;
        transform.position = new Vector3(positionX, transform.position.y, transform.position.z);
    }

    protected override void PreButtonClicked()
    {
        base.PreButtonClicked();
        Freeze = PokemonBlockController.Freeze;
        if (_playSceneController == null)
        {
            _playSceneController = Object.FindObjectOfType<PlaySceneController>();
        }
    }

    protected override void OnButtonClicked()
    {
        base.OnButtonClicked();
        // Relies on the controller found in PreButtonClicked, so that must run first.
        _playSceneController.PauseGame();
    }
}
