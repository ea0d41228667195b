/*
 * Popup that lists selectable languages. Once initialization reports ready, it creates one widget
 * per language marked available in the data model. It refreshes every widget each time its
 * visibility is toggled.
 */
using System.Collections;
using UnityEngine;

public class PopupLanguagesController : PopupBaseController {
    [SerializeField]
    private GameObject languagePopup;

    [SerializeField]
    private Transform languageContainer;

    private IEnumerator Start() {
        while (!Singleton<InitializationManager>.Instance.IsReady()) {
            yield return null;
        }

        var langs = Singleton<DAO>.Instance.data.Parameters.Languages;
        InitLanguages(langs);
    }

    private void InitLanguages(System.Collections.Generic.List<Languages> langs) {
        foreach (var lang in langs) {
            // Availability is stored as text and compared after lower-casing, so "True" and "TRUE"
            // count; any other value is skipped.
            if (lang.available.ToLower() == "true") {
                var languageGo = Instantiate(languagePopup, languageContainer, false);
                var language = languageGo.GetComponent<LanguageComponent>();
                language.Init(lang);
            }
        }
    }

    /// <summary>
    /// We override this to refresh language widgets every time user opens this popup.
    /// </summary>
    override public void ToggleVisibility() {
        base.ToggleVisibility();

        // Each child of the container is expected to carry a LanguageComponent, as created by
        // InitLanguages.
        foreach (Transform child in languageContainer) {
            var languageComponent = child.gameObject.GetComponent<LanguageComponent>();
            languageComponent.Refresh();
        }
    }
}
