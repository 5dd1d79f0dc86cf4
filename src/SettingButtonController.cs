/// <summary>
/// Class xử lí sự kiện nút setting
/// </summary>

using UnityEngine;

public class SettingButtonController : BaseButtonController
{
    #region Public fields

    // Layer setting prefab
    public GameObject SettingLayer;
    #endregion

    #region Override methods

    // Khi click
    protected override void OnButtonClicked()
    {
        base.OnButtonClicked();

        // Nếu vào từ scene game
        if (Application.loadedLevelName.Contains("PlayScene"))
            Destroy(transform.parent.gameObject);

        // In the play scene the parent layer is destroyed first. The settings layer spawns at z
        // -5, in front.
        Instantiate(SettingLayer,new Vector3(0,0,-5), Quaternion.identity);
    }

    #endregion
}
