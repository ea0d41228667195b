using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static GameWorld;

// J13 orders at the main building, J14 the ad boost, J36 the orders board, J15 the NPC house.
public class OrdersTests
{
    const string AdBoost = "AD_ORDER_BOOST";
    /// <summary>
    /// A NEW order is one that can be picked and shipped.
    /// </summary>
    const OrderStatus Open = OrderStatus.NEW;

    static PlayerManager P => Player;
    static Order Def(OrderData d) => DAO.Instance.data.Orders.Order.First(x => x.id == d.orderId);
    static List<OrderRequirement> Reqs(OrderData d) => DAO.Instance.data.Orders.OrderRequirement.Where(x => x.id == Def(d).requirementsId).ToList();
    /// <summary>
    /// Each reward row is rounded up after scaling, so a quantity of 5 at factor 1.5 gives 8.
    /// Passing a null item picks the rows without an item id, which the shipping test counts as
    /// experience.
    /// </summary>
    static int Reward(OrderData d, string item, float factor = 1f) =>
        DAO.Instance.data.Rewards.Reward.Where(x => x.rewardId == Def(d).rewardsId && x.itemId == item).Sum(x => Mathf.CeilToInt(x.quantity * factor));
    static int Amount(string currency) => P.GetInGameCurrencyAmount(currency);
    static Currency Cur(string id) => DAO.Instance.data.Parameters.Currency.First(c => c.id == id);
    static NPCConfig House => DAO.Instance.data.Minigame.NPCConfig.First();
    static bool Shows(Component c, string part) => Get<GameObject>(c, part).activeSelf;
    static T Card<T>(Component popup, int i) => Get<GameObject>(popup, "ordersContainer").transform.GetChild(i).GetComponent<T>();
    /// <summary>
    /// This is -1 when no order is open, and indexing with it then throws.
    /// </summary>
    static int FirstOpen() => P.PeekCurrentOrders().FindIndex(o => o.status == Open);

    /// <summary>
    /// Distinct is needed because ToDictionary throws on a repeated currency, such as COIN appended
    /// to requirements that already include it.
    /// </summary>
    static Dictionary<string, int> Has(IEnumerable<string> currencies) => currencies.Distinct().ToDictionary(c => c, Amount);

    static void Spent(List<OrderRequirement> reqs, Dictionary<string, int> had) => reqs.ForEach(r => Assert.Equal(had[r.currencyId] - r.amount, Amount(r.currencyId)));

    static void Cooldown(OrderData d, bool completed)
    {
        int s = Order.GetSecondsToNextOrderByPlayerLevel(completed);
        Assert.Equal(completed ? OrderStatus.COMPLETED : OrderStatus.REJECTED, d.status);
        // The deadline is set while the action runs, so it may lie up to 5 seconds short of the
        // full cooldown.
        Assert.InRange((d.whenShouldDie - DateTime.Now).TotalSeconds, s - 5, s);
    }

    static void Give(IEnumerable<OrderRequirement> reqs) => reqs.ToList().ForEach(r => P.GiveInGameCurrency(r.currencyId, r.amount));

    /// <summary>
    /// Spending the whole stock leaves the currency at zero.
    /// </summary>
    static void Empty(string currency) => P.SpendInGameCurrency(currency, Amount(currency));
    static void PayWithGems() => Popup<ConversionToCurrencyPopupController>("ConversionToCurrencyPopup").PayTheDifference();

    // The explorer's fee, given to the player first.
    static Dictionary<string, int> Fee()
    {
        Dictionary<string, int> fee = DAO.Instance.data.Minigame.NPCRequiredCurrency.Where(x => x.id == House.npc_currency_required_id)
            .ToDictionary(x => x.currency_id, x => x.amount);
        // Add throws if the paid currency is already among the required currencies.
        fee.Add(House.currency_to_pay, House.currency_amount_to_pay);
        foreach (KeyValuePair<string, int> f in fee)
            P.GiveInGameCurrency(f.Key, f.Value);
        return fee;
    }

    // Earlier tests' cooldowns are over (as after a break); no boost runs unless a test starts one.
    static void Settle()
    {
        // A deadline of MinValue means the order has no cooldown, so only orders with a deadline
        // are moved into the past.
        foreach (OrderData o in P.PeekCurrentOrders().Where(o => o.whenShouldDie != DateTime.MinValue))
            o.whenShouldDie = DateTime.Now.AddSeconds(-1);
        // An end time in the past makes the boost count as over.
        P.AddBoost(AdBoost, DateTime.Now.AddSeconds(-1));
    }

    static void Tap(BuildingController bc)
    {
        // The click goes straight to the click controller, without any input, and three frames let
        // the popup open.
        ClickBuildingController.Instance.ClickOnbuilding(bc, bc.building, bc.GetBuildingId());
        EngineHost.Run(3);
    }

    static SimpleOrdersPopupController OpenOrders()
    {
        Settle();
        SimpleOrdersPopupController popup = OrdersScene.OrdersPopup();
        Tap(Placed("mainBuilding"));
        Assert.True(popup.IsVisible());
        return popup;
    }

    static OrdersGridPopupController OpenBoard()
    {
        OrdersGridPopupController board = OrdersScene.OrdersBoard();
        board.ShowPopup();
        EngineHost.Run(2);
        return board;
    }

    // The house back home and emptied first, as a finished earlier trip would leave it.
    static NPCOrderPopupController OpenHouse()
    {
        NPCOrderPopupController popup = OrdersScene.HousePopup();
        BuildingController house = Placed("npcHouse");
        // A house whose opening time is not MinValue is still out or holds loot, so the trip is
        // finished and collected first.
        if (P.GetNPCBuilding(house.building).whenToOpen != DateTime.MinValue)
        {
            P.FinishNPCQuest(house.building.id);
            P.CollectNPCLoot(house.building.id);
        }
        Tap(house);
        Assert.True(popup.IsVisible());
        return popup;
    }

    static void Close(PopupBaseController popup)
    {
        popup.HidePopup();
        // A second lets the hide finish before the next popup opens.
        EngineHost.RunFor(1f);
    }

    static SpeedUpPopupController SpeedUp()
    {
        // Two frames let a popup that was just asked for open before it is fetched.
        EngineHost.Run(2);
        return Popup<SpeedUpPopupController>("SpeedUpPopup");
    }

    [Fact]
    public void ShipsAFulfilledOrderAtTheMainBuilding()
    {
        SimpleOrdersPopupController popup = OpenOrders();
        List<OrderData> orders = P.PeekCurrentOrders();
        Assert.Equal(Order.GetAvailabeAmountOfOrders(), orders.Count);
        // Every player level must have its own orders-per-level entry.
        Assert.All(DAO.Instance.data.Minigame.PlayerLevel, l => Assert.Equal(l.id, OrdersPerLevel.GetOrdersPerLevelByPlayerLevel(l.id).level));
        int i = FirstOpen();
        OrderData data = orders[i];
        Give(Reqs(data));
        int ready = orders.Count(o => o.status == Open && Def(o).isFullfilled);
        Assert.Equal(ready.ToString(), Get<InGameNotificationBubbleProxy>(popup, "inGameNotificationProxy").inGameNotificationBubbleGO.GetComponent<Text>().text);
        Card<SimpleOrderItemController>(popup, i).SelectOrder();
        Animator box = Placed("mainBuilding").buildingArt.GetComponent<Animator>();
        // The added state name lets the box's animator stub enter the numbered idle state.
        box.StateNames.Add("boxidle 1");
        Dictionary<string, int> had = Has(Reqs(data).Select(r => r.currencyId).Append("COIN"));
        long xp = P.GetPlayerExperience();
        int level = P.GetPlayerLevel(), counter = P.GetActionCounter(ActionType.COMPLETE_ORDER), shipped = 0;
        PlayerManager.OrderShiped onShip = o => shipped++;
        P.OnOrderShiped += onShip;
        popup.OnShipOrderTap();
        P.OnOrderShiped -= onShip;

        Spent(Reqs(data), had);
        // Level-ups caused by the shipment may also grant coins, so LevelUps adds them from the
        // level held before shipping.
        Assert.Equal(had["COIN"] + Reward(data, "COIN") + LevelUps("COIN", level), Amount("COIN"));
        // Experience is capped at what the highest level requires.
        Assert.Equal(Math.Min(xp + Reward(data, null), PlayerLevel.GetMaxLevel().exp_required), P.GetPlayerExperience());
        Assert.Equal(counter + 1, P.GetActionCounter(ActionType.COMPLETE_ORDER));
        Assert.Equal(1, shipped);
        Cooldown(data, true);
        // The saved order keeps its position i.
        Assert.Equal(OrderStatus.COMPLETED, Saved().currentOrdersData[i].status);
        EngineHost.Run(1);
        Assert.True(Shows(Card<SimpleOrderItemController>(popup, i), "notAvailableYetContainer"));
        // A second shipment in this opening, past the box's last numbered idle state: the box rests in that one.
        int j = FirstOpen();
        Give(Reqs(P.PeekCurrentOrders()[j]));
        Card<SimpleOrderItemController>(popup, j).SelectOrder();
        popup.OnShipOrderTap();
        Assert.True(box.GetCurrentAnimatorStateInfo(0).IsName("boxidle 1"));
        box.StateNames.Remove("boxidle 1");
        Close(popup);
        // Closing the popup sends the box into "boxout".
        Assert.True(Placed("mainBuilding").buildingArt.GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).IsName("boxout"));
    }

    [Fact]
    public void RejectsAnOrderThenSkipsItsCooldownWithGems()
    {
        SimpleOrdersPopupController popup = OpenOrders();
        int i = FirstOpen();
        OrderData data = P.PeekCurrentOrders()[i];
        Card<SimpleOrderItemController>(popup, i).OnRejectOrderTap();
        // A rejection is confirmed through the speed-up popup.
        SpeedUp().OnYesButtonTap();
        Cooldown(data, false);
        EngineHost.RunFor(1f);
        Assert.False(SpeedUp().IsVisible());

        P.GiveInGameCurrency("GEM", 10);
        int gems = Amount("GEM");
        // The price is taken from the time left before the tap, the same time the charge is made
        // for.
        int cost = SpeedUpManager.Instance.GetCost((data.whenShouldDie - DateTime.Now).TotalSeconds, "CURRENCY");
        Card<SimpleOrderItemController>(popup, i).OnForceNewOrderTap();
        SpeedUp().OnYesButtonTap();
        Assert.Equal(gems - cost, Amount("GEM"));
        // The rejected order is replaced, and the new one sits in the same slot.
        Assert.DoesNotContain(data, P.PeekCurrentOrders());
        Assert.Equal(Open, P.PeekCurrentOrders()[i].status);
        Assert.Equal(P.PeekCurrentOrders()[i].orderId, Saved().currentOrdersData[i].orderId);
        Close(popup);
    }

    [Fact]
    public void AnAdBoostsOrderRewardsWhileItRuns()
    {
        SimpleOrdersPopupController popup = OpenOrders();
        Boost boost = DAO.Instance.data.Minigame.Boost.First(x => x.id == AdBoost);
        popup.ViewAdForBoost();
        // The boost lasts availableFor seconds, less up to 5 for time spent in the test.
        Assert.InRange((P.GetTimeWhenBoostEnd(AdBoost) - DateTime.Now).TotalSeconds, boost.availableFor - 5, boost.availableFor);
        Assert.True(Saved().boost[AdBoost] > DateTime.Now);

        int i = FirstOpen();
        OrderData data = P.PeekCurrentOrders()[i];
        Give(Reqs(data));
        Card<SimpleOrderItemController>(popup, i).SelectOrder();
        int coins = Amount("COIN"), level = P.GetPlayerLevel();
        popup.OnShipOrderTap();
        // Each coin reward row is scaled by the boost factor before rounding up.
        Assert.Equal(coins + Reward(data, "COIN", boost.currency_boost) + LevelUps("COIN", level), Amount("COIN"));

        // The boost runs out (its timer stops) while the shipped order's cooldown counts down.
        DateTime end = DateTime.Now.AddSeconds(0.5);
        // Boosts are timed by the clock, so the boost is set to end half a second from now.
        P.AddBoost(AdBoost, end);
        popup.Init();
        EngineHost.Run(1);
        Text cooldown = Card<Transform>(popup, i).Find("Timer/countdownText").GetComponent<Text>();
        // Real time must pass, so frames are stepped with short sleeps until 0.7 seconds after the
        // end.
        while (DateTime.Now < end.AddSeconds(0.7))
        {
            EngineHost.Step(0.1f);
            Thread.Sleep(20);
        }
        Assert.False(Shows(popup, "TimerGO"));
        // The text is overwritten so that a later change can only come from the cooldown timer
        // still running.
        cooldown.text = "stopped";
        EngineHost.RunFor(1f);
        Assert.NotEqual("stopped", cooldown.text);
        Close(popup);
    }

    [Fact]
    public void TheOrdersBoardShipsRejectsAndRenewsOrders()
    {
        SimpleOrdersPopupController popup = OpenOrders();
        Card<SimpleOrderItemController>(popup, FirstOpen()).SelectOrder();
        Close(popup);
        OrdersGridPopupController board = OpenBoard();
        List<OrderData> orders = P.PeekCurrentOrders();
        OrderData shipped = orders[FirstOpen()], rejected = orders.Last(o => o.status == Open);
        Give(Reqs(shipped));
        Dictionary<string, int> had = Has(Reqs(shipped).Select(r => r.currencyId));
        Card<OrderItemController>(board, orders.IndexOf(shipped)).OnShipOrderTap();
        Spent(Reqs(shipped), had);
        Cooldown(shipped, true);

        int j = orders.IndexOf(rejected);
        Card<OrderItemController>(board, j).OnRejectOrderTap();
        SpeedUp().OnYesButtonTap();
        Cooldown(rejected, false);
        EngineHost.Run(1);
        P.GiveInGameCurrency("GEM", 10);
        int gems = Amount("GEM");
        int cost = SpeedUpManager.Instance.GetCost((rejected.whenShouldDie - DateTime.Now).TotalSeconds, "CURRENCY");
        Assert.Equal(cost.ToString(), Get<Text>(Card<OrderItemController>(board, j), "unlockOrderPrice").text);
        Card<OrderItemController>(board, j).OnForceGetNewOrder();
        // Asking for a new order only opens the speed-up popup; nothing is charged until it is
        // confirmed.
        Assert.Equal(gems, Amount("GEM"));
        Assert.Equal(cost.ToString(), Get<Text>(SpeedUp(), "speedUpCostText").text);
        SpeedUp().OnYesButtonTap();
        Assert.Equal(gems - cost, Amount("GEM"));
        Assert.DoesNotContain(rejected, P.PeekCurrentOrders());
        Assert.Equal(Open, P.PeekCurrentOrders()[j].status);
        Close(board);

        // The order the main building's popup had picked was shipped here and its cooldown ran out.
        popup = OpenOrders();
        Assert.True(Shows(Card<SimpleOrderItemController>(popup, FirstOpen()), "selectedImagesContainer"));
        Close(popup);
    }

    [Fact]
    public void SendsTheExplorerOutSpeedsItUpAndCollectsTheLoot()
    {
        NPCOrderPopupController popup = OpenHouse();
        Assert.True(Shows(popup, "idle"));
        Dictionary<string, int> fee = Fee(), had = Has(fee.Keys);
        popup.GoButton();
        NPCData data = P.GetAllNPCHouses()[House.building_id];
        foreach (KeyValuePair<string, int> f in fee)
            Assert.Equal(had[f.Key] - f.Value, Amount(f.Key));
        // The trip lasts between min_time_took and max_time_took, less up to 5 seconds for time
        // spent in the test.
        Assert.InRange((data.whenToOpen - DateTime.Now).TotalSeconds, House.min_time_took - 5, House.max_time_took);
        Assert.NotEmpty(data.prizes);
        Assert.Equal(data.whenToOpen, Saved().npcConfig[House.building_id].whenToOpen);
        Assert.True(Shows(popup, "onGoing"));

        P.GiveInGameCurrency("GEM", 10);
        int gems = Amount("GEM");
        // The price is read from the ongoing pay button's label.
        int cost = int.Parse(Get<Text>(Get<PayButtonController>(popup, "pbc"), "value").text);
        popup.SpeedUpButton();
        Assert.Equal(gems - cost, Amount("GEM"));
        Assert.True(Saved().npcConfig[House.building_id].whenToOpen < DateTime.Now);
        Assert.True(Shows(popup, "done"));

        List<Reward> prizes = data.prizes.ToList();
        had = Has(prizes.Where(r => r.type == "CURRENCY").Select(r => r.itemId));
        int level = P.GetPlayerLevel(), trips = data.counter;
        popup.CollectButton();
        foreach (KeyValuePair<string, int> c in had)
            Assert.Equal(c.Value + prizes.Where(r => r.itemId == c.Key).Sum(r => r.quantity) + LevelUps(c.Key, level), Amount(c.Key));
        // Collecting the loot does not change the house's trip counter.
        Assert.Equal(trips, P.GetAllNPCHouses()[House.building_id].counter);
        Assert.Equal(DateTime.MinValue, Saved().npcConfig[House.building_id].whenToOpen);
        Assert.True(Shows(popup, "idle"));
        EngineHost.Run(1);
        // The idle view shows exactly one toy.
        Assert.Equal(1, Get<Transform>(popup, "toyTransform").childCount);
        Close(popup);
    }

    // The gem conversion prices the short currencies and takes their stock; the caller pays the rest.
    [Fact]
    public void PayingTheMissingPartWithGemsChargesEveryRequirement()
    {
        // The popup: an order of two requirements (others rejected until one comes), the second one missing.
        SimpleOrdersPopupController popup = OpenOrders();
        // At most 40 rejections are tried, looking for an open order with at least two
        // requirements.
        for (int n = 0; n < 40 && !P.PeekCurrentOrders().Any(o => o.status == Open && Reqs(o).Count > 1); n++)
        {
            Card<SimpleOrderItemController>(popup, FirstOpen()).OnRejectOrderTap();
            SpeedUp().OnYesButtonTap();
            Settle();
            popup.Init();
            EngineHost.Run(1);
        }
        int i = P.PeekCurrentOrders().FindIndex(o => o.status == Open && Reqs(o).Count > 1);
        OrderData data = P.PeekCurrentOrders()[i];
        List<OrderRequirement> reqs = Reqs(data);
        Give(reqs);
        // Only the second requirement is missing, so the gem price covers its full amount.
        Empty(reqs[1].currencyId);
        P.GiveInGameCurrency("GEM", 50);
        int first = Amount(reqs[0].currencyId), gems = Amount("GEM"), level = P.GetPlayerLevel();
        Card<SimpleOrderItemController>(popup, i).SelectOrder();
        popup.OnShipOrderTap();
        PayWithGems();
        // Gems paid are gem_value times the missing amount; a gem_value of 2 for 5 units costs 10
        // gems.
        Assert.Equal(gems - Cur(reqs[1].currencyId).gem_value * reqs[1].amount + Reward(data, "GEM") + LevelUps("GEM", level), Amount("GEM"));
        Assert.Equal(first - reqs[0].amount, Amount(reqs[0].currencyId));
        Assert.Equal(OrderStatus.COMPLETED, data.status);
        Close(popup);

        // The board: the first requirement missing.
        OrdersGridPopupController board = OpenBoard();
        data = P.PeekCurrentOrders()[FirstOpen()];
        reqs = Reqs(data);
        Give(reqs);
        Empty(reqs[0].currencyId);
        Dictionary<string, int> had = Has(reqs.Select(r => r.currencyId));
        gems = Amount("GEM");
        level = P.GetPlayerLevel();
        Card<OrderItemController>(board, FirstOpen()).OnShipOrderTap();
        PayWithGems();
        Assert.Equal(gems - Cur(reqs[0].currencyId).gem_value * reqs[0].amount + Reward(data, "GEM") + LevelUps("GEM", level), Amount("GEM"));
        // Every requirement but the missing first one is taken from stock.
        Spent(reqs.Skip(1).ToList(), had);
        Assert.Equal(OrderStatus.COMPLETED, data.status);
        Close(board);

        // The explorer's fee: coins and paint in hand, no wood.
        NPCOrderPopupController house = OpenHouse();
        Dictionary<string, int> fee = Fee();
        // fee["WOOD"] below throws unless the fee includes wood.
        Empty("WOOD");
        had = Has(fee.Keys);
        gems = Amount("GEM");
        house.GoButton();
        PayWithGems();
        Assert.Equal(gems - Cur("WOOD").gem_value * fee["WOOD"], Amount("GEM"));
        foreach (string c in new[] { "COIN", "PAINT" })
            Assert.Equal(had[c] - fee[c], Amount(c));
        Assert.True(Shows(house, "onGoing"));
        Close(house);
    }
}
