/*
 * Static helpers that find popups by object name through PopupManager, initialize their
 * controllers, and show or hide them. Confirmation popups are looked up on every call. The
 * speed-up popup controller is looked up once and cached in a static field for later opens and
 * closes. The two OpenSpeedUpPopup overloads differ only in passing a prefab or an asset path to
 * the controller.
 */
using UnityEngine;

public static class PopupHelper
{
    /// <summary>
    /// Filled on first use. Unity's overloaded null check also counts a destroyed object as null,
    /// so a destroyed cached popup is looked up again.
    /// </summary>
    private static SpeedUpPopupController speedUpPopup;

    public static void OpenConfirmationPopup(string localizedTitle, string localizedMessage, System.Action onNoButton, System.Action onYesButton)
    {
        var popupGO = PopupManager.Instance.GetPopup("ConfirmationPopup");
        var popup = popupGO.GetComponent<ConfirmationPopupController>();
        popup.Init(localizedTitle, localizedMessage, onNoButton, onYesButton);
        popup.ShowPopup();
    }

    /// <summary>
    /// Treats title and message as localization keys. A key with no entry is shown as the key
    /// itself.
    /// </summary>
    public static void OpenConfirmationPopupAndLocalize(string title, string message, System.Action onNoButton,
        System.Action onYesButton)
    {
        title = LocalizationManager.Instance.GetLocalizationText(title);
        message = LocalizationManager.Instance.GetLocalizationText(message);
        OpenConfirmationPopup(title, message, onNoButton, onYesButton);
    }

    public static void OpenSpeedUpPopup(
        string title,
        string description,
        Currency speedUpCurrency,
        int speedUpCost,
        string callToActionText,
        GameObject assetPrefab,
        Vector3 objectPressedPosition,
        System.Action onYesButton = null,
        string _buttonBottomText = null)
    {
        if (speedUpPopup == null)
        {
            speedUpPopup = PopupManager.Instance.GetPopup("SpeedUpPopup").GetComponent<SpeedUpPopupController>();
        }

        speedUpPopup.Init(title, description, speedUpCurrency, speedUpCost, callToActionText, assetPrefab, objectPressedPosition, onYesButton, _buttonBottomText);
        speedUpPopup.ShowPopup();
        
        
    }
    
    public static void OpenSpeedUpPopup(
        string title,
        string description,
        Currency speedUpCurrency,
        int speedUpCost,
        string callToActionText,
        string assetPath,
        Vector3 objectPressedPosition,
        System.Action onYesButton = null,
        string _buttonBottomText = null)
    {
        if (speedUpPopup == null)
        {
            speedUpPopup = PopupManager.Instance.GetPopup("SpeedUpPopup").GetComponent<SpeedUpPopupController>();
        }

        speedUpPopup.Init(title, description, speedUpCurrency, speedUpCost, callToActionText, assetPath, objectPressedPosition, onYesButton, _buttonBottomText);
        speedUpPopup.ShowPopup();
    }

    /// <summary>
    /// Looks the popup up if it is not cached, so closing works even when it was never opened
    /// through this helper.
    /// </summary>
    public static void CloseSpeedUpPopup()
    {
        if (speedUpPopup == null)
        {
            speedUpPopup = PopupManager.Instance.GetPopup("SpeedUpPopup").GetComponent<SpeedUpPopupController>();
        }
        
        speedUpPopup.HidePopup();
    }
}
