/*
 * On wake, shows the localized load-saved-game question, wrapped at width 30, in the child text
 * mesh.
 */
using UnityEngine;
using SmartLocalization;

public class LoadSavedGameController : MonoBehaviour {

    void Awake()
    {
        string lines = LanguageManager.Instance.GetTextValue("LoadSavedGameTitle");
        lines = Utility.SplitLineToFitWidth(lines, 30);
        GetComponentInChildren<TextMesh>().text = lines;
    }
}
