// Replacement for the SmartLocalization plug-in, written from its callers in src/. Its data ships
// with the game: Resources/Localization/Language.<code>.txt holds "Key=Text" lines, and a localized
// texture is Resources/Localization/<code>/<Key>.png. English is the default.
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using UnityEngine;

namespace SmartLocalization
{
    public class LanguageManager
    {
        private const string DefaultLanguage = "en";
        private static LanguageManager _instance;
        private readonly Dictionary<string, string> _texts = new Dictionary<string, string>();
        private string _language;

        private LanguageManager()
        {
            ChangeLanguage(DefaultLanguage);
        }

        public static LanguageManager Instance
        {
            get { return _instance ?? (_instance = new LanguageManager()); }
        }

        private static string LanguageFile(string code)
        {
            return Path.Combine(System.AppContext.BaseDirectory, "Resources", "Localization", "Language." + code + ".txt");
        }

        public bool IsLanguageSupported(string code)
        {
            return !string.IsNullOrEmpty(code) && File.Exists(LanguageFile(code));
        }

        /// <summary>The system's language where a language file exists for it, else empty.</summary>
        public string GetSupportedSystemLanguageCode()
        {
            var code = CultureInfo.CurrentUICulture.TwoLetterISOLanguageName;
            return IsLanguageSupported(code) ? code : string.Empty;
        }

        public void ChangeLanguage(string code)
        {
            _language = code;
            _texts.Clear();
            foreach (var line in File.ReadAllLines(LanguageFile(code)))
            {
                var split = line.IndexOf('=');
                if (split > 0) _texts[line.Substring(0, split)] = line.Substring(split + 1);
            }
        }

        /// <summary>Null for a key that the current language lacks.</summary>
        public string GetTextValue(string key)
        {
            string text;
            return key != null && _texts.TryGetValue(key, out text) ? text : null;
        }

        /// <summary>The key's texture in the current language, null where there is none.</summary>
        public Texture GetTexture(string key)
        {
            return Resources.Load<Texture2D>("Localization/" + _language + "/" + key);
        }
    }
}
