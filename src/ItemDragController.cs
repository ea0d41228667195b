/*
 * Handles pointer input on a shop item. A press shows the info popup. Dragging a movable item
 * moves it with the pointer and publishes its currency id and item in the static currency and
 * itemStatic fields, which ItemDropOffAreaController.OnDrop reads when the item is released over a
 * building slot. Ending the drag puts the item back, clears currency and restores its colour.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class ItemDragController : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IBeginDragHandler, IDragHandler, IEndDragHandler   {
    #region Fields

    private Vector3 originalPos;
    private Transform parent;
    private bool movable;
    string currency_id;
    /// <summary>
    /// Set only while a movable item is being dragged. A drop area treats null as nothing being
    /// dragged.
    /// </summary>
    public static string currency = null;
    public static Item itemStatic;
    InfoPopupController info;
    Item item;
    ItemController itemController;
    Transform originalParentForInfo;
    #endregion Fields



    #region Methods

    public void Init(string currency_id, InfoPopupController info, Item item, bool movable = false)
    {
        this.currency_id = currency_id;
        this.info = info;
        this.item = item;
        originalParentForInfo = this.info.transform.parent;
        this.movable = movable;
        itemController = transform.parent.gameObject.GetComponent<ItemController>();
    }

    public void MarkUnamovable()
    {
        movable = false;
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        info.Init(item, gameObject);
        info.gameObject.SetActive(true);
        // Moving the popup to last sibling makes it draw above its siblings.
        info.gameObject.transform.SetAsLastSibling();
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        info.gameObject.SetActive(false);
    }

    public void OnBeginDrag(PointerEventData eventData)
    {

        if (movable)
        {
            itemStatic = item;
            info.Init(item, gameObject);
            currency = currency_id;
            originalPos = this.transform.position;
            // With raycasts off, the pointer hits the drop area underneath instead of the dragged
            // item, so the drop area's OnDrop can receive the release.
            GetComponent<CanvasGroup>().blocksRaycasts = false;
            parent = transform.parent;
            this.info.gameObject.SetActive(false);
            // Only a tint; the drag still goes ahead when hasEnough is false.
            if (!info.hasEnough)
                itemController.ItemNotAvailable();
        }

    }
    /***
* Function that changes the position of the shop item to
* whereever the user has dragged it 
*/
    public void OnDrag(PointerEventData eventData)
    {
        if (movable)
        {
            // Follows the mouse position rather than eventData, keeps the original z and lifts the
            // item by 0.5 world units.
            Vector3 pz = Camera.main.ScreenToWorldPoint(Input.mousePosition);
            pz.z = originalPos.z;
            pz.y += 0.5f;
            transform.position = pz;
        }
    }

    public void OnEndDrag(PointerEventData eventData)
    {
        if (movable)
        {
            this.transform.position = originalPos;
            currency = null;
            GetComponent<CanvasGroup>().blocksRaycasts = true;
        }
        // Runs for immovable items too; BackToColor skips locked ones itself.
        itemController.BackToColor();
    }
    #endregion Methods
}
