/*
 * On wake, loads the localized quit question, wraps it at width 30 and shows it in the child text
 * mesh.
 */
using UnityEngine;
using SmartLocalization;

public class ConfirmExitController : MonoBehaviour {

    void Awake()
    {
        string lines = LanguageManager.Instance.GetTextValue("ConfirmQuitTitle");
        lines = Utility.SplitLineToFitWidth(lines, 30);
        GetComponentInChildren<TextMesh>().text = lines;
    }
}
