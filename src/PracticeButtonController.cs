/*
 * Clicking runs the base button handling first and then loads the scene named PlayScene.
 */
using UnityEngine;

public class PracticeButtonController : BaseButtonController
{
    #region Override methods

    protected override void OnButtonClicked()
    {
        base.OnButtonClicked();
        Application.LoadLevel("PlayScene");
    }

    #endregion
}
