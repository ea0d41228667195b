/*
 * Drives one building placed on the grid: its collider footprint, art, placement and move flow,
 * construction countdown, production slots and collection bubbles. Init must run first. It sizes
 * the collider from the building data, shifts the UI anchors, spawns the art, and then runs
 * StartTimer and CheckBuildingPhase; the initialized flag keeps OnEnable from acting before that.
 * Player state is read from and written to PlayerManager, keyed by instanceId, and BuildingHelper
 * turns that state into a construction phase. Static events report production, consumption,
 * placement and collection to other listeners, while instance events report this building's
 * production starting or ending.
 */
using Jalvinix.Common;
using DG.Tweening;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.UI;

[RequireComponent(typeof(BoxCollider2D))]
[RequireComponent(typeof(SnapToGridController))]
public class BuildingController : MonoBehaviour
{
    public delegate void ProductionBegan();
    public delegate void ProductionEnd();
    public delegate void CurrencyConsumed(List<string> currencies, List<int> amounts, BuildingController building);
    public delegate void BuildingProducedProduct(Currency curr);
    public delegate void BuildingPlaced();
    public delegate void BuildingCollectItem();

    [SerializeField]
    public GameObject assetContainer;
    public GameObject buildingArt;
    /// <summary>
    /// Definition data for this building, set once in Init.
    /// </summary>
    public Building building { get; private set; }
    private BoxCollider2D collider;
    [HideInInspector]
    public Vector3 centerPosition;

    [SerializeField]
    public BuildingType type;
    [SerializeField]
    private bool placed;
    [SerializeField]
    private string instanceId = string.Empty;

    [SerializeField]
    private GameObject longPressPrefab;

    [SerializeField]
    private GameObject ProductionReady;

    [Header("Place building stuff")]
    [SerializeField]
    private GameObject PlaceBuildingGO;
    [SerializeField]
    private GameObject yesOptionGO;

    [Header("Return building stuff")]
    [SerializeField]
    private GameObject returnBuildingGO;
    [SerializeField]
    private GameObject yesOptionReturnGO;
    [SerializeField]
    private GameObject noOptionReturnGO;
    [SerializeField]
    private List<GameObject> SlotPositions;
    [SerializeField]
    private List<GameObject> bubbles;

    [Header("Timer UI references")]
    [SerializeField]
    public Transform timerPositionReference;
    [SerializeField]
    private GameObject uiTimerPrefab;

    [SerializeField]
    private ArrowPositionController arrowPositionController;

    private GameObject longPressGOInstance;
    private TimerBehaviour timer;
    [HideInInspector]
    public TimerBehaviour constructingTimer;
    [SerializeField]
    private BuildingMinigameController bmc;
    [SerializeField]
    private BuildingAnimationStatesController buildingAnimationStates;
    private SnapToGridController snapToGridController;
    private SortingGroup sortingGroup;

    private bool asGift;

    /// <summary>
    /// False until Init finishes. While false, OnEnable does nothing and the anchor shift in
    /// FixObjectPositioningThroughCollider is allowed to run.
    /// </summary>
    private bool initialized;

    public GameObject timerUIGO;

    /// <summary>
    /// Index of the next collection slot to clear. It advances on each TapDone and resets to zero
    /// when nothing is left to collect.
    /// </summary>
    private int taps = 0;

    /// <summary>
    /// Sprite colours keyed by the sprite's GameObject name, captured at the end of Init.
    /// </summary>
    public Dictionary<string, Color> originalColors = new Dictionary<string, Color>();
    public event ProductionBegan OnProductionBegan;
    public event ProductionEnd OnProductionEnd;
    public static event CurrencyConsumed OnCurrencyConsumed;
    public static event BuildingProducedProduct OnBuildingProducedProduct;
    public static event BuildingPlaced OnBuildingPlaced;
    public static event BuildingCollectItem OnBuildingCollectItem;
    // Use this for initialization
    public void Init(Building building, string instanceId, bool placed = true, bool asGift = false)
    {
        this.arrowPositionController.Init(building, transform);
        this.building = building;
        this.sortingGroup = GetComponent<SortingGroup>();
        this.type = building.type.ToEnum<BuildingType>();
        this.asGift = asGift;

        // The main building and immovable buildings lose their long-press component, so they
        // cannot be picked up.
        if (type == BuildingType.MAIN || building.movable == false)
        {
            Destroy(GetComponent<LongPressSpriteController>());
        }

        this.placed = placed;
        this.instanceId = instanceId;
        collider = GetComponent<BoxCollider2D>();
        // The collider covers size_x by size_y cells anchored at the top-left cell. For size_x 3
        // the x offset is 0.5 * 2 = 1, which extends the collider to the right. For size_y 2 the y
        // offset is -0.5, which extends it downward. This matches the cell layout produced by
        // BuildingHelper.GetPositionsForObject.
        collider.size = new Vector2(building.size_x, building.size_y);

        if (building.size_x > 1)
        {
            collider.offset = new Vector2(0.5f * (building.size_x - 1), collider.offset.y);
        }
        if (building.size_y > 1)
        {
            collider.offset = new Vector2(collider.offset.x, -(0.5f * (building.size_y - 1)));
        }

        // Runs while initialized is still false, so the timer anchor and place button are shifted
        // by the offset just computed.
        this.FixObjectPositioningThroughCollider();

        buildingArt = AssetHelper.InstantiateAsset(building.asset_minigame, assetContainer.transform).gameObject;
        // The art is placed at the collider offset so it sits over the whole footprint rather than
        // the anchor cell.
        buildingArt.transform.localPosition = new Vector3(collider.offset.x, collider.offset.y, assetContainer.transform.position.z);
        bmc = buildingArt.GetComponent<BuildingMinigameController>();
        this.buildingAnimationStates = buildingArt.GetComponent<BuildingAnimationStatesController>();

        this.timer = GetComponent<TimerBehaviour>();
        this.snapToGridController = GetComponent<SnapToGridController>();

        this.StartTimer();

        this.CheckBuildingPhase();

        if (building.type == BuildingType.SPARK_STORAGE.ToString())
        {
            Utils.AddUniqueComponent<StorageBuildingController>(gameObject).Init();
        }

        this.InitPopupAssociated();
        this.initialized = true;

        if(bmc != null)
            SaveColor(bmc.gameObject.GetComponentsInChildren<SpriteRenderer>(true));
    }

    private void ClickBuildingController_OnClickSomething(BuildingController bc, Building building, string _instanceId)
    {
        if (returnBuildingGO != null)
        {
            // The return button is shown only on the building whose instance id matches the
            // clicked one, and hidden on all others.
            returnBuildingGO.SetActive(instanceId == _instanceId);
        }
    }

    private void SaveColor(SpriteRenderer[] sps)
    {
        // The map is cleared first. When several sprites share a name, only the first one's colour
        // is kept.
        originalColors.Clear();
        if (sps.Length > 0)
        {
            foreach (SpriteRenderer s in sps)
            {
                if (s != null && !originalColors.ContainsKey(s.gameObject.name))
                    originalColors.Add(s.gameObject.name, s.color);
            }
        }
    }

    /// <summary>
    /// Shifts the timer anchor and the place button by the offset once, during Init (they move with
    /// the building after that); the centre is recomputed on every call, as StopMovingBuilding calls
    /// it after each move.
    /// </summary>
    public void FixObjectPositioningThroughCollider()
    {
        if (!initialized)
        {
            this.timerPositionReference.transform.position = new Vector3(this.timerPositionReference.transform.position.x + collider.offset.x,
                                                      this.timerPositionReference.transform.position.y + collider.offset.y,
                                                      this.timerPositionReference.transform.position.z);
            this.PlaceBuildingGO.transform.position = new Vector3(this.PlaceBuildingGO.transform.position.x + collider.offset.x,
                                                                  this.PlaceBuildingGO.transform.position.y - building.size_y / 2,
                                                                  this.PlaceBuildingGO.transform.position.z);
        }

        this.centerPosition = new Vector3(transform.position.x + collider.offset.x, transform.position.y + collider.offset.y, transform.position.z);

    }

    public void ToggleBuildingSelectedShadow()
    {
        bmc.ToggleShadowWhenSelected();
    }

    private void InitPopupAssociated()
    {
        if (building.type == BuildingType.SPARK_STORAGE.ToString())
        {
            Singleton<PopupManager>.Instance.GetPopup("SparkStoragePopup").GetComponent<StoragePopupController>().Init(building, this, instanceId);
        }

    }

    private void RiseBuildingOnTopLayer(string buildingId, string instanceId, Transform triggerTransform)
    {
        // Only the building whose instance id matches the event is raised, to sorting order 4.
        if (instanceId != this.instanceId)
            return;

        if(this.sortingGroup != null)
        {
            this.sortingGroup.sortingOrder = 4;
        }
    }

    private void BackToNormalBuildingLayer(string buildingId, string instanceId)
    {
        // Only the matching building drops back, to order 3, the same resting order
        // StopMovingBuilding uses.
        if (instanceId != this.instanceId)
            return;

        if (this.sortingGroup != null)
        {
            this.sortingGroup.sortingOrder = 3;
        }
    }

    private void OnEnable()
    {
        // Before Init has run there is no building data, so re-enabling the object is ignored.
        if (!initialized)
        {
            return;
        }
        
        // Re-syncs the phase visuals and the producing animation after the object is re-enabled.
        this.CheckBuildingPhase();
        if (IsProducing())
        {
            buildingAnimationStates.SetProducingState();
        }
    }

    private void CheckBuildingPhase()
    {
        if (building == null)
            return;

        // Buildings with no construction time skip the phase handling entirely.
        if (building.constructionTime <= 0)
        {
            return;
        }

        switch (BuildingHelper.GetBuildingPhase(instanceId))
        {
            case BuildingPhase.CONSTRUCTING:
                // If the timer UI already exists, this is a repeat call and the idle construction
                // animation is used. Otherwise the full construction animation plays as the timer
                // is created.
                if (buildingAnimationStates != null)
                {
                    if (timerUIGO != null)
                    {
                        buildingAnimationStates.SetInConstructionStateIdle();
                    }
                    else
                    {
                        buildingAnimationStates.SetInConstructionState();
                    }
                }

                if (timerUIGO == null)
                {
                    // The timer UI lives in a canvas container and tracks the world-space timer
                    // anchor.
                    timerUIGO = AssetHelper.InstantiateAsset<GameObject>(uiTimerPrefab, WorldToCanvasHelper.GetUIFollowersContainer().transform);
                    timerUIGO.transform.localPosition = WorldToCanvasHelper.WorldToCanvasPosition(timerPositionReference.position);
                    timerUIGO.AddUniqueComponent<TadaAnimationBehaviour>();
                    var uiTrackBehaviour = timerUIGO.AddUniqueComponent<UIObjectFollowWorldObjectBehaviour>();
                    uiTrackBehaviour.Init(timerPositionReference.transform.position);
                    TimerBehaviour timerBehaviour = timerUIGO.GetComponent<TimerBehaviour>();
                    this.constructingTimer = timerBehaviour;
                    BuildingData buildingData = Singleton<PlayerManager>.Instance.GetBuildingData(instanceId);
                    // Counts down to the stored construction end time over constructionTime.
                    timerBehaviour.StartCountdown(buildingData.whenItsConstructed, building.constructionTime);
                    // At zero the building shows its ready-to-open state and the timer UI is
                    // destroyed, so a later call can create a fresh one.
                    timerBehaviour.OnTimerReachedZero += () =>
                    {
                        if (buildingAnimationStates != null)
                        {
                            buildingAnimationStates.SetReadyToOpenState();
                        }
                        this.constructingTimer = null;
                        Destroy(timerUIGO);
                        timerUIGO = null;
                    };
                }

                break;
            case BuildingPhase.READY_TO_OPEN:
                buildingAnimationStates.SetReadyToOpenState();
                break;
            // Operative or unknown phases remove any leftover construction timer UI.
            default:
                if (timerUIGO != null)
                {
                    Destroy(timerUIGO);
                    timerUIGO = null;
                }
                break;
        }
    }

    public void StartTimer()
    {
        // Does nothing until the building is placed.
        if (IsBuildingPlaced())
        {
            int count = 0;

            bool runningSlotFound = false;
            Slot slotTimer = null;
            foreach (Slot slot in Singleton<PlayerManager>.Instance.GetSlotToBeCompleted(instanceId))
            {
                // Slots whose open time has passed are moved to the capacity slots. The first
                // still-running slot, in the order PlayerManager returns them, is kept to drive
                // the countdown.
                if (slot.openTime < DateTime.Now)
                {
                    Singleton<PlayerManager>.Instance.MoveToCapacitySlot(instanceId, slot.slotIndex, false);
                }
                else
                {
                    if (!runningSlotFound)
                    {
                        slotTimer = slot;
                        runningSlotFound = true;
                    }
                }
            }
            // Each ready product is drawn in the slot position and bubble at the same index as in
            // the capacity list. count advances even when the currency id is not found, so that
            // index stays aligned.
            foreach (string s in Singleton<PlayerManager>.Instance.GetCapacitySlots(instanceId))
            {
                Currency curr = Singleton<DAO>.Instance.data.Parameters.Currency.FirstOrDefault(x => x.id == s);
                if (curr != null)
                {
                    SlotPositions[count].transform.RemoveAllChildren();
                    this.bubbles[count].gameObject.SetActive(true);
                    AssetHelper.InstantiateAsset(curr.asset_minigame, SlotPositions[count].transform);

                    if (OnBuildingProducedProduct!= null)
                        OnBuildingProducedProduct(curr);
                }
                count++;
            }

            if (slotTimer != null)
            {
                // The countdown length comes from the item this building makes for that currency.
                // It is 0 when no such item exists.
                Item item = Singleton<DAO>.Instance.data.Elements.Item.FirstOrDefault(x => x.building_id == this.building.id && x.currency_id == slotTimer.item_id);
                float time_it_takes = 0;
                if (item != null)
                {
                    time_it_takes = item.time_it_takes;
                }
                timer.StartCountdown(slotTimer.openTime, time_it_takes);
                // Removing the handler before adding it keeps exactly one subscription. When the
                // timer reaches zero StartTimer runs again, which moves the finished slot to
                // capacity and starts the next one.
                timer.OnTimerReachedZero -= StartTimer;
                timer.OnTimerReachedZero += StartTimer;
            }

            NotifyProductionEvents();
        }
    }

    public void NotifyProductionEvents()
    {
        // Raises either the end or the began event on every call, not only when production changes
        // state.
        if (IsProducing() == false)
        {
            if (OnProductionEnd != null)
            {
                OnProductionEnd();
            }
        }
        else
        {
            if (OnProductionBegan != null)
            {
                OnProductionBegan();
            }
        }
    }

    public void NotifyCurrencyConsumed(List<string> currencies, List<int> amounts)
    {
        if (OnCurrencyConsumed != null)
        {
            OnCurrencyConsumed(currencies, amounts, this);
        }
    }

    private bool IsProducing()
    {
        // Producing means any pending slot opens in the future, or the NPC tied to this building
        // has a future open time.
        foreach (Slot slot in Singleton<PlayerManager>.Instance.GetSlotToBeCompleted(this.instanceId))
        {
            if (slot.openTime > DateTime.Now)
            {
                return true;
            }
        }

        NPCData npcData = Singleton<PlayerManager>.Instance.GetNPCBuilding(building);
        if (npcData != null && npcData.whenToOpen > DateTime.Now)
        {
            return true;
        }

        return false;
    }

    public void ClickedOption(GameObject go)
    {
        if (go == yesOptionGO)
        {
            // If something lies beneath the building, the red warning is shown and placement stays
            // pending.
            if (snapToGridController.CheckAndPaintSpriteInRedIfSomethingIsBeneath(true))
                return;

            // A copy held in storage is placed without charging the construction cost.
            if (Singleton<PlayerManager>.Instance.GetAmountOfThisBuildStored(building.id) > 0)
            {
                MarkBuildingAsPlaced();
                return;
            }

            if (Singleton<PlayerManager>.Instance.SpendInGameCurrency(building.constructionCurrency, building.constructionCost))
            {
                MarkBuildingAsPlaced();
            }
            else
            {
                // When the player cannot pay, the conversion window opens, and placement happens
                // only through its callback.
                GameUtils.OpenConversionWindow(building.constructionCurrency, building.constructionCost, () =>
                {
                    MarkBuildingAsPlaced();
                });
            }
        }
        else if (go == yesOptionReturnGO)
        {
            this.ReturnBuildingToInventory();
        }
        else
        {
            // Any other option stops the move. The return-cancel button just hides the return
            // prompt; every other object destroys this building.
            SnapToGridController.moving = false;
            if (go == noOptionReturnGO)
            {
                this.returnBuildingGO.SetActive(false);
            }
            else
            {
                Destroy(gameObject);
            }
        }
    }

    public bool IsBuildingPlaced()
    {
        return this.placed;
    }

    public void MarkBuildingAsPrePlaced()
    {
        // Shows the building half-transparent, with the place button and the placing animation,
        // while it awaits confirmation.
        arrowPositionController.gameObject.SetActive(true);
        this.bmc.MakeNotPlaced();
        PlaceBuildingGO.SetActive(true);
        buildingAnimationStates.SetPlacingState();
    }

    public void MarkBuildingAsPlaced()
    {
        if (this.bmc != null)
        {
            this.bmc.MakeBuildingPlaced();
        }
        arrowPositionController.gameObject.SetActive(false);
        // The grid cells are claimed and the building registered before the phase check, which can
        // then start the construction timer for this instance.
        this.snapToGridController.PlaceBuilding();
        PlaceBuildingGO.SetActive(false);
        this.placed = true;
        Singleton<BuildingManager>.Instance.RegisterNewBuilding(instanceId, this);
        CheckBuildingPhase();

        // Only production and house buildings are reported to analytics.
        if (building.type == "PRODUCTION" || building.type == "HOUSE")
        {
            AnalyticsManager.BuildingPlaced(building.id, Singleton<PlayerManager>.Instance.GetBuildingPlacedCount(building.id), Singleton<PlayerManager>.Instance.GetPlayerLevel());
        }

        if (OnBuildingPlaced != null)
        {
            OnBuildingPlaced();
        }

    }

    public void MarkBuildingAsOpened()
    {
        if (buildingAnimationStates != null)
        {
            buildingAnimationStates.SetIdleState();
        }

        // Marks the instance as redeemed, so its phase becomes operative, and then ends grid
        // interaction.
        Singleton<PlayerManager>.Instance.SetBuildingAsRedeemed(instanceId);
        this.snapToGridController.StopInteraction();
    }

    public void AddInstanceId(string instanceId)
    {
        // An empty id is ignored, keeping the current one.
        if (instanceId.Length > 0)
        {
            this.instanceId = instanceId;
        }
    }

    public string GetBuildingId()
    {
        // Falls back to the definition id when no instance id has been assigned.
        return this.instanceId == string.Empty ? building.id : instanceId;
    }

    public bool CanBeMoved()
    {
        // Moving requires that no popup is open and that the building data allows it.
        return Singleton<PopupManager>.Instance.GetOpenPopupsAmount() == 0 ? building.movable : false;
    }

    public bool CanBeInteracted()
    {
        // Interaction is refused while a popup is open, a building is being moved, or the camera
        // is being dragged.
        return Singleton<PopupManager>.Instance.GetOpenPopupsAmount() == 0 && !SnapToGridController.moving && !DragCameraController.draggingCamera;
    }

    public void StartMovingBuilding(bool forced = false)
    {
        // Moving switches the game into edit mode until the long press is cancelled.
        Singleton<MainGameController>.Instance.editMode = true;
        var s = GetComponent<SnapToGridController>();
        s.StartInteraction(forced);

        DestroyLongPressGO();
        arrowPositionController.gameObject.SetActive(true);
        if (this.returnBuildingGO != null)
        {
            // The return button is offered only for decorations that are already placed.
            returnBuildingGO.SetActive(building.typeEnum == BuildingType.DECORATION && IsBuildingPlaced());
        }

        if (this.PlaceBuildingGO != null)
        {
            this.PlaceBuildingGO.SetActive(false);
        }

        // Always force the building layer to be Minigame and order 4 on move
        this.sortingGroup.sortingLayerName = "Minigame";
        this.sortingGroup.sortingOrder = 4;
        // The place button is reshown only for an unplaced building whose footprint is free.
        bool somethingBeneath = snapToGridController.CheckAndPaintSpriteInRedIfSomethingIsBeneath(forced);
        if (!somethingBeneath && !IsBuildingPlaced())
            PlaceBuildingGO.SetActive(true);

    }

    public void StopMovingBuilding()
    {
        arrowPositionController.gameObject.SetActive(false);
        // Settles back to resting order 3 and recomputes the centre after the move.
        this.sortingGroup.sortingLayerName = "Minigame";
        this.sortingGroup.sortingOrder = 3;
        this.FixObjectPositioningThroughCollider();
    }

    public void OnLongPress()
    {
        if (CanBeMoved())
        {
            this.StartMovingBuilding();
        }
    }

    public void OnLongPressStarted()
    {
        // An unplaced building starts moving immediately, with the forced flag.
        if (!IsBuildingPlaced() && CanBeMoved())
        {
            this.StartMovingBuilding(true);
        }

        // Cancels any pending indicator before scheduling a new one 0.15 seconds later, so at most
        // one exists.
        DestroyLongPressGO();
        Invoke("LateInstantiateLongPressGO", .15f);
    }

    private void LateInstantiateLongPressGO()
    {
        // Re-checks movability, since a popup may have opened during the delay.
        if (CanBeMoved())
        {
            longPressGOInstance = AssetHelper.InstantiateAsset<GameObject>(longPressPrefab, transform);
        }
    }

    public void CancelLongPress()
    {
        Singleton<MainGameController>.Instance.editMode = false;
        DestroyLongPressGO();
    }

    public void DestroyLongPressGO()
    {
        // Cancels the pending spawn too, so a cancel during the delay leaves no indicator.
        CancelInvoke("LateInstantiateLongPressGO");
        if (longPressGOInstance != null)
        {
            Destroy(longPressGOInstance);
            longPressGOInstance = null;
        }
    }

    private void OnMouseUpAsButton()
    {
        if (!CanBeInteracted())
        {
            return;
        }

        // Taps that land on UI are not forwarded as building clicks.
        if (!Utils.IsPointerOverUIObject())
        {
            Singleton<ClickBuildingController>.Instance.ClickOnbuilding(this, this.building, instanceId);
        }
    }

    public void TapDone(bool nothingMoreToCollect = false)
    {
        // Resets the slot index without clearing anything when collection is finished.
        if (nothingMoreToCollect)
        {
            taps = 0;
            return;
        }
        // Clears the slots in order: three collections clear positions 0, 1 and 2, each raising
        // the collect event.
        RemoveItemAtPosition(taps);
        if (OnBuildingCollectItem != null)
            OnBuildingCollectItem();
        taps++;
    }

    public void RemoveItemAtPosition(int position)
    {
        SlotPositions[position].transform.RemoveAllChildren();
        this.bubbles[position].SetActive(false);
    }

    public void RemoveAllItemPoistions()
    {
        int i = 0;
        // bubbles is indexed in step with SlotPositions.
        foreach (GameObject item in SlotPositions)
        {
            item.transform.RemoveAllChildren();
            this.bubbles[i].SetActive(false);
            i++;
        }
    }

    public void ReturnBuildingToInventory()
    {
        // Frees every grid cell the footprint covers at the current position, stores one copy of
        // the building, then destroys the object.
        Singleton<PlayerManager>.Instance.RemoveBuilding(BuildingHelper.GetPositionsForObject(gameObject, transform.position));
        Singleton<PlayerManager>.Instance.ReturnBuildingAndStoreIt(building.id);
        Destroy(gameObject);
    }
}
