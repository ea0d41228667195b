/*
 * Runs xUnit tests of the production buildings. xUnit creates a new instance for each test, so the
 * constructor rebuilds the popups before every test and captures the shared player manager. Each
 * test creates its own buildings, taps them, drags items into slots or pays through popups, and
 * then checks the slots, currencies, action counters and saved data. Tests read amounts before
 * acting and assert on differences, because the player's state carries over from earlier tests.
 * Where a test changes the shared DAO data, it puts the entry back right after the call that reads
 * it.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// Production (J09-J12, J20): produce, speed up, unlock slots, collect, storage, gem conversion.
public class ProductionTests
{
    readonly PlayerManager pm;

    public ProductionTests()
    {
        ProductionScene.Popups();
        pm = GameWorld.Player;
    }

    int Amount(string currency)
    {
        return pm.GetInGameCurrencyAmount(currency);
    }

    static IncubatorPopupController Incubator()
    {
        return ProductionScene.Shown<IncubatorPopupController>("IncubatorPopup");
    }

    /// <summary>
    /// Incubator() asserts that the popup is visible before it hides the popup, so closing a popup
    /// that isn't open fails the test. Ten frames then pass so the close can take effect, for
    /// example starting the building's countdown.
    /// </summary>
    static void CloseIncubator()
    {
        Incubator().HidePopup();
        EngineHost.Run(10);
    }

    /// <summary>
    /// Reads the gem price shown on the conversion popup's pay button as text, for example "1".
    /// </summary>
    static string Price(ConversionToCurrencyPopupController conversion)
    {
        return GameWorld.Get<Text>(GameWorld.Get<PayButtonController>(conversion, "pbc"), "value").text;
    }

    // The pointer passes over slot 0 on its way to slot 1: only the release starts an item. The player closes the popup
    // (the building's countdown starts) and reopens it 0.5 s later: both countdowns end once the wood is done.
    [Fact]
    public void OneDragOverTwoSawmillSlotsStartsOneItemThatEndsInTheBuildingsProducts()
    {
        BuildingController bc = ProductionScene.Building("sawmill");
        string id = bc.GetBuildingId();
        // The counter is read before the drag, so only the increment from this drag is checked.
        int produced = pm.GetActionCounter(ActionType.PRODUCE, "WOOD");

        GameWorld.Tap(bc);
        // Item 0 enters drop area 0 and is released on area 1. The save should record one WOOD in
        // slot 0 and nothing in slot 1.
        ProductionScene.Drag(0, 0, 1);
        List<Slot> slots = pm.GetAllSlot(id);
        Assert.Equal("WOOD", slots[0].item_id);
        Assert.Null(slots[1].item_id);
        Assert.Equal(produced + 1, pm.GetActionCounter(ActionType.PRODUCE, "WOOD"));
        // The wood's info (no recipe) took the no-recipe size, with no recipe area.
        InfoPopupController info = GameWorld.Get<GameObject>(Incubator(), "Info").GetComponent<InfoPopupController>();
        Assert.Equal(info.sizeNoRecipe, ((RectTransform)GameWorld.Get<GameObject>(info, "panel").transform).sizeDelta);
        Assert.False(GameWorld.Get<GameObject>(info, "infoRecipe").activeSelf);

        // The slot's end time is set one second ahead, and the same value is kept in done. The
        // wait below uses real clock time, because the countdown compares against DateTime.Now,
        // not against engine frames.
        DateTime done = slots[0].openTime = DateTime.Now.AddSeconds(1);
        CloseIncubator();
        EngineHost.RunFor(0.5f);
        GameWorld.Tap(bc);
        while (DateTime.Now < done)
            Thread.Sleep(20);
        // One more second of frames after the deadline lets both countdowns notice that the wood
        // is done, before the saved products are checked.
        EngineHost.RunFor(1f);
        CloseIncubator();
        Assert.Equal(new[] { "WOOD" }, GameWorld.Saved().buildingInstances[id].capacitySlots);
        Assert.Null(slots[0].item_id);
        Assert.True(bc.transform.Find("Bubble0").gameObject.activeSelf);
    }

    // Another sawmill's countdown (its product due in a second) goes on running while a slot is sped up.
    [Fact]
    public void SpeedingUpASlotPaysGemsForTheItemAndUnlockingASlotPaysItsPrice()
    {
        // This sawmill is created first, with PAINT due in one second, so its countdown runs
        // through the whole speed-up and unlock sequence below.
        BuildingController other = ProductionScene.Building("sawmill", d =>
        {
            d.slots[0].item_id = "PAINT";
            d.slots[0].openTime = DateTime.Now.AddSeconds(1);
        });
        BuildingController bc = ProductionScene.Building("sawmill");
        string id = bc.GetBuildingId();
        // Six gems cover one for the speed-up and five for unlocking slot 2. The checks show the
        // balance dropping from gems to gems - 1 and then to gems - 6.
        pm.GiveInGameCurrency("GEM", 6);
        int gems = Amount("GEM"), wood = Amount("WOOD");

        GameWorld.Tap(bc);
        ProductionScene.Drag(0, 0);
        // While the storage is full the speed-up is not paid: the storage asks to be expanded and the countdown goes on.
        int room = pm.GetStorageCapacity("SPARK_STORAGE") - pm.GetStorageCount("SPARK_STORAGE");
        pm.GiveInGameCurrency("WOOD", room);
        Incubator().GetComponentsInChildren<ItemSlotController>()[0].TapToSpeedUp();
        EngineHost.Run(2);
        ProductionScene.Shown<SpeedUpPopupController>("SpeedUpPopup").OnYesButtonTap();
        EngineHost.Run(3);
        Assert.Equal(gems, Amount("GEM"));
        ProductionScene.Shown<StorageAskForExpandPopupController>("StorageAskForExpandPopup").HidePopup();
        pm.SpendInGameCurrency("WOOD", room);
        Incubator().GetComponentsInChildren<ItemSlotController>()[0].TapToSpeedUp();
        EngineHost.Run(2);
        ProductionScene.Shown<SpeedUpPopupController>("SpeedUpPopup").OnYesButtonTap();
        EngineHost.Run(3);
        Assert.Equal(gems - 1, Amount("GEM"));
        Assert.Equal(wood + 1, Amount("WOOD"));
        Assert.Null(pm.GetAllSlot(id)[0].item_id);

        Incubator().GetComponentsInChildren<ItemSlotController>()[2].TapToUnlockSlot();
        EngineHost.Run(2);
        ProductionScene.Shown<SpeedUpPopupController>("SpeedUpPopup").OnYesButtonTap();
        Assert.Equal(gems - 6, Amount("GEM"));
        Assert.True(GameWorld.Saved().buildingInstances[id].slots[2].isAvailable);

        Stopwatch sw = Stopwatch.StartNew();
        // Frames run in real time until the other sawmill has a product or three seconds pass. The
        // cap ends the loop if the product never arrives, and the assert below then fails.
        EngineHost.RunRealTime(() => pm.GetCapacitySlots(other.GetBuildingId()).Count > 0 || sw.Elapsed.TotalSeconds > 3);
        Assert.Equal(new[] { "PAINT" }, pm.GetCapacitySlots(other.GetBuildingId()));
        CloseIncubator();

        // A slot the data gives no unlock cost opens for nothing.
        BuildingController free = ProductionScene.Building("sawmill");
        // Removing slot 2's cost entry makes the unlock free. The finally block adds the entry
        // back even if a popup assertion throws, so later tests see the full data.
        SlotUnlockCost cost = DAO.Instance.data.Elements.SlotUnlockCost.First(x => x.buildingId == "sawmill" && x.slotIndex == 2);
        DAO.Instance.data.Elements.SlotUnlockCost.Remove(cost);
        try
        {
            GameWorld.Tap(free);
            Incubator().GetComponentsInChildren<ItemSlotController>()[2].TapToUnlockSlot();
            EngineHost.Run(2);
            ProductionScene.Shown<SpeedUpPopupController>("SpeedUpPopup").OnYesButtonTap();
        }
        finally
        {
            DAO.Instance.data.Elements.SlotUnlockCost.Add(cost);
        }
        // The balance is still gems - 6, so the free unlock spent no gems.
        Assert.Equal(gems - 6, Amount("GEM"));
        Assert.True(pm.GetAllSlot(free.GetBuildingId())[2].isAvailable);
        CloseIncubator();
    }

    [Fact]
    public void EachTapOnABuildingWithProductsCollectsOneUntilTheStorageIsFull()
    {
        ProductionScene.Storage();
        // Three products are waiting: two taps collect WOOD and then PAINT, and the last WOOD
        // stays. Each collection adds one to the COLLECT counter.
        BuildingController bc = ProductionScene.Building("sawmill", d => d.capacitySlots.AddRange(new[] { "WOOD", "PAINT", "WOOD" }));
        string id = bc.GetBuildingId();
        int wood = Amount("WOOD"), paint = Amount("PAINT"), collected = pm.GetActionCounter(ActionType.COLLECT, "");

        GameWorld.Tap(bc);
        GameWorld.Tap(bc);
        Assert.Equal(wood + 1, Amount("WOOD"));
        Assert.Equal(paint + 1, Amount("PAINT"));
        Assert.Equal(collected + 2, pm.GetActionCounter(ActionType.COLLECT, ""));
        Assert.Equal(new[] { "WOOD" }, pm.GetCapacitySlots(id));
        Assert.False(bc.transform.Find("Bubble0").gameObject.activeSelf);

        // With the storage filled, the third tap leaves the WOOD in the building. WOOD only rises
        // by the gift, and the expand prompt appears and leads to the buy-storage popup.
        int room = pm.GetStorageCapacity("SPARK_STORAGE") - pm.GetStorageCount("SPARK_STORAGE");
        pm.GiveInGameCurrency("WOOD", room);
        GameWorld.Tap(bc);
        Assert.Equal(new[] { "WOOD" }, pm.GetCapacitySlots(id));
        Assert.Equal(wood + 1 + room, Amount("WOOD"));
        ProductionScene.Shown<StorageAskForExpandPopupController>("StorageAskForExpandPopup").GoToStorage();
        EngineHost.Run(3);
        ProductionScene.Shown<BuyStoragePopupController>("BuyStoragePopup");
        pm.SpendInGameCurrency("WOOD", room);
        GameWorld.CloseAll();
    }

    // The upgrade needs 100 coins and 3 paint; the player holds 1 paint and buys the other 2 with gems. Another storage
    // type's level 2 is listed first in the data.
    [Fact]
    public void TheStorageShowsItsFillAndItsUpgradeBuysTheMissingPartWithGemsAndRaisesTheCapacity()
    {
        GameWorld.Tap(ProductionScene.Storage());
        StoragePopupController list = ProductionScene.Shown<StoragePopupController>("SparkStoragePopup");
        // Spending all the paint and giving one back sets it to exactly 1 whatever earlier tests
        // left. Row 1 then lacks 2 paint, which the two gems buy.
        pm.SpendInGameCurrency("PAINT", Amount("PAINT"));
        pm.GiveInGameCurrency("PAINT", 1);
        pm.GiveInGameCurrency("COIN", 100);
        pm.GiveInGameCurrency("GEM", 2);
        int coins = Amount("COIN"), gems = Amount("GEM"), capacity = pm.GetStorageCapacity("SPARK_STORAGE");
        // The fill is shown as count/capacity, for example "12/40" for 12 items in a storage of
        // 40.
        Assert.Equal(pm.GetStorageCount("SPARK_STORAGE") + "/" + capacity, GameWorld.Get<Text>(list, "amountCapacity").text);

        list.OpenStorageUpgradePopup();
        EngineHost.Run(3);
        BuyStoragePopupController buy = ProductionScene.Shown<BuyStoragePopupController>("BuyStoragePopup");
        buy.GetComponentsInChildren<RequiredUpgradeStorageItemController>()[1].BuyMissing();
        EngineHost.Run(3);
        ProductionScene.Shown<ConversionToCurrencyPopupController>("ConversionToCurrencyPopup").PayTheDifference();
        EngineHost.Run(3);
        Assert.Equal(3, Amount("PAINT"));
        Assert.Equal(gems - 2, Amount("GEM"));
        Assert.Equal(1, GameWorld.Get<GameObject>(buy.GetComponentsInChildren<RequiredUpgradeStorageItemController>()[1], "AssetContainer").transform.childCount);

        // The other type's level 2 has capacity 90. Because the SPARK_STORAGE capacity after the
        // upgrade is checked to be 60, the upgrade must have used its own type's entry and not the
        // first level-2 entry in the list.
        Storage other = new Storage { storage_id = "OTHER_STORAGE", level = 2, amount = 90, required_id = "" };
        DAO.Instance.data.Minigame.Storage.Insert(0, other);
        buy.BuyStorage();
        DAO.Instance.data.Minigame.Storage.Remove(other);
        EngineHost.Run(3);
        Assert.Equal(2, GameWorld.Saved().storage["SPARK_STORAGE"].storageConfig.level);
        Assert.Equal(60, pm.GetStorageCapacity("SPARK_STORAGE"));
        Assert.Equal(coins - 100, Amount("COIN"));
        // The upgrade spent the three paint, the one held and the two bought, and 100 coins.
        Assert.Equal(0, Amount("PAINT"));
        GenericInfoPopupController info = ProductionScene.Shown<GenericInfoPopupController>("GenericInfoPopup");
        // The message is formatted with the capacity from before the upgrade and the new capacity
        // of 60.
        Assert.Equal(string.Format(LocalizationManager.GetLocalizationTextStatic("buy_storage_popup_info_message"), capacity, 60),
            GameWorld.Get<Text>(info, "message").text);
        GameWorld.CloseAll();
    }

    [Fact]
    public void AQueueBuildingChainsItsItemsWhileAParallelOneRunsThemSideBySide()
    {
        // The workshop's TOY_CAR needs the player's unlock, so the level is raised first.
        ProductionScene.ToyUnlocked();
        BuildingController sawmill = ProductionScene.Building("sawmill");
        GameWorld.Tap(sawmill);
        ProductionScene.Drag(0, 0);
        ProductionScene.Drag(1, 1);
        List<Slot> parallel = pm.GetAllSlot(sawmill.GetBuildingId());
        // The two sawmill items end less than 15 s apart, so the second did not wait for the first
        // to finish.
        Assert.True(parallel[1].openTime < parallel[0].openTime.AddSeconds(15));
        CloseIncubator();

        BuildingController workshop = ProductionScene.Building("workshop", d => d.slots[1].isAvailable = true);
        // Four wood and two paint pay for two toy cars. The second drag reuses item 0, and it goes
        // to slot 1, which the save opened.
        pm.GiveInGameCurrency("WOOD", 4);
        pm.GiveInGameCurrency("PAINT", 2);
        int wood = Amount("WOOD"), paint = Amount("PAINT");
        GameWorld.Tap(workshop);
        ProductionScene.Drag(0, 0);
        ProductionScene.Drag(0, 1);
        List<Slot> queue = pm.GetAllSlot(workshop.GetBuildingId());
        Assert.Equal(new[] { "TOY_CAR", "TOY_CAR" }, new[] { queue[0].item_id, queue[1].item_id });
        // The second toy car is queued exactly 30 s behind the first, and both recipes were paid
        // in full.
        Assert.Equal(queue[0].openTime.AddSeconds(30), queue[1].openTime);
        Assert.Equal(wood - 4, Amount("WOOD"));
        Assert.Equal(paint - 2, Amount("PAINT"));
        CloseIncubator();
    }

    // The recipe (2 wood, 1 paint) is short of one wood: paying spends a gem, the wood held and the paint.
    [Fact]
    public void ARecipeShortOfAnIngredientIsCompletedWithGemsAndStillPaysTheRest()
    {
        ProductionScene.ToyUnlocked();
        BuildingController workshop = ProductionScene.Building("workshop");
        // WOOD is reset to exactly 1 so the shortfall is one wood whatever earlier tests left. One
        // gem covers it, which is the price of "1" checked below.
        pm.SpendInGameCurrency("WOOD", Amount("WOOD"));
        pm.GiveInGameCurrency("WOOD", 1);
        pm.GiveInGameCurrency("PAINT", 1);
        pm.GiveInGameCurrency("GEM", 1);
        int paint = Amount("PAINT"), gems = Amount("GEM");

        GameWorld.Tap(workshop);
        ProductionScene.Drag(0, 0);
        ConversionToCurrencyPopupController conversion = ProductionScene.Shown<ConversionToCurrencyPopupController>("ConversionToCurrencyPopup");
        Assert.Equal("1", Price(conversion));
        conversion.PayTheDifference();
        EngineHost.Run(3);
        Assert.Equal(gems - 1, Amount("GEM"));
        Assert.Equal(0, Amount("WOOD"));
        Assert.Equal(paint - 1, Amount("PAINT"));
        Assert.Equal("TOY_CAR", pm.GetAllSlot(workshop.GetBuildingId())[0].item_id);
        CloseIncubator();
    }

    // An NPC fee short of wood and coins: wood at its gem value plus coins at their tier's factor (0.1 up to 100).
    // The coins were never held (no entry, as in a new save): paying still spends the wood held.
    [Fact]
    public void TheGemPriceAddsTheCoinTierPriceToTheOtherShortCurrencies()
    {
        int coins = Amount("COIN"), ran = 0;
        // Removing the entry makes COIN count as never held. The fee asks for the wood held plus
        // 2, so the shortfall is 2 wood and 30 coins: 2 gems for the wood plus 30 × 0.1 = 3 gems
        // for the coins gives 5.
        pm.player.inGameCurrency.Remove("COIN");
        pm.GiveInGameCurrency("WOOD", 3);
        pm.GiveInGameCurrency("GEM", 5);
        int gems = Amount("GEM");
        Dictionary<string, int> fee = new Dictionary<string, int> { { "WOOD", Amount("WOOD") + 2 }, { "COIN", 30 } };
        GameUtils.OpenConversionWindowWithConversionAndCurrencies(fee, () => ran++);
        EngineHost.Run(3);
        ConversionToCurrencyPopupController conversion = ProductionScene.Shown<ConversionToCurrencyPopupController>("ConversionToCurrencyPopup");
        Assert.Equal("5", Price(conversion));
        conversion.PayTheDifference();
        EngineHost.Run(10);
        // The starting coin amount is put back before any assert, so a failing check still leaves
        // the player's coins as they were.
        pm.player.inGameCurrency["COIN"] = coins;
        // The callback ran exactly once after payment. All five gems and all the wood held were
        // spent.
        Assert.Equal(1, ran);
        Assert.Equal(gems - 5, Amount("GEM"));
        Assert.Equal(0, Amount("WOOD"));
    }
}
