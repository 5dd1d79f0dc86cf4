/*
 * A toggle that IsMusic binds to either the background-music setting or the sound-effect setting.
 * Start copies the stored setting into State and moves the knob left when the setting is off. On a
 * click, the base class slides the knob and flips State, and then OnButtonClicked flips and saves
 * the matching setting.
 */
using UnityEngine;

public class SoundButtonController : ToggleButtonController
{
    #region Public fields

    public bool IsMusic;
    #endregion

    #region Context methods
    void Start()
    {
        if (IsMusic)
        {
            if (!SettingsManager.BackgroundMusicSetting)
                Foreground.localPosition = LeftPosition;
            State = SettingsManager.BackgroundMusicSetting;
        }
        else
        {
            if (!SettingsManager.SoundEffectSetting)
                Foreground.localPosition = LeftPosition;
            State = SettingsManager.SoundEffectSetting;
        }
        print("Toggle state" + State);
    }
    #endregion

    #region Override methods

    protected override void OnButtonClicked()
    {
        if (IsMusic)
        {
            SettingsManager.ChangeBackgroundMusicSetting();
            var playScene = GameObject.FindGameObjectWithTag("GameController");
            if (playScene != null)
            {
                // Only for music, and only when a GameController-tagged object exists, the play
                // scene re-checks whether music should play.
                playScene.GetComponent<PlaySceneController>().CheckBackgroundMusic();
            }
        }
        else
        {
            SettingsManager.ChangeSoundEffectSetting();
        }
    }
    #endregion
}
