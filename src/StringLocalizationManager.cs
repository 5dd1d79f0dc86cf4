/*
 * Awake replaces the TextMesh text with the localized value for Key, wrapped at TextMaxSize
 * characters per line; a null or empty value keeps the existing text.
 */
using UnityEngine;
using SmartLocalization;

public class StringLocalizationManager : MonoBehaviour
{
    public string Key;
    public int TextMaxSize = 20;

    void Awake()
    {
        var text = LanguageManager.Instance.GetTextValue(Key);
        if (!string.IsNullOrEmpty(text))
        {
            GetComponent<TextMesh>().text = Utility.SplitLineToFitWidth(text, TextMaxSize);
        }
    }
}
