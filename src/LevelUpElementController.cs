/*
 * Shows one grid cell for a level-up unlockable, a reward or a currency amount, and shows an info
 * popup while the cell is held down. One of three Init overloads fills the cell. Each one clears
 * the fields the other overloads use, sets the badge and amount text, instantiates an icon chosen
 * by GetAsset and caches the shared info popup. OnPointerDown reads whichever field is set to pick
 * a currency to describe, and OnPointerUp hides the popup.
 */
using Jalvinix.Common;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class LevelUpElementController : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
{
    [SerializeField]
    private GameObject newUnlockable;
    [SerializeField]
    private GameObject Asset;
    [SerializeField]
    private Text Amount;
    /// <summary>
    /// Fetched from the popup manager in every Init. Both pointer handlers return early while it is
    /// null, so a cell pressed before Init shows nothing.
    /// </summary>
    private InfoCurrencyPopupController icpc;

    private Unlockable unlockable;
    private Reward reward;
    private Currency theCurrency;

    public void Init(Unlockable unlockable)
    {
        reward = null;
        theCurrency = null;

        this.unlockable = unlockable;
        // The badge shows only when the player manager reports exactly 1 for this id; 0 or any
        // larger amount hides it.
        newUnlockable.SetActive(Singleton<PlayerManager>.Instance.GetUnlockedAmountForthis(unlockable.unlockable_id) == 1);
        // Unlockables carry no quantity, so the amount label is left blank.
        Amount.text = string.Empty;

        var asset = GetAsset(unlockable.unlockable_id, unlockable.unlockable_type);
        if (!string.IsNullOrEmpty(asset))
        {
            AssetHelper.InstantiateAsset(asset, Asset.transform, false);
        }

        icpc = Singleton<PopupManager>.Instance.GetPopup("InfoCurrencyPopup").GetComponent<InfoCurrencyPopupController>();
    }

    public void Init(Reward reward)
    {
        this.reward = reward;
        theCurrency = null;
        unlockable = null;

        newUnlockable.SetActive(Singleton<PlayerManager>.Instance.GetUnlockedAmountForthis(reward.itemId) == 1);
        Amount.text = reward.quantity.ToString();

        var asset = GetAsset(reward.itemId, reward.type);
        if (!string.IsNullOrEmpty(asset))
        {
            AssetHelper.InstantiateAsset(asset, Asset.transform, false);
        }

        icpc = Singleton<PopupManager>.Instance.GetPopup("InfoCurrencyPopup").GetComponent<InfoCurrencyPopupController>();
    }

    public void Init(Currency c, int quantity)
    {
        reward = null;
        theCurrency = c;
        unlockable = null;

        newUnlockable.SetActive(false);
        Amount.text = quantity.ToString();

        var asset = GetAsset(c.id, UnlockableTypes.CURRENCY.ToString());
        if (!string.IsNullOrEmpty(asset))
        {
            AssetHelper.InstantiateAsset(asset, Asset.transform, false);
        }

        icpc = Singleton<PopupManager>.Instance.GetPopup("InfoCurrencyPopup").GetComponent<InfoCurrencyPopupController>();
    }

    /// <summary>
    /// Maps an id and a type string to a UI asset path. Buildings and currencies use asset_ui from
    /// their data row, and a feature id x yields Prefabs/UI/Feature/x. Any other type, or an id
    /// with no row, returns null, and every Init skips instantiating in that case.
    /// </summary>
    private string GetAsset(string id, string type)
    {
        if (type == UnlockableTypes.BUILDING.ToString())
        {
            var building = Singleton<DAO>.Instance.data.Elements.Building.FirstOrDefault(x => x.id == id);
            if (building != null)
            {
                return building.asset_ui;
            }
        }
        else if (type == UnlockableTypes.CURRENCY.ToString())
        {
            var currency = Singleton<DAO>.Instance.data.Parameters.Currency.FirstOrDefault(x => x.id == id);
            if (currency != null)
            {
                return currency.asset_ui;
            }
        }
        else if (type == UnlockableTypes.FEATURE.ToString())
        {
            return "Prefabs/UI/Feature/" + id;
        }

        return null;
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        if (icpc == null)
        {
            return;
        }

        // Unlockables are matched on the literal type string and rewards on their enum. The set
        // field supplies the id, and an id missing from the currency table shows nothing.
        if ((unlockable != null && unlockable.unlockable_type == "CURRENCY") || 
            (reward != null && reward.typeEnum == RewardTypes.CURRENCY))
        {
            var currencyId = (unlockable != null) ? unlockable.unlockable_id : reward.itemId;
            var currency = Singleton<DAO>.Instance.data.Parameters.Currency.FirstOrDefault(x => x.id == currencyId);
            if (currency != null)
            {
                icpc.Init(currency, transform.position, true);
            }
        }
        else if (theCurrency != null)
        {
            icpc.Init(theCurrency, transform.position, true);
        }
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        if (icpc == null)
        {
            return;
        }

        icpc.HidePopup();
    }
}
