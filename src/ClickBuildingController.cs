/*
 * Routes a tap on a world building to the right response. ClickOnbuilding first raises
 * OnClickSomething. It then either shows a level-blocked popup or switches on the building type:
 * production and decoration buildings go through CheckWhatToDoOnClickForByBuildingPhase, which
 * picks by construction phase, while other types open their own popups. Buildings still under
 * construction get a speed-up popup from a delayed coroutine, and those ready to open are marked
 * opened and announced through OnBuildingOpen. Operative production buildings either collect one
 * stored output or open the incubator popup.
 */
using Jalvinix.Common;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class ClickBuildingController : Singleton<ClickBuildingController>
{
    /// <summary>
    /// Raised at the start of every ClickOnbuilding call, before the level check, so subscribers
    /// also see taps on buildings the player cannot use yet.
    /// </summary>
    public delegate void ClickSomething(BuildingController bc, Building building, string instanceId);
    public static event ClickSomething OnClickSomething;

    /// <summary>
    /// Raised by CheckReadyToOpen after the building controller has been marked opened; it carries
    /// no data about which building.
    /// </summary>
    public delegate void BuildingOpen();
    public static event BuildingOpen OnBuildingOpen;

    /// <summary>
    /// Entry point for a tap. The level rule is strict: with level_needed 5, a level-4 player gets
    /// the blocked popup and the camera centred on the building, while a level-5 player goes on to
    /// the type switch.
    /// </summary>
    public void ClickOnbuilding(BuildingController bc, Building building, string instanceId)
    {
        if (OnClickSomething != null)
        {
            OnClickSomething(bc, building, instanceId);
        }

        int playerLevel = Singleton<PlayerManager>.Instance.GetPlayerLevel();
        if (building.level_needed > playerLevel)
        {
            Singleton<PopupManager>.Instance.GetPopup("BuildBlockedPopup").GetComponent<BuildingBlockedPopupController>().Init(building);
            CameraHelper.CenterCameraToPosition(bc.transform.position);
        }
        else
        {
            // Every type except PRODUCTION fires the tap event here; production buildings fire it
            // later, from CheckWhatToDoOnClickForByBuildingPhase when not operative or from
            // InitIncubatorBuilding when opening the popup.
            if (building.typeEnum != BuildingType.PRODUCTION)
            {
                Singleton<BuildingEventsManager>.Instance.TriggerProductiveBuildingTap(building.id, instanceId, bc.assetContainer.transform);
            }

            // Types with no case below get only the tap event above.
            switch (building.typeEnum)
            {
                case BuildingType.PRODUCTION:
                case BuildingType.DECORATION:
                    {
                        CheckWhatToDoOnClickForByBuildingPhase(bc, building, instanceId);
                        break;
                    }
                // The daily spin, achievement and blocked-space cases do nothing until the
                // tutorial is done.
                case BuildingType.DAILY_SPIN:
                        {
                        if (Singleton<TutorialManager>.Instance.IsDone())
                        {
                            // The building data is set before the visibility toggle, so the popup
                            // holds it by the time it shows.
                            Singleton<PopupManager>.Instance.GetPopup("DailySpinPopup").GetComponent<DailySpinPopupController>().SetBuildingData(bc, building, instanceId);
                            Singleton<PopupManager>.Instance.GetPopup("DailySpinPopup").GetComponent<PopupBaseController>().ToggleVisibility();
                        }
                        break;
                    }
                case BuildingType.MAIN:
                    {
                        Singleton<PopupManager>.Instance.GetPopup("SimpleOrdersPopup").GetComponent<SimpleOrdersPopupController>().SetBuildingData(bc, building, instanceId);
                        Singleton<PopupManager>.Instance.GetPopup("SimpleOrdersPopup").GetComponent<PopupBaseController>().ShowPopup();
                        break;
                    }
                case BuildingType.SPARK_STORAGE:
                    {
                        Singleton<PopupManager>.Instance.GetPopup("SparkStoragePopup").GetComponent<StoragePopupController>().Init(building, bc, instanceId);
                        Singleton<PopupManager>.Instance.GetPopup("SparkStoragePopup").GetComponent<StoragePopupController>().ShowPopup();
                        break;
                    }
                case BuildingType.ACHIEVEMENT:
                    {
                        if (Singleton<TutorialManager>.Instance.IsDone())
                        {
                            Singleton<PopupManager>.Instance.GetPopup("AchievementsPopup").GetComponent<AchievementsPopupController>().ShowPopup();
                        }
                        break;
                    }
                case BuildingType.BLOCKED_SPACE:
                    {
                        if (Singleton<TutorialManager>.Instance.IsDone())
                        {
                            Singleton<PopupManager>.Instance.GetPopup("BuyTerrainPopup").GetComponent<BuyTerrainPopup>().Init(bc).ShowPopup();
                        }
                        break;
                    }
                case BuildingType.HOUSE:
                    {
                        // Houses choose by phase on their own. Ready to open marks them opened,
                        // and a running construction timer gets the speed-up popup. Anything else,
                        // including a finished timer or no timer, opens the NPC order popup.
                        var phase = BuildingHelper.GetBuildingPhase(instanceId);
                        if (phase == BuildingPhase.READY_TO_OPEN)
                        {
                            CheckReadyToOpen(bc, building);
                        } else if(bc.constructingTimer != null && !bc.constructingTimer.IsFinished())
                        {
                            // Stopping all coroutines on this controller cancels a speed-up popup
                            // still waiting from an earlier tap, so rapid taps open it only once.
                            StopAllCoroutines();
                            StartCoroutine(InvokeSpeedUpPopupAfterDelay(1.0f, bc, building, instanceId));
                        } else
                        {
                            Singleton<PopupManager>.Instance.GetPopup("NPCOrderPopup").GetComponent<NPCOrderPopupController>().Init(bc, building).ShowPopup();
                        }
                        break;
                    }
            }
        }
    }

    /// <summary>
    /// Handles production and decoration buildings according to the phase stored for instanceId.
    /// </summary>
    private void CheckWhatToDoOnClickForByBuildingPhase(BuildingController bc, Building building, string instanceId)
    {
        var phase = BuildingHelper.GetBuildingPhase(instanceId);

        // Decorations had their tap event fired already by ClickOnbuilding.
        if (phase != BuildingPhase.OPERATIVE && building.typeEnum == BuildingType.PRODUCTION)
        {
            Singleton<BuildingEventsManager>.Instance.TriggerProductiveBuildingTap(building.id, instanceId, bc.assetContainer.transform);
        }

        switch (phase)
        {
            // A constructing building whose timer is missing or already finished gets no response
            // here.
            case BuildingPhase.CONSTRUCTING:
                {
                    if (bc.constructingTimer != null && !bc.constructingTimer.IsFinished())
                    {
                        StopAllCoroutines();
                        StartCoroutine(InvokeSpeedUpPopupAfterDelay(1.0f, bc, building, instanceId));
                    }
                    break;
                }
            case BuildingPhase.READY_TO_OPEN:
                {
                    // Opening also adds 1 to the BUILD action counter twice: once under the
                    // building id and once with an empty id.
                    CheckReadyToOpen(bc, building);
                    Singleton<PlayerManager>.Instance.AddActionCounter(ActionType.BUILD, building.id, 1);
                    Singleton<PlayerManager>.Instance.AddActionCounter(ActionType.BUILD, string.Empty, 1);
                    break;
                }
            case BuildingPhase.OPERATIVE:
                {
                    // Operative production buildings go to the collect-or-incubator logic;
                    // operative decorations go to TriggerDecorationInteraction.
                    if (building.typeEnum != BuildingType.DECORATION)
                    {
                        InitIncubatorBuilding(bc, building, instanceId);
                    }
                    else
                    {
                        TriggerDecorationInteraction(bc, building, instanceId);
                    }
                    break;
                }
            default:
                break;
        }
    }

    /// <summary>
    /// Marks the building opened first, then notifies OnBuildingOpen subscribers.
    /// </summary>
    private void CheckReadyToOpen(BuildingController bc, Building building)
    {
        bc.MarkBuildingAsOpened();
        if (OnBuildingOpen != null)
        {
            OnBuildingOpen();
        }
    }

    /// <summary>
    /// Waits 90% of CameraHelper.centerCameraDelay before pricing the speed-up; with a centring
    /// delay of 1 s the popup opens after 0.9 s.
    /// </summary>
    private IEnumerator InvokeSpeedUpPopupAfterDelay(float delay, BuildingController bc, Building building, string instanceId)
    {
        yield return new WaitForSeconds(CameraHelper.centerCameraDelay * 0.9f);

        // The cost is priced from the timer's remaining seconds when the wait ends, so time passed
        // during the delay is already counted. A pair with an empty currency key ends the
        // coroutine without a popup.
        var speedUpCurrencyKVP = Singleton<SpeedUpManager>.Instance.GetPairCurrencyCost(bc.constructingTimer.remainingTimeSpan.TotalSeconds, "BUILDING");
        if (speedUpCurrencyKVP.Key == string.Empty)
        {
            yield break;
        }
        // The currency record is looked up by the pair's key and is null when no currency matches.
        var currency = Singleton<DAO>.Instance.data.Parameters.Currency.Where((x) => x.id == speedUpCurrencyKVP.Key).FirstOrDefault();
        var currencyCost = speedUpCurrencyKVP.Value;

        PopupHelper.OpenSpeedUpPopup("item_speed_up_constructing_building_title", building.building_name,
                    currency, currencyCost, "order_speed_up_button_get_new_order_cta_text", building.asset_ui, bc.centerPosition,
                    () =>
                    {
                        // On confirm, a failed spend opens the store and leaves construction
                        // untouched. A successful spend marks the building ready to open and
                        // force-finishes its timer if there is one.
                        if (!Singleton<PlayerManager>.Instance.SpendInGameCurrency(building.accelerates_with_currency, currencyCost))
                        {
                            Utils.OpenStore();
                            return;
                        }

                        Singleton<PlayerManager>.Instance.SetBuildingAsReadyToOpen(instanceId);
                        if (bc.constructingTimer != null)
                        {
                            bc.constructingTimer.ForceFinish();
                        }
                    }
                );
    }

    /// <summary>
    /// Handles a tap on an operative production building. When the instance has stored output in
    /// its capacity slots, one item is taken and collected and no popup is shown. Otherwise the tap
    /// event fires and the incubator popup opens with every item whose building_id matches this
    /// building.
    /// </summary>
    public void InitIncubatorBuilding(BuildingController bc, Building building, string instanceId)
    {
        string popupName = building.queue_type == Enum.GetName(typeof(BuildingQueueTypes), BuildingQueueTypes.PARALLEL) ? "IncubatorPopup" : "IncubatorPopup";
        var incubatorPopup = Singleton<PopupManager>.Instance.GetPopup(popupName).GetComponent<IncubatorPopupController>();

        var itemList = Singleton<DAO>.Instance.data.Elements.Item.Where((x) => x.building_id == building.id).ToList();
        if (itemList == null)
        {
            return;
        }

        if (Singleton<PlayerManager>.Instance.GetCapacitySlots(instanceId).Count > 0)
        {
            // An empty item id from the slot ends the tap without calling TapDone.
            var itemId = Singleton<PlayerManager>.Instance.GetOneFromCapactitySlot(instanceId);
            if (String.IsNullOrEmpty(itemId))
                return;

            var buildingId = Singleton<PlayerManager>.Instance.GetBuildingIdFromUUID(instanceId);
            // The item is matched by currency id and by the building id resolved from the instance
            // UUID; with no match nothing is collected, but TapDone still runs.
            var item = Singleton<DAO>.Instance.data.Elements.Item.Where((x) => x.currency_id == itemId && x.building_id == buildingId).FirstOrDefault();
            if(item != null)
            {
                Singleton<PlayerManager>.Instance.CollectInGameCurrency(item.currency_id, item.amount, 0, bc.assetContainer.transform.position);
            }

            bc.TapDone();
            return;
        }
        else
        {
            Singleton<BuildingEventsManager>.Instance.TriggerProductiveBuildingTap(building.id, instanceId, bc.assetContainer.transform);

            // Before the popup shows, the building is highlighted, its tap is finished with the
            // true flag and its item positions are cleared.
            bc.ToggleBuildingSelectedShadow();

            bc.TapDone(true);
            bc.RemoveAllItemPoistions();
            incubatorPopup.Init(bc, itemList, instanceId);
            incubatorPopup.ShowPopup();
        }
    }

    public void TriggerDecorationInteraction(BuildingController bc, Building building, string instanceId)
    {
    }
}
