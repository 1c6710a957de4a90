using UnityEngine;
using SmartLocalization;

/// <summary>
/// On startup, uses the device language when supported, otherwise English, and keeps the language
/// manager across scene loads.
/// </summary>
public class LocalizationSystem : MonoBehaviour
{
    void Awake()
    {
        string systemLanguage = LanguageManager.Instance.GetSystemLanguageEnglishName();

        // first check if the system language is supported
        if (LanguageManager.Instance.IsLanguageSupportedEnglishName(systemLanguage))
        {
            SmartCultureInfo deviceCultureInfo = LanguageManager.Instance.GetDeviceCultureIfSupported();
            // If no supported device culture is returned, the current language is left unchanged.
            if (deviceCultureInfo != null)
            {
                // change language
                LanguageManager.Instance.ChangeLanguage(deviceCultureInfo.languageCode);
            }
        }
        else
        {
            // use the default language if system language is not supported
            LanguageManager.Instance.ChangeLanguage("en");
        }

        // don't destroy gameobject during scene switches
        LanguageManager.SetDontDestroyOnLoad();
    }
}
