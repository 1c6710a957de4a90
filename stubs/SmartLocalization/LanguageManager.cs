// Stand-in for SmartLocalization (the Smart Localization asset, not rebuilt): texts come from
// <EngineHost.AssetsRoot>/Resources/Localization/<language code>.json (key -> text); a missing key gives null.
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.Json;
using UnityEngine;

namespace SmartLocalization
{
    public class SmartCultureInfo
    {
        public string languageCode, englishName;
        public SmartCultureInfo(string languageCode, string englishName) { this.languageCode = languageCode; this.englishName = englishName; }
    }

    public class LanguageManager
    {
        const string DefaultLanguage = "en";
        static LanguageManager instance;
        Dictionary<string, string> texts = new Dictionary<string, string>();

        public static LanguageManager Instance { get { if (instance == null) { instance = new LanguageManager(); instance.ChangeLanguage(DefaultLanguage); } return instance; } }
        // the instance is a plain object that outlives scene loads already
        public static void SetDontDestroyOnLoad() { }

        static string Folder => Path.Combine(EngineHost.AssetsRoot ?? "", "Resources", "Localization");
        static SmartCultureInfo Culture(string code)
        {
            CultureInfo c;
            try { c = CultureInfo.GetCultureInfo(code); } catch (CultureNotFoundException) { string n = code == "en" ? "English" : code; return new SmartCultureInfo(code, n); }
            return new SmartCultureInfo(code, c.EnglishName);
        }
        static List<SmartCultureInfo> GetSupportedLanguages() =>
            Directory.Exists(Folder) ? Directory.GetFiles(Folder, "*.json").Select(f => Culture(Path.GetFileNameWithoutExtension(f))).ToList() : new List<SmartCultureInfo>();

        public void ChangeLanguage(string languageCode)
        {
            string file = Path.Combine(Folder, languageCode + ".json");
            if (!File.Exists(file)) { Debug.LogError("LanguageManager: no language file " + file); return; }
            texts = JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(file)) ?? new Dictionary<string, string>();
        }

        public string GetTextValue(string key) => key != null && texts.TryGetValue(key, out var v) ? v : null;

        // the device language is the host's setting (Application.systemLanguage)
        public string GetSystemLanguageEnglishName() => Application.systemLanguage.ToString();
        public bool IsLanguageSupportedEnglishName(string englishName) => GetSupportedLanguages().Any(c => c.englishName == englishName);
        public SmartCultureInfo GetDeviceCultureIfSupported() => GetSupportedLanguages().FirstOrDefault(c => c.englishName == GetSystemLanguageEnglishName());
    }
}
