/*
 * Play button that opens LoadSavedPopup when a save file exists in persistent data, and otherwise
 * loads PlayScene directly.
 */
using System.IO;
using UnityEngine;

public class PlayNowButtonController : BaseButtonController
{
    public GameObject LoadSavedPopup;

    protected override void OnButtonClicked()
    {
        base.OnButtonClicked();
        var path = PathUtility.Combine(Application.persistentDataPath, "SaveGame.txt");
        if (File.Exists(path))
        {
            Object.Instantiate(LoadSavedPopup, new Vector3(0, 0, -5), Quaternion.identity);
        }
        else
        {
            Application.LoadLevel("PlayScene");
        }
    }
}
