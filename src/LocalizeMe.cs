/*
 * Subscribes to language changes in Awake and unsubscribes in OnDestroy. Nothing is written until
 * UpdateLocalizationKey supplies a key, and after that each language change reformats the text
 * with the same arguments.
 */
using Jalvinix.Common;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Keeps its Text set to a localized, formatted string, also after a language change.
/// </summary>
public class LocalizeMe : MonoBehaviour
{
    string key;
    object[] args;

    void Awake()
    {
        Singleton<LocalizationManager>.Instance.OnLanguageChange += Apply;
    }

    public void UpdateLocalizationKey(string key, params object[] args)
    {
        this.key = key;
        this.args = args;
        Apply();
    }

    void Apply()
    {
        // Before any key is set, a language change leaves the Text as it is.
        if (key == null)
        {
            return;
        }
        string text;
        Utils.TryFormat(Singleton<LocalizationManager>.Instance.GetLocalizationText(key), out text, args);
        GetComponent<Text>().text = text;
    }

    void OnDestroy()
    {
        if (Singleton<LocalizationManager>.Instance != null)
        {
            Singleton<LocalizationManager>.Instance.OnLanguageChange -= Apply;
        }
    }
}
