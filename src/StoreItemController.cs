/*
 * Fills one store row from an IAP entry and forwards its buy button to the owning StoreController.
 */
using Jalvinix.Common;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class StoreItemController : MonoBehaviour
{
    [SerializeField] private Text title;
    [SerializeField] private Text description;
    [SerializeField] private Text amount;
    [SerializeField] private Text price;
    [SerializeField] private Transform currencyContainer;
    [SerializeField] GameObject payButton;
    private IAP iap;
    private StoreController storeController;

    public void Init(IAP iap, StoreController sc)
    {
        this.iap = iap;
        storeController = sc;

        // Each text field is optional; rows lacking one simply skip it.
        if (title != null)
        {
            title.text = LocalizationManager.GetLocalizationTextStatic(iap.givenName);
        }

        if (amount != null)
        {
            amount.text = iap.givenAmount.ToString();
        }

        if(price != null) {
            // The price string comes from IAPController for this IAP's id.
            price.text = Singleton<IAPController>.Instance.GetPrice(iap.id);
        }

        // The container is cleared first, so a re-Init leaves a single item prefab.
        Utils.RemoveAllChildren(currencyContainer);
        AssetHelper.InstantiateAsset(iap.itemPrefab, currencyContainer);
    }

    //called from prefab
    public void Buy()
    {
        // Rows built with a null store, such as the one in the rewards popup, ignore buy presses.
        if(storeController == null) return;

        storeController.Buy(iap);
    }
}
