/*
 * Displays one currency's icon and amount and shows an info popup while the icon is pressed. Init
 * must run before any pointer event. It looks up the currency definition by id, instantiates its
 * UI asset under currencyPosition and marks it unmovable. It can also subscribe to currency
 * changes. It caches the InfoCurrencyPopup controller that the pointer handlers use.
 */
using TMPro;
using UnityEngine;
using System.Linq;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class CurrencyController : MonoBehaviour, IPointerDownHandler,  IPointerUpHandler
{
    [SerializeField]
    private Transform currencyPosition;
    [SerializeField]
    private Text currencyAmount;

    private Currency currency;

    private InfoCurrencyPopupController icpc;

    public void Init(string currency_id, int amount, bool ShouldListenForChanges = true)
    {
        this.currency = Singleton<DAO>.Instance.data.Parameters.Currency.FirstOrDefault(x => x.id == currency_id);

        currencyAmount.text = amount.ToString();

        GameObject go = AssetHelper.InstantiateAsset(currency.asset_ui, currencyPosition, false);

        ItemDragController dragController = go.GetComponent<ItemDragController>();
        if (dragController != null)
        {
            // The icon is display only, so any drag behaviour on the asset is switched off.
            dragController.MarkUnamovable();
        }

        if (ShouldListenForChanges)
        {
            // Removing the handler before adding it means calling Init again still leaves one
            // subscription.
            Singleton<PlayerManager>.Instance.OnChangeInGameCurrency -= PlayerManager_OnChangeInGameCurrency;
            Singleton<PlayerManager>.Instance.OnChangeInGameCurrency += PlayerManager_OnChangeInGameCurrency;
        }

        icpc = Singleton<PopupManager>.Instance.GetPopup("InfoCurrencyPopup").GetComponent<InfoCurrencyPopupController>();
    }

    private void PlayerManager_OnChangeInGameCurrency(string currencyName, int oldamount, int newAmount, bool newCurrency = false, Vector3? worldPositionChangeOrigin = default(Vector3?))
    {
        // Updates only for this currency and only while the Text reference is still set.
        if (currencyName == this.currency.id && currencyAmount != null)
        {
            currencyAmount.text = newAmount.ToString();
        }
    }
    public void OnPointerDown(PointerEventData eventData) 
    {
        // The popup stays visible from press to release and is anchored at this object's position.
        icpc.Init(currency, this.transform.position, false);
    }

    public void OnPointerUp(PointerEventData eventData) 
    {
        icpc.HidePopup();
    }

    void OnDestroy()
    {
        // The unsubscribe is skipped when PlayerManager's instance is null.
        if(Singleton<PlayerManager>.Instance != null)
        {
            Singleton<PlayerManager>.Instance.OnChangeInGameCurrency -= PlayerManager_OnChangeInGameCurrency;
        }
    }
}
