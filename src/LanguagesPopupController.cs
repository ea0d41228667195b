/*
 * Builds the language list once initialization is ready, adding one entry for each language whose
 * available flag reads "true" in any letter case. Each entry is refreshed every time the popup is
 * toggled.
 */
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

public class LanguagesPopupController : PopupBaseController {
    [SerializeField]
    private GameObject languagePopup;
    [SerializeField]
    private Transform languageContainer;
    private IEnumerator Start()
    {
        while (!Singleton<InitializationManager>.Instance.IsReady())
        {
            yield return null;
        }
        List<Languages> l =  Singleton<DAO>.Instance.data.Parameters.Languages;
        InitLanguages(l);
    }

    private void InitLanguages(List<Languages> langs)
    {
        foreach (var lang in langs)
        {
            if (lang.available.ToLower() == "true")
            {
                GameObject lPopup = Instantiate(languagePopup, languageContainer);
                lPopup.GetComponent<LanguageComponent>().Init(lang);
            }
            
        }
    }

    /// <summary>
    /// Entries refresh after the base toggle, on every open and close.
    /// </summary>
    public override void ToggleVisibility()
    {
        base.ToggleVisibility();
        foreach(Transform t in languageContainer)
        {
            t.gameObject.GetComponent<LanguageComponent>().Refresh();
        }
    }
}
