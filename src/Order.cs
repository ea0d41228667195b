/*
 * An order row, plus the static helpers that decide which orders a player sees. An order is
 * eligible when the player's level lies in its inclusive min to max range. The OrdersPerLevel row
 * for that level caps how many orders are offered and sets the wait before the next one. When more
 * orders are eligible than the cap, the helpers draw that many by weight without repeats. A pLvl
 * of -1 means the player's current level.
 */
using Jalvinix.Common;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

[Serializable]
public class Order : BaseDAO {

    public string id;
    public int playerLevelMin;
    public int playerLevelMax;
    public string requirementsId;
    public string rewardsId;
    public int weight;
    public string orderName;
    public string orderLore;
    public string accelerates_with_currency;

    public bool isFullfilled {
        get {
            return AreRequirementsFulfilled(this);
        }
    }

    public int secondsForNextOrderOnComplete {
        get {
            return GetSecondsToNextOrderByPlayerLevel(true);
        }
    }

    public int secondsForNextOrderOnReject {
        get {
            return GetSecondsToNextOrderByPlayerLevel(false);
        }
    }

    public static bool AreRequirementsFulfilled(Order order) {

        // Gathers the requirement rows that share requirementsId and checks each against the
        // player's in-game currency amount. With no rows, the order counts as fulfilled.
        var requirements = DAO.Instance.data.Orders.OrderRequirement.Where(x => x.id == order.requirementsId).ToList();
        foreach (var requirement in requirements) {
            int amount = PlayerManager.Instance.GetInGameCurrencyAmount(requirement.currencyId);
            if (amount < requirement.amount) {
                return false;
            }
        }

        return true;
    }

    /// <summary>
    /// Returns the per-level wait for the next order, either the completed value or the rejected
    /// value, as stored.
    /// </summary>
    public static int GetSecondsToNextOrderByPlayerLevel(bool completed, int pLvl = -1) {
        if (pLvl == -1) {
            pLvl = PlayerManager.Instance.GetPlayerLevel();
        }

        var currentLevelElement = OrdersPerLevel.GetOrdersPerLevelByPlayerLevel(pLvl);

        return completed ? currentLevelElement.timeToNextOnCompleted : currentLevelElement.timeToNextOnRejected;
    }

    public static int GetAvailabeAmountOfOrders(int pLvl = -1) {
        if (pLvl == -1) {
            pLvl = PlayerManager.Instance.GetPlayerLevel();
        }

        return OrdersPerLevel.GetOrdersPerLevelByPlayerLevel(pLvl).ordersAmount;
    }

    public static List<Order> GetAllOrdersByPlayerLevel(int pLvl = -1) {
        if (pLvl == -1) {
            pLvl = PlayerManager.Instance.GetPlayerLevel();
        }

        // Both bounds are inclusive: an order for levels 3 to 5 shows at levels 3, 4 and 5.
        return DAO.Instance.data.Orders.Order.Where(x => pLvl >= x.playerLevelMin && pLvl <= x.playerLevelMax).ToList();
    }

    public static List<Order> GetAvailableOrdersByPlayerLevel(int pLvl = -1) {
        if (pLvl == -1) {
            pLvl = PlayerManager.Instance.GetPlayerLevel();
        }

        int amountAvalilable = GetAvailabeAmountOfOrders(pLvl);

        var allOrdersAv = GetAllOrdersByPlayerLevel(pLvl);

        // A weighted draw happens only when more orders are eligible than the cap. For example, 6
        // eligible orders with a cap of 4 draw 4. Otherwise all eligible orders are returned in
        // table order.
        if (allOrdersAv != null && amountAvalilable < allOrdersAv.Count) {
            return SelectRandomOrdersWeightedAndCapped(amountAvalilable, allOrdersAv);
        }

        return allOrdersAv;
    }

    static public List<Order> SelectRandomOrdersWeightedAndCapped(int amountOfOrders, List<Order> fullOrdersList = null) {
        if (fullOrdersList == null) {
            // With no list given, the draw starts from GetAvailableOrdersByPlayerLevel, which is
            // already capped for the current level.
            fullOrdersList = GetAvailableOrdersByPlayerLevel();
        }

        var selectedOrders = new List<Order>();
        // Stops at the requested count or when the list runs out, so fewer orders than asked can
        // come back.
        while (amountOfOrders > 0 && fullOrdersList.Count > 0) {
            // Weights are rebuilt on each pass because the list shrinks, and the returned index
            // refers to fullOrdersList.
            var orderWeights = fullOrdersList.Select(x => x.weight).ToList();
            var index = Utils.ReturnRandomElementWithWeight(orderWeights, fullOrdersList.Sum(x => x.weight));

            var selectedOrder = fullOrdersList[index];
            selectedOrders.Add(selectedOrder);
            // Removing the pick prevents repeats. It also shrinks the list the caller passed in.
            fullOrdersList.RemoveAt(index);
            amountOfOrders--;
        }

        return selectedOrders;
    }

    /// <summary>
    /// Starts from every order valid at the current level, leaves out those in
    /// dontIncludeOrdersList, then draws by weight.
    /// </summary>
    static public List<Order> GetRandomOrdersWeightedAndCapped(int amountOfOrders, List<Order> dontIncludeOrdersList = null) {
        var availableOrders = GetAllOrdersByPlayerLevel();
        if (dontIncludeOrdersList != null) {
            // Except also drops duplicate entries and compares orders with their default equality.
            availableOrders = availableOrders.Except(dontIncludeOrdersList).ToList();
        }

        return SelectRandomOrdersWeightedAndCapped(amountOfOrders, availableOrders);
    }
}
