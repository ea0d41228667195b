/*
 * Builds one entry in a language list. Init spawns the flag prefab, sets the label's localization
 * key, caches both popup controllers and marks the entry selected when PlayerPrefs "lang" matches.
 * SetLang hands the language to the settings popup and closes the list.
 */
using UnityEngine;
using UnityEngine.UI;
using Jalvinix.Common;

public class LanguageComponent : MonoBehaviour {

	[SerializeField] Transform flagContainer;
	[SerializeField] Text langName;
	[SerializeField] GameObject SelectedLang;

	Languages langConfig;
	SettingsPopupController ps;
	PopupLanguagesController plc;

    /// <summary>
    /// Must run before Refresh or SetLang, which use the cached config and controllers.
    /// </summary>
    public void Init(Languages lang){
		Instantiate(Resources.Load(lang.flagPath) as GameObject, flagContainer, false);
		Jalvinix.Common.Utils.AddUniqueComponent<LocalizeMe>(langName.gameObject).UpdateLocalizationKey(lang.localization_key);

		this.langConfig = lang;
		ps = Singleton<PopupManager>.Instance.GetPopup("SettingsPopup").GetComponent<SettingsPopupController>();
		plc = Singleton<PopupManager>.Instance.GetPopup("PopupLanguages").GetComponent<PopupLanguagesController>();

		Refresh ();
	}

	public void Refresh(){
		if (PlayerPrefs.GetString ("lang") != langConfig.localization) {
			SelectedLang.SetActive (false);
		} else {
			SelectedLang.SetActive (true);
		}
	}

	public void SetLang(){
		ps.OnLanguageSelected (this.langConfig, false);
		plc.HidePopup ();
	}
}
