/*
 * A singleton hub for building events: taps and untaps on productive buildings, shipping phases of
 * the main building and states of special buildings. Each Trigger method raises its event only
 * when a handler is attached, so triggering with no listeners does nothing. From Start it also
 * listens for player level changes and broadcasts again the state of every registered daily-spin
 * building, found through BuildingManager. IsReady becomes true once Start has run.
 */
using UnityEngine;

public class BuildingEventsManager : Singleton<BuildingEventsManager> {
    private bool ready;


    #region PRODUCTIVE_BUILDING

    public delegate void ProductiveBuildingTapped(string buildingId, string instanceId, Transform triggerTransform);

    public event ProductiveBuildingTapped OnProductiveBuildingTapped;

    public void TriggerProductiveBuildingTap(string buildingId, string instanceId, Transform triggerTransform)
    {
        if (OnProductiveBuildingTapped != null) {
            OnProductiveBuildingTapped(buildingId, instanceId, triggerTransform);
        }
    }



    public delegate void ProductiveBuildingUntapped(string buildingId, string instanceId);

    public event ProductiveBuildingUntapped OnProductiveBuildingUntapped;

    public void TriggerProductiveBuildingUntap(string buildingId, string instanceId)
    {
        if (OnProductiveBuildingUntapped != null) {
            OnProductiveBuildingUntapped(buildingId, instanceId);
        }
    }
    #endregion




    #region MAIN_BUILDING

    public delegate void ShippingCancel();

    public event ShippingCancel OnShippingCancel;

    public delegate void ShippingPrepareBegan();

    public event ShippingPrepareBegan OnShippingPrepareBegan;

    public delegate void ShippingPrepareIdle(int completedOrders = 0);

    public event ShippingPrepareIdle OnShippingPrepareIdle;

    public delegate void ShippingConfirmBegan();

    public event ShippingConfirmBegan OnShippingConfirmBegan;

    public delegate void ShippingConfirmEnd();

    public event ShippingConfirmEnd OnShippingConfirmEnd;

    /// <summary>
    /// Each phase raises only its own event. completedOrders reaches listeners only for BOXIDLE,
    /// and the other phases drop it. A phase without a case raises nothing.
    /// </summary>
    public void TriggerShippingEvent(MainBuildingPhase phase, int completedOrders = 0)
    {
        switch (phase) {
            case MainBuildingPhase.BOXIDLE:
                if (OnShippingPrepareIdle != null) {
                    OnShippingPrepareIdle(completedOrders);
                }
                break;
            case MainBuildingPhase.BOXINTRO:
                if (OnShippingPrepareBegan != null) {
                    OnShippingPrepareBegan();
                }
                break;
            case MainBuildingPhase.BOXOUT:
                if (OnShippingConfirmBegan != null) {
                    OnShippingConfirmBegan();
                }
                break;
            case MainBuildingPhase.BOXOUTFINISHED:
                if (OnShippingConfirmEnd != null) {
                    OnShippingConfirmEnd();
                }
                break;
            case MainBuildingPhase.BOXCANCEL:
                if (OnShippingCancel != null) {
                    OnShippingCancel();
                }
                break;
        }
    }
    #endregion

    #region SPECIAL_BUILDINGS

    public delegate void Locked();

    public event Locked OnLocked;

    public delegate void Unusable();

    public event Unusable OnUnusable;

    public delegate void Usable();

    public event Usable OnUsable;

    /// <summary>
    /// The state is not passed as an argument; listeners learn it from which of the three events
    /// fires.
    /// </summary>
    public void TriggerSpecialBuildingState(SpecialBuildingState state)
    {
        switch (state) {
            case SpecialBuildingState.LOCKED:
                if (OnLocked != null) {
                    OnLocked();
                }
                break;
            case SpecialBuildingState.UNUSABLE:
                if (OnUnusable != null) {
                    OnUnusable();
                }
                break;
            case SpecialBuildingState.USABLE:
                if (OnUsable != null) {
                    OnUsable();
                }
                break;
        }
    }
    #endregion

    private void Start()
    {
        // Components polling IsReady are released here, on this component's Start.
        ready = true;

        Singleton<PlayerManager>.Instance.OnChangePlayerExperience += CheckIfLevelUpChangedBuildingState;
    }

    /// <summary>
    /// Experience gained inside a level is ignored. On a level change, each registered daily-spin
    /// instance id gets its state from DailySpinHelper, and that state is broadcast. Two daily
    /// spins give two state events, and empty ids are skipped.
    /// </summary>
    private void CheckIfLevelUpChangedBuildingState(long newExperience, long deltaExperience, int level, bool didWeChangeOfLevel, Vector3? worldPositionChangeOrigin = default(Vector3?))
    {
        if (didWeChangeOfLevel) {
            var dailySpins = Singleton<BuildingManager>.Instance.GetBuildingInstanceIdsByType(BuildingType.DAILY_SPIN);
            foreach (var dailySpin in dailySpins) {
                if (!string.IsNullOrEmpty(dailySpin)) {
                    var state = DailySpinHelper.GetDailySpinBuildingState(dailySpin);
                    Singleton<BuildingEventsManager>.Instance.TriggerSpecialBuildingState(state);
                }
            }
        }
    }

    public bool IsReady()
    {
        return ready;
    }
}
