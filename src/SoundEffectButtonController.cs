/*
 * Sound-effect on/off button placed beside PauseButton. OnStart sets its position and initial
 * sprite, and each click toggles and saves the setting, then shows the on or off sprite to match.
 */
using UnityEngine;

public class SoundEffectButtonController : BaseButtonController
{
    #region Public fields

    // Sprite sound ON
    public Sprite SoundOnSprite;

    // Sprite sound OFF
    public Sprite SoundOffSprite;

    #endregion

    #region Private fields
    // Renderer ảnh button
    private SpriteRenderer _buttonSpriteRenderer;

    #endregion

    #region Override methods
    protected override void OnStart()
    {
        _buttonSpriteRenderer = GetComponent<SpriteRenderer>();

        // Tính toán vị trí của button
        var referenceButton = GameObject.Find("PauseButton");       
        // Shifts the button left of PauseButton by the widths of both buttons; with PauseButton at
        // x 3 and width 1, and this button at width 1, x becomes 1.
        var positionX = referenceButton.transform.position.x - 
                    (referenceButton.GetComponent<SpriteRenderer>().bounds.size.x + _buttonSpriteRenderer.bounds.size.x);
        transform.position = new Vector3(positionX, referenceButton.transform.position.y, transform.position.z);

        // The renderer's own sprite is kept when sound is on.
        if (!SettingsManager.SoundEffectSetting)
            _buttonSpriteRenderer.sprite = SoundOffSprite;
    }

    protected override void OnButtonClicked()
    {
        SettingsManager.ChangeSoundEffectSetting();
        _buttonSpriteRenderer.sprite = SettingsManager.SoundEffectSetting ? SoundOnSprite : SoundOffSprite;
        base.OnButtonClicked();
    }
    #endregion
}
