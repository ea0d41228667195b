/*
 * Shows a production building's popup. Init names the building and calls InitQueue, which fills
 * one grid with item tiles ordered by their sort value and another with production slots read from
 * the player's stored data for this building instance. Parallel buildings use the incubator grids.
 * Queue buildings use the production grids and put slot 0 in a separate queue slot that carries
 * the speed-up and accelerate controls. Start subscribes to camera moves and finds the speed-up
 * popup, which HidePopup also closes before releasing the building.
 */
using Jalvinix.Common;

using System.Collections;
using System.Collections.Generic;
using System.Linq;

using UnityEngine;
using UnityEngine.UI;

public class IncubatorPopupController : PopupBaseController
{
    [SerializeField]
    private RectTransform incubatorGrid;
    [SerializeField]
    private RectTransform productionGrid;

    [SerializeField]
    private RectTransform incubatorSlotsGrid;
    [SerializeField]
    private RectTransform productionSlotsGrid;
    [SerializeField]
    private GameObject SparkItemSlot;

    [SerializeField]
    private GameObject Info;

    BuildingController buildingController;

    [SerializeField]
    private GameObject ItemPrefab;

    /// <summary>
    /// Item definitions passed to Init; InitQueue orders them by sort and builds one tile per item.
    /// </summary>
    List<Item> incubators = new List<Item>();

    [SerializeField]
    private GameObject IncubatorSlots;
    [SerializeField]
    private GameObject ProductionSlots;
    [SerializeField]
    private GameObject queueSlot;

    [SerializeField]
    private Text buildingName;

    [SerializeField]
    private GameObject buildingNameGO;

    [SerializeField]
    private GameObject AccelerateGO;

    string _instanceId;
    SpeedUpPopupController supc;

    IEnumerator Start()
    {
        while (!Singleton<InitializationManager>.Instance.IsReady())
        {
            yield return null;
        }
        CameraHelper.OnMoveCameraOver += OnMoveCameraOver;

        supc = Singleton<PopupManager>.Instance.GetPopup("SpeedUpPopup").GetComponent<SpeedUpPopupController>();
    }
    void OnMoveCameraOver()
    {
        buildingNameGO.SetActive(true);
    }

    /// <summary>
    /// buildingController and the instance id must be set before InitQueue, which reads both.
    /// </summary>
    public void Init(BuildingController bc, List<Item> incubators, string instanceId)
    {
        buildingName.text = Singleton<LocalizationManager>.Instance.GetLocalizationText(bc.building.building_name);
        _instanceId = instanceId;
        this.buildingController = bc;
        this.incubators = incubators;
        InitQueue();

    }

    private void CreateNewSlot(Transform slotGrid, Slot slot, string instanceId, int index)
    {
        GameObject obj = AssetHelper.InstantiateAsset<GameObject>(SparkItemSlot, slotGrid);
        obj.GetComponent<ItemSlotController>().Init(slot, instanceId, index, buildingController, this);
        obj.GetComponent<ItemDropOffAreaController>().Init(this.buildingController, instanceId);
    }

    /// <summary>
    /// Shows the accelerate label only when the building's first stored slot holds an item.
    /// </summary>
    public void CheckAccelerateLabel(Slot slot)
    {
        BuildingData bd = Singleton<PlayerManager>.Instance.GetBuildingData(_instanceId);
        AccelerateGO.SetActive(!(string.IsNullOrEmpty(bd.slots[0].item_id)));
    }

    /// <summary>
    /// Speeds up the queued item only when the first stored slot holds an item and the queue slot
    /// has a child with an ItemSlotController.
    /// </summary>
    public void TapToSpeedUpCurrentItem()
    {
        BuildingData bd = Singleton<PlayerManager>.Instance.GetBuildingData(_instanceId);
        if (!(string.IsNullOrEmpty(bd.slots[0].item_id)) && queueSlot != null
                                                         && queueSlot.transform.childCount > 0)
        {
            ItemSlotController slot = queueSlot.GetComponentInChildren<ItemSlotController>();
            if (slot != null) { 
                slot.TapToSpeedUp(); 
            }
        }
    }

    public override void HidePopup()
    {
        
        supc.HidePopup();
        base.HidePopup();
        // The reference is cleared at the end, so a second HidePopup skips this building cleanup.
        if (buildingController != null)
        {
            Singleton<BuildingEventsManager>.Instance.TriggerProductiveBuildingUntap(buildingController.building.id, _instanceId);
            buildingController.ToggleBuildingSelectedShadow();
            buildingNameGO.SetActive(false);
            buildingController.StartTimer();
            buildingController = null;
        }
    }

    public void InitQueue()
    {

        // Defaults to the incubator grids; a queue type that is neither parallel nor queue keeps
        // them without changing which slot panel is active.
        RectTransform slots = incubatorSlotsGrid;
        RectTransform building = incubatorGrid;

        if (buildingController.building.queue_type == BuildingQueueTypes.PARALLEL.ToString())
        {
            IncubatorSlots.SetActive(true);
            ProductionSlots.SetActive(false);
            slots = incubatorSlotsGrid;
            building = incubatorGrid;
        }
        else if (buildingController.building.queue_type == BuildingQueueTypes.QUEUE.ToString())
        {
            IncubatorSlots.SetActive(false);
            ProductionSlots.SetActive(true);
            slots = productionSlotsGrid;
            building = productionGrid;
        }

        List<string> incubatorsSorteds = incubators.OrderBy(x => x.sort).Select(x => x.currency_id).ToList();
        BuildingData bd = Singleton<PlayerManager>.Instance.GetBuildingData(_instanceId);
        // With no stored data for the instance, the grids keep their previous contents.
        if (bd == null)
        {
            return;
        }

        Utils.RemoveAllChildren(building);
        Utils.RemoveAllChildren(slots);
        // Tiles after the first locked item are still created but not initialized; the locked item
        // itself is initialized because the flag is set after its Init.
        bool lockedItemReached = false;
        foreach (string id in incubatorsSorteds)
        {
            Currency currency = Singleton<DAO>.Instance.data.Parameters.Currency.FirstOrDefault(x => x.id == id);
            Item item = Singleton<DAO>.Instance.data.Elements.Item.FirstOrDefault(x => x.building_id == Singleton<PlayerManager>.Instance.GetBuildingIdFromUUID(_instanceId) && x.currency_id == id);
            GameObject obj = AssetHelper.InstantiateAsset<GameObject>(ItemPrefab, building);
            ItemController ic = obj.GetComponent<ItemController>();
            if (ic != null && !lockedItemReached)
            {
                ic.Init(item, currency, Info);
            }
            if (!Singleton<PlayerManager>.Instance.IsThisUnlocked(item.currency_id))
            {
                lockedItemReached = true;
            }
        }

        int i = 0;
        //if it is an item building
        if (buildingController.building.queue_type == BuildingQueueTypes.QUEUE.ToString())
        {
            Utils.RemoveAllChildren(queueSlot.transform);
            CreateNewSlot(queueSlot.transform, bd.slots[i], _instanceId, i);
            CheckAccelerateLabel(bd.slots[i]);
            i = 1;
        }

        // Slots continue the index: for a queue building with 4 slots, slot 0 goes in the queue
        // slot and slots 1 to 3 go in the grid as 1 to 3, while a parallel building puts 0 to 3 in
        // the grid.
        for (int slot = i; slot < bd.slots.Count; slot++)
        {
            CreateNewSlot(slots, bd.slots[slot], _instanceId, i);
            i++;
        }
    }




}
