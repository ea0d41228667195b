/*
 * Static helpers that fetch the conversion popup from PopupManager, configure it through one of
 * four Init variants and then show it. The variants differ only in what they pass to the popup: a
 * single currency and amount (with or without the conversion table), a recipe list, or a
 * dictionary of currencies. Each helper passes the caller's callback through unchanged. Init
 * always runs before ShowPopup, so the popup is configured by the time it appears.
 */
using UnityEngine;
using UnityEngine.Events;

public class GameUtils : MonoBehaviour
{
    /// <summary>
    /// Name that all four helpers use to look the popup up in PopupManager.
    /// </summary>
    private const string conversionPopupName = "ConversionToCurrencyPopup";
    public static void OpenConversionWindow(string currencyToPay, int amountToPay, System.Action action)
    {
        // GetComponent yields null if the popup has no ConversionToCurrencyPopupController, and
        // the Init call would then throw.
        var convPopup = Singleton<PopupManager>.Instance.GetPopup(conversionPopupName).GetComponent<ConversionToCurrencyPopupController>();

        convPopup.Init(currencyToPay, amountToPay, action);
        convPopup.ShowPopup();

    }

    public static void OpenConversionWindowWithoutTable(string currencyToPay, int amountToPay, System.Action action)
    {
        var convPopup = Singleton<PopupManager>.Instance.GetPopup(conversionPopupName).GetComponent<ConversionToCurrencyPopupController>();

        convPopup.InitWIthoutConversiontable(currencyToPay, amountToPay, action);
        convPopup.ShowPopup();

    }

    public static void OpenConversionWindowWithoutTableWithRecipe(System.Collections.Generic.List<Recipe> recipe, System.Action action)
    {
        var convPopup = Singleton<PopupManager>.Instance.GetPopup(conversionPopupName).GetComponent<ConversionToCurrencyPopupController>();

        convPopup.InitWIthoutConversiontableWithRecipe(recipe, action);
        convPopup.ShowPopup();

    }

    public static void OpenConversionWindowWithConversionAndCurrencies(System.Collections.Generic.Dictionary<string, int> currencies, System.Action action)
    {
        var convPopup = Singleton<PopupManager>.Instance.GetPopup(conversionPopupName).GetComponent<ConversionToCurrencyPopupController>();

        convPopup.InitWithConversionAndCurrencies(currencies, action);
        convPopup.ShowPopup();

    }
}
