/*
 * On wake, switches localization to the device language when it is supported and otherwise leaves
 * it unchanged, then loads saved settings.
 */
using UnityEngine;
using SmartLocalization;

public class MainSceneController : MonoBehaviour {

	void Awake () {
        if (LanguageManager.Instance.IsLanguageSupported(LanguageManager.Instance
                .GetSupportedSystemLanguageCode()))
		{
            LanguageManager.Instance.ChangeLanguage(LanguageManager.Instance
                .GetSupportedSystemLanguageCode());
		}
		SettingsManager.LoadSetting();
	}
}
