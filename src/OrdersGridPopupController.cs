/*
 * Lists the player's current orders as a grid of items, rebuilt from the player manager each time
 * the popup opens.
 */
using Jalvinix.Common;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class OrdersGridPopupController : PopupBaseController
{
    [Header("Order Content")]
    [SerializeField] private GameObject ordersContainer;

    [Header("Prefabs References")]
    [SerializeField] private GameObject orderItemPrefab;

    List<OrderData> availableOrders = new List<OrderData>();

    public void Init()
    {
        availableOrders = Singleton<PlayerManager>.Instance.RefreshCurrentOrders();

        Utils.RemoveAllChildren(ordersContainer.transform);

        // Populate implementation
        for (int i = 0; i < availableOrders.Count; i++)
        {
            GameObject orderItem = AssetHelper.InstantiateAsset<GameObject>(orderItemPrefab, ordersContainer.transform, false);
            OrderItemController orderItemController = orderItem.GetComponent<OrderItemController>();
            // Whatever an item reports, finished or not, the whole grid is refreshed and rebuilt,
            // so no item keeps stale data.
            orderItemController.Init(availableOrders[i], (theOrder, completed) =>
            {
                Init();
            });
        }
    }

    public override void ShowPopup()
    {
        base.ShowPopup();

        // Every opening reloads the orders from the player manager.
        Init();
    }
}
