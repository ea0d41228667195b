/*
 * Sets up one shop item: a dark outlined silhouette and a coloured copy of the currency's UI art,
 * a drag handler, and a locked look for currencies not yet unlocked. While a drag lacks resources,
 * the coloured copy is tinted and later tinted back.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;

public class ItemController : MonoBehaviour
{
    #region Inspectora
    [SerializeField]
    GameObject LockedIcon;
    [SerializeField]
    GameObject itemPosition;
    [SerializeField]
    Material blackoutMaterial;
    [SerializeField]
    Vector2 whiteBorderSize;
    [SerializeField]
    Color colorWhenNotAvailable;
    #endregion
    #region Fields
    GameObject image;
    Item item;
    #endregion
    public void Init(Item item, Currency currency, GameObject Info)
    {
        this.item = item;
        // This first copy gets the blackout material and an outline of whiteBorderSize. The second
        // copy is created later, becomes a later sibling, and so draws on top of it.
        var instance = AssetHelper.InstantiateAsset(currency.asset_ui, itemPosition.transform, false);
        instance.GetComponent<Image>().material = blackoutMaterial;
        instance.AddComponent<NicerOutline>().effectDistance = whiteBorderSize;
        image = AssetHelper.InstantiateAsset(currency.asset_ui, itemPosition.transform, false);
        var dragController = itemPosition.GetComponent<ItemDragController>();

        // Starts movable and is made immovable below if the item is locked.
        // ItemDragController.Init looks for this component on its own object's parent, so
        // itemPosition must be a direct child of this object.
        dragController.Init(currency.id, Info.GetComponent<InfoPopupController>(), item, true);
        if (!Singleton<PlayerManager>.Instance.IsThisUnlocked(item.currency_id))
        {
            LockedIcon.SetActive(true);
            dragController.MarkUnamovable();
            Color c = image.GetComponent<Image>().color;
            c.a = 0.5f;
            image.GetComponent<Image>().color = c;
            instance.GetComponent<Image>().color = c;

        }
    }
    public void ItemNotAvailable()
    {
        // Locked items are skipped, so they keep their half alpha. The tint takes 0.5 seconds.
        if (Singleton<PlayerManager>.Instance.IsThisUnlocked(item.currency_id))
            image.GetComponent<Image>().DOColor(colorWhenNotAvailable, 0.5f);
    }
    public void BackToColor()
    {
        // As in ItemNotAvailable, a locked item keeps its half-alpha look.
        if (Singleton<PlayerManager>.Instance.IsThisUnlocked(item.currency_id))
            image.GetComponent<Image>().DOColor(Color.white, 0.5f);
    }
    //test method
    public void DebugGiveCurrency()
    {
        // Does nothing unless AppConfig.debug is set.
        if(AppConfig.debug)
        Singleton<PlayerManager>.Instance.GiveInGameCurrency(item.currency_id,1,0); 
    }
}
