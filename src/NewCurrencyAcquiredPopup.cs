/*
 * Shows a popup when the player gains a currency flagged as new, other than coins or gems. Start
 * hooks the player manager's currency-change event once initialization is ready. The handler fills
 * the title, description and icon from the currency's data row, and OnDisable unhooks it.
 */
using Jalvinix.Common;
using System.Collections;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;

public class NewCurrencyAcquiredPopup : PopupBaseController
{
    [SerializeField]
    Transform Image;
    [SerializeField]
    Text title;
    [SerializeField]
    Text description;
    [SerializeField]
    Material blackoutMaterial;
    [SerializeField]
    Vector2 whiteBorderSize;

    GameObject image;

    IEnumerator Start()
    {
        while (!Singleton<InitializationManager>.Instance.IsReady())
        {
            yield return null;
        }

        Singleton<PlayerManager>.Instance.OnChangeInGameCurrency += PlayerManager_Instance_OnChangeInGameCurrency;    
    }

    void PlayerManager_Instance_OnChangeInGameCurrency(string currencyName, int oldamount, int newAmount, bool newCurrency = false, Vector3? worldPositionChangeOrigin = null)
    {
        if (newCurrency)
        {
            if (currencyName != CurrenciesEnum.COIN.ToString())
            {
                if (currencyName != CurrenciesEnum.GEM.ToString())
                { 
                    var currency = Singleton<DAO>.Instance.data.Parameters.Currency.FirstOrDefault(x => x.id == currencyName);
                    Image.RemoveAllChildren();

                    title.text = Singleton<LocalizationManager>.Instance.GetLocalizationText(currency.titleKey);
                    description.text = Singleton<LocalizationManager>.Instance.GetLocalizationText(currency.descriptionKey);
                    GetAsset(currency);

                    ShowPopup();
                }
            }
        }
    }

    /// <summary>
    /// Instantiates the icon twice. The first copy gets the blackout material and an outline of
    /// whiteBorderSize. The second copy is added later under the same parent and draws over the
    /// first, so only the outline shows around the real icon.
    /// </summary>
    private void GetAsset(Currency currency)
    {
        GameObject blackOut = AssetHelper.InstantiateAsset(currency.asset_ui, Image, false);
        blackOut.GetComponent<Image>().material = blackoutMaterial;
        blackOut.AddComponent<NicerOutline>().effectDistance = whiteBorderSize;
        image = AssetHelper.InstantiateAsset(currency.asset_ui, Image, false);
    }

    void OnDisable()
    {
        // The singleton check skips unhooking when the player manager is already gone, such as
        // during teardown.
        if (Singleton<PlayerManager>.Instance)
        {
            Singleton<PlayerManager>.Instance.OnChangeInGameCurrency -= PlayerManager_Instance_OnChangeInGameCurrency;
        }
    }
}
