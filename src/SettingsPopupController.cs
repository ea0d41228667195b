/*
 * Shows and stores the player's audio, notification and language settings. Each choice is
 * persisted to PlayerPrefs as the strings "True"/"False" or a language code and applied to
 * AudioManager or LocalizationManager. Start waits for InitializationManager, restores the toggles
 * and then forces one language refresh. That refresh fills the flag, language name, user id and
 * version texts.
 */
using System.Collections;
using System.Linq;
using Jalvinix.Common;
using UnityEngine;
using UnityEngine.UI;

public class SettingsPopupController : PopupBaseController {

	#region Serialize Attributes

	[SerializeField] private Toggle musicToggle;
	[SerializeField] private Toggle sfxToggle;
	[SerializeField] private Toggle localNotificationToggle;
	[SerializeField] private Text userId;
	[SerializeField] private Text gameVersion;
	[SerializeField] private Transform flag;
	[SerializeField] private Text langName;

	[SerializeField] private GameObject musicOn;
	[SerializeField] private GameObject musicOff;
	[SerializeField] private GameObject sfxOn;
	[SerializeField] private GameObject sfxOff;
	[SerializeField] private GameObject notificationOn;
	[SerializeField] private GameObject notificationOff;

	#endregion

	#region Lifecycle Methods

	/// <summary>
	/// Runs as a coroutine so that restoring waits until InitializationManager reports ready.
	/// </summary>
	private IEnumerator Start() {

		while (!InitializationManager.Instance.IsReady()) {
			yield return null;
		}

		//Get values from PlayerPrefs
		musicToggle.isOn = PlayerPrefs.GetString("musicOn", "True") == "True";
		// bool.ToString() writes "True" or "False", so comparing with "True" reads back what the
		// Change methods saved. A missing key defaults to on.
		sfxToggle.isOn = PlayerPrefs.GetString("sfxOn", "True") == "True";
		localNotificationToggle.isOn = PlayerPrefs.GetString("localNotification", "True") == "True";

		// Default language buttons settings
		OnLanguageSelected(LocalizationManager.Instance.GetCurrentLanguage(), true);

	}

	#endregion

	#region Listener Methods

	/// <summary>
	/// The state comes from musicToggle.isOn, not from the parameter. The on/off icons are swapped
	/// to match the saved value.
	/// </summary>
	public void ChangeMusic(bool on) {
		var _on = musicToggle.isOn;

		//Set value in PlayerPrefs
		PlayerPrefs.SetString("musicOn", _on.ToString());
		AudioManager.Instance.ToggleMusic(_on);
		PlayerPrefs.Save();

		musicOn.SetActive(_on);
		musicOff.SetActive(!_on);
	}

	public void ChangeSfx(bool on) {
		var _on = sfxToggle.isOn;

		//Set value in PlayerPrefs
		PlayerPrefs.SetString("sfxOn", _on.ToString());
		AudioManager.Instance.ToggleSfx(_on);
		PlayerPrefs.Save();

		sfxOn.SetActive(_on);
		sfxOff.SetActive(!_on);
	}

	/// <summary>
	/// Unlike music and sfx, this uses the parameter directly. It only saves the value and swaps
	/// icons.
	/// </summary>
	public void ChangeLocalNotification(bool on) {
		//Set value in PlayerPrefs
		PlayerPrefs.SetString("localNotification", on.ToString());

		PlayerPrefs.Save();

		notificationOn.SetActive(on);
		notificationOff.SetActive(!on);
	}

	/// <summary>
	/// The work runs only when the code differs from the current language or forced is set. The
	/// user id and version are rebuilt because their format templates are localized.
	/// </summary>
	public void OnLanguageSelected(Languages lang, bool forced = false) {
		// Set it
		string selectedLanguageLocalization = lang.localization;
		if (selectedLanguageLocalization != LocalizationManager.Instance.GetCurrentLanguage() || forced) {
			LocalizationManager.Instance.ChangeLanguage(selectedLanguageLocalization);

			//Set value in PlayerPrefs
			PlayerPrefs.SetString("lang", selectedLanguageLocalization);
			PlayerPrefs.Save();

			Utils.RemoveAllChildren(flag);
			AssetHelper.InstantiateAsset(lang.flagPath, flag, false);
			langName.text = LocalizationManager.GetLocalizationTextStatic(lang.localization_key);
			userId.text = string.Format(LocalizationManager.Instance.GetLocalizationText("popup_settings_uuid"), SystemInfo.deviceUniqueIdentifier);
			gameVersion.text = string.Format(LocalizationManager.Instance.GetLocalizationText("popup_settings_game_version"), Application.version);

		}
	}


	/// <summary>
	/// Looks the code up in the language list. An unknown code does nothing.
	/// </summary>
	public void OnLanguageSelected(string language, bool forced) {
		Languages lang = DAO.Instance.data.Parameters.Languages.FirstOrDefault(x => x.localization == language);
		if (lang != null) {
			OnLanguageSelected(lang, forced);
		}
	}

	public void OpenLanguagePopup() {
		PopupManager.Instance.GetPopup("PopupLanguages").GetComponent<PopupLanguagesController>().ToggleVisibility();
	}

	public void GoToFacebook() {
		Utils.GoToFacebookPage();
	}

	public void GoToStore() {
		Utils.RateUs();
	}

	#endregion

}
