/*
 * Adds the production popups to GameWorld's shared set, wiring each popup's controller fields from
 * its own children and from prefabs built in place. It also puts opened buildings into the
 * player's save and creates their objects, and drives the event system's handlers through one item
 * drag in the incubator popup. Drag finds its draggable items and drop areas through the
 * components that the incubator wiring adds to the slot and item prefabs. It also looks the popup
 * up by name, so the popup has to be showing. Storage keeps one building in a static field, and
 * every later call reuses it.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using static GameWorld;

// GridScene's production popups (the shared ones come from GameWorld) and buildings built as
// GridController.AddBuilding builds them, from the grid's building prefab.
public static class ProductionScene
{
    /// <summary>
    /// The production currencies are given at zero, so they count as met, before CloseAll runs; the
    /// popups they raise are closed with everything else. EngineHost.Run(2) then lets two frames
    /// pass before any building is created or tapped.
    /// </summary>
    public static void Popups()
    {
        GameWorld.Popups();
        // The player has met the production currencies (their first-time announcement is closed below).
        foreach (string c in new[] { "WOOD", "PAINT", "TOY_CAR" })
            Player.GiveInGameCurrency(c, 0);
        CloseAll();
        Popup<BuyStoragePopupController>("BuyStoragePopup", (p, t) => Set(Wire(p, t, "grid", "expandStorageDescription", "disabledButton",
            "NormalButton", "MaxUpgradeButton"), "currencyRequired", RequiredRow()));
        Popup<StorageAskForExpandPopupController>("StorageAskForExpandPopup");
        // The slot prefab gets a drop-off area, and the item prefab's itemPosition gets a
        // CanvasGroup and an ItemDragController. Drag later collects these same components, in
        // child order, to find its draggable items and target slots.
        Popup<IncubatorPopupController>("IncubatorPopup", (p, t) =>
        {
            GameObject slot = Prefab("SparkItemSlot");
            slot.AddComponent<TimerBehaviour>();
            slot.AddComponent<ItemDropOffAreaController>();
            Wire(slot.AddComponent<ItemSlotController>(), "PayWithGemsButton", "Locked", "NotificationIcon", "SparkContainer", "toyContainer",
                "BarWithTimer", "timerText", "timerSlider", "TapToCollectGO", "iconBubbleAnimator", "waiting", "speedUpContainer", "slotArtGroup",
                "NormalBackground", "CueBackground");
            InfoPopupController info = Wire(Child<InfoPopupController>(t, "Info"), "grid", "infoRecipe", "name", "time", "Info", "UnlockAt",
                "unlockText", "levelText", "panel");
            Set(info, "infoItem", Prefab<ItemInfoForBuildController>("InfoRow", "itemToBuild", "amountRequiredGot", "amountRequiredSlider").gameObject);
            ItemController item = Prefab<ItemController>("Item", "LockedIcon", "itemPosition");
            Get<GameObject>(item, "itemPosition").AddComponent<CanvasGroup>().gameObject.AddComponent<ItemDragController>();
            Wire(p, t, "IncubatorSlots", "ProductionSlots", "buildingName", "buildingNameGO", "AccelerateGO");
            // IncubatorSlots and ProductionSlots have just been wired from the popup's transform,
            // so they can be read back here and their children searched for the grid fields.
            Transform inc = Get<GameObject>(p, "IncubatorSlots").transform, prod = Get<GameObject>(p, "ProductionSlots").transform;
            Wire(Wire(p, inc, "incubatorGrid", "incubatorSlotsGrid"), prod, "productionGrid", "productionSlotsGrid", "queueSlot");
            Set(p, "SparkItemSlot", slot, "Info", info.gameObject, "ItemPrefab", item.gameObject);
        });
        EngineHost.Run(2);
    }

    // An opened building in the player's save (`save` changes it as an earlier session left it) and its object.
    public static BuildingController Building(string id, Action<BuildingData> save = null)
    {
        // First throws if the data has no building with this id. The slot list marks the first
        // free_slots indices as available: with 3 slots and 2 free, indices 0 and 1 are open and 2
        // is locked.
        Building b = DAO.Instance.data.Elements.Building.First(x => x.id == id);
        BuildingData data = new BuildingData { building_id = id, slotsAvailable = b.slots, slotsOpened = b.free_slots, redeemed = true };
        for (int n = 0; n < b.slots; n++)
            data.slots.Add(new Slot { slotIndex = n, isAvailable = n < b.free_slots });
        // The caller's edits run before the data is stored under a new UUID and before Init, so
        // the controller sees them as saved state rather than later changes.
        if (save != null)
            save(data);
        string uuid = Player.GetUUIDForBuilding();
        Player.player.buildingInstances.Add(uuid, data);
        BuildingController bc = UnityEngine.Object.Instantiate(BuildingPrefab()).GetComponent<BuildingController>();
        bc.Init(b, uuid);
        Set(bc.buildingArt.GetComponent<BuildingMinigameController>(), "shadowWhenSelected", Go("Shadow", bc.buildingArt.transform));
        return bc;
    }

    /// <summary>
    /// Calls the handler only when the component implements the interface. A missing handler is
    /// skipped without an error, so a drag step that a component does not take just does nothing.
    /// </summary>
    static void Send<T>(Component c, Action<T> call) where T : class
    {
        T h = c.GetComponent<T>();
        if (h != null)
            call(h);
    }

    // The event system's part in one drag of item `item` (sort order) over the slots `over`, released on the last.
    public static void Drag(int item, params int[] over)
    {
        // One PointerEventData is shared by every call, in the event system's order: down, begin
        // drag, drag, an enter for each slot passed, then up, drop on the last slot and end drag.
        // An empty over list throws at the drop, because index -1 is read.
        IncubatorPopupController popup = Shown<IncubatorPopupController>("IncubatorPopup");
        ItemDragController drag = popup.GetComponentsInChildren<ItemDragController>()[item];
        ItemDropOffAreaController[] slots = popup.GetComponentsInChildren<ItemDropOffAreaController>();
        PointerEventData e = new PointerEventData(EventSystem.current);
        Send<IPointerDownHandler>(drag, h => h.OnPointerDown(e));
        Send<IBeginDragHandler>(drag, h => h.OnBeginDrag(e));
        Send<IDragHandler>(drag, h => h.OnDrag(e));
        foreach (int n in over)
            Send<IPointerEnterHandler>(slots[n], h => h.OnPointerEnter(e));
        Send<IPointerUpHandler>(drag, h => h.OnPointerUp(e));
        Send<IDropHandler>(slots[over[over.Length - 1]], h => h.OnDrop(e));
        Send<IEndDragHandler>(drag, h => h.OnEndDrag(e));
        EngineHost.Run(3);
    }

    /// <summary>
    /// Fails the calling test, with the popup's name as the message, when the popup is not visible.
    /// </summary>
    public static T Shown<T>(string name) where T : PopupBaseController
    {
        T p = Popup<T>(name);
        Xunit.Assert.True(p.IsVisible(), name);
        return p;
    }

    static BuildingController storage;

    /// <summary>
    /// Unity's overloaded null check also treats a destroyed building as null, so a destroyed
    /// storage is created again instead of being returned.
    /// </summary>
    public static BuildingController Storage()
    {
        if (storage == null)
            storage = Building("storage");
        return storage;
    }

    // The player reaches the level that unlocks the workshop's toy.
    public static void ToyUnlocked()
    {
        PlayerManager pm = Player;
        // A GridScene listener of experience has started (the level moves only while one listens).
        BuildingEventsManager.Instance.IsReady();
        EngineHost.Run(2);
        // The experience added is the gap to level 2's base. If that base were 100 and the player
        // held 40, 60 would be added. Once TOY_CAR is unlocked, nothing is added, so repeated
        // calls leave the experience unchanged.
        if (!pm.IsThisUnlocked("TOY_CAR"))
            pm.AddPlayerExperience(PlayerLevel.GetBaseExperienceForLevel(2) - pm.GetPlayerExperience());
        CloseAll();
        Xunit.Assert.True(pm.IsThisUnlocked("TOY_CAR"));
    }
}
