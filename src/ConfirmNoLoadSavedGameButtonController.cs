/*
 * Declining the saved game deletes SaveGame.txt from persistent storage, then loads a fresh play
 * scene.
 */
using UnityEngine;
using System.IO;

public class ConfirmNoLoadSavedGameButtonController : BaseButtonController {

    protected override void OnButtonClicked ()
    {
        base.OnButtonClicked ();
        var path = PathUtility.Combine(Application.persistentDataPath, "SaveGame.txt");
        File.Delete(path);
        Application.LoadLevel("PlayScene");
    }
}
