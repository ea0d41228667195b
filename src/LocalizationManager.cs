using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class LocalizationManager : Singleton<LocalizationManager>
{
    private static LocalizationManager _instance;

    public delegate void LanguageChange();
    public event LanguageChange OnLanguageChange;

    private const string _defaultLanguage = "English";
    private string _currentLanguage;
    private bool ready = false;

    private List<Localization> localizationList = new List<Localization>();
    private static Dictionary<string, string> localizations = new Dictionary<string, string>();

    private void Start()
    {
        _instance = this;
        
        if(!PlayerPrefs.HasKey("lang"))
        {
            var lang = Application.systemLanguage.ToString();
            if ( IsLanguageAvailable(lang) == false )
                lang = _defaultLanguage;

            PlayerPrefs.SetString("lang", lang);
        }
            
        _currentLanguage = PlayerPrefs.GetString("lang");
        localizationList = DAO.Instance.data.Internationalization.Localization;

        if (localizationList == null || localizationList.Count == 0)
        {
#if UNITY_EDITOR
            Debug.LogWarning("Localization list is empty");
#endif
            return;
        }

        if ( IsLanguageAvailable(_currentLanguage) == false )
            _currentLanguage = _defaultLanguage;
        
        SetLocalizations();
        ready = true;
    }

    public bool IsLanguageAvailable(string languageKey)
    {
        var langFound = DAO.Instance.data.Parameters.Languages.Where(x => x.available == "TRUE" && x.localization == languageKey).FirstOrDefault();
        return langFound == null ? false : true;
    }

    public string GetCurrentLanguage()
    {
        return _currentLanguage;
    }

    public bool IsReady()
    {
        return ready;
    }

    private void SetLocalizations()
    {
        localizations.Clear();
        foreach (var loc in localizationList)
        {
            try
            {
                localizations.Add(loc.key, loc.GetType().GetField(_currentLanguage).GetValue(loc).ToString());
            }
            catch (System.Exception)
            {
#if UNITY_EDITOR
                Debug.Log("Language not defined Key: " + loc.key + " lang: " + _currentLanguage);
#endif
            }
        }

    }

    public string GetLocalizationText(string key)
    {
        if (localizations.ContainsKey(key) == false)
        {
            return key;
        }

        return localizations[key];
    }

    public static string GetLocalizationTextStatic(string key)
    {
        return _instance.GetLocalizationText(key);
    }

    public void ChangeLanguage(string lang)
    {
        _currentLanguage = lang;
        SetLocalizations();

        if (OnLanguageChange != null)
            OnLanguageChange();
    }
}
