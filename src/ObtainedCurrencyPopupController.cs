/*
 * Shows a purchase confirmation: it clears the image slot, instantiates the purchased item's
 * prefab, formats the localized description with the given amount and opens the popup.
 */
using UnityEngine;
using UnityEngine.UI;
using Jalvinix.Common;

public class ObtainedCurrencyPopupController : PopupBaseController
{
    [SerializeField]
    Transform currencyImage;
    [SerializeField]
    Text description;

    public void Init(IAP iap)
    {
        currencyImage.RemoveAllChildren();

        AssetHelper.InstantiateAsset(iap.itemPrefab, currencyImage, false);

        description.text = string.Format(Singleton<LocalizationManager>.Instance.GetLocalizationText(iap.descriptionBuy), iap.givenAmount);

        ShowPopup();
    }
}
