// Working replacement for the SmartLocalization library: LanguageManager, the members the game's scripts call.
// The game's texts ship in StreamingAssets/Localization/<languageCode>.json (one flat JSON object of
// key -> text per language); the file of the current language is read when it is first needed.
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using UnityEngine;

namespace SmartLocalization
{
    public class LanguageManager
    {
        public const string DefaultLanguage = "en-US";

        static LanguageManager instance;

        /// <summary>The one language manager; it starts with the default language (en-US).</summary>
        public static LanguageManager Instance => instance ??= new LanguageManager();

        readonly Dictionary<string, Dictionary<string, string>> loaded = new();
        Dictionary<string, string> texts;

        public SmartCultureInfo CurrentlyLoadedCulture { get; private set; }

        LanguageManager()
        {
            ChangeLanguage(DefaultLanguage);
        }

        /// <summary>Switches to the language of that code (e.g. "en-US", "ru-RU"). A code with no language
        /// file keeps the current language.</summary>
        public void ChangeLanguage(string languageCode)
        {
            if (!loaded.TryGetValue(languageCode, out var table))
            {
                string path = Path.Combine(Application.streamingAssetsPath, "Localization", languageCode + ".json");
                if (!File.Exists(path))
                {
                    Debug.LogError("SmartLocalization: no language file " + path);
                    return;
                }
                table = JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(path));
                loaded[languageCode] = table;
            }
            texts = table;
            CurrentlyLoadedCulture = new SmartCultureInfo(languageCode);
        }

        /// <summary>The text of a key in the current language, or null when the language has no such key.</summary>
        public string GetTextValue(string key)
        {
            if (key != null && texts != null && texts.TryGetValue(key, out var text))
                return text;
            return null;
        }

        public bool HasKey(string key) => key != null && texts != null && texts.ContainsKey(key);
    }
}
