/*
 * Shows one currency requirement: a progress bar of the held amount against the needed amount, the
 * currency's UI asset, a completed check, and a buy button priced in gems for the shortfall. Init
 * stores the requirement and draws it once. While the object is enabled, a currency-change
 * subscription redraws it whenever this same currency changes. BuyMissing relies on the shortfall
 * and gem price left by the latest redraw.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class RequiredUpgradeStorageItemController : MonoBehaviour
{
    [SerializeField]
    ProgressBarController progressBar;
    [SerializeField]
    GameObject AssetContainer;
    [SerializeField]
    Text buttonAmount;
    [SerializeField]
    GameObject buttonGO;
    [SerializeField]
    GameObject completedCheckGO;

    /// <summary>
    /// Cached by RefreshInfo for BuyMissing; missing goes negative when more than needed is held,
    /// and gemCost is only rewritten while short, so it keeps its last value once the requirement
    /// is met.
    /// </summary>
    int missing;
    int gemCost;

    string currency_id;
    int amountNeeded;
    Color colorWhenNotFulfilled, colorFulfilled;

    public void Init(string currency_id, int amountNeeded, Color colorWhenNotFulfilled, Color colorFulfilled)
    {
        this.currency_id = currency_id;
        this.amountNeeded = amountNeeded;
        this.colorWhenNotFulfilled = colorWhenNotFulfilled;
        this.colorFulfilled = colorFulfilled;
        RefreshInfo();
    }

    void RefreshInfo()
    {
        Currency currency = Singleton<DAO>.Instance.data.Parameters.Currency.FirstOrDefault(x => x.id == currency_id);
        var current = Singleton<PlayerManager>.Instance.GetInGameCurrencyAmount(currency.id);
        progressBar.SetRequiredAmountBarType(current, amountNeeded, colorWhenNotFulfilled, colorFulfilled);

        // The asset is replaced on every refresh.
        Jalvinix.Common.Utils.RemoveAllChildren(AssetContainer.transform);
        AssetHelper.InstantiateAsset(currency.asset_ui, AssetContainer.transform);

        // Example: need 10, hold 7 gives missing 3; with a gem_value of 5, gemCost below becomes
        // 15 and the button shows "15".
        missing = amountNeeded - current;
        completedCheckGO.SetActive(current >= amountNeeded);
        if(current >= amountNeeded)
        {
            buttonGO.SetActive(false);
        }
        else
        {
            gemCost = (amountNeeded - current) * currency.gem_value;
            buttonAmount.text = gemCost.ToString();
            buttonGO.SetActive(true);
        }
        
    }

    public void BuyMissing()
    {
        // Both values are zero or negative once the requirement is met, so the button does nothing
        // then.
        if (missing > 0 && gemCost > 0)
        {
            // The callback handed to the conversion window grants exactly the cached shortfall of
            // this item's currency.
            GameUtils.OpenConversionWindowWithoutTable(currency_id, amountNeeded, () => { Singleton<PlayerManager>.Instance.GiveInGameCurrency(currency_id, missing, 0, null, true); });              
        }        
    }

    void OnEnable()
    {
        Singleton<PlayerManager>.Instance.OnChangeInGameCurrency += PlayerManager_OnChangeInGameCurrency;
    }
    
    /// <summary>
    /// Changes to other currencies are ignored; only this item's currency triggers a redraw.
    /// </summary>
    void PlayerManager_OnChangeInGameCurrency(string currencyName, int oldamount, int newAmount, bool newCurrency = false, Vector3? worldPositionChangeOrigin = null)
    {
        if(currencyName == this.currency_id)
        {
            RefreshInfo();
        }        
    }

    /// <summary>
    /// Pairs with OnEnable, so a disabled item stops redrawing.
    /// </summary>
    void OnDisable()
    {
        if (Singleton<PlayerManager>.Instance != null)
        {
            Singleton<PlayerManager>.Instance.OnChangeInGameCurrency -= PlayerManager_OnChangeInGameCurrency;
        }
    }

}
