/*
 * A registry of placed buildings keyed by instance id, plus a second index of instance ids per
 * BuildingType. RegisterNewBuilding fills both, keeps direct references to the main, daily-spin
 * and achievement buildings, and broadcasts the daily-spin state on registration. The
 * flying-currency getters go from instance id to controller, then to a BuildingFlyingCurrencyProxy
 * in its asset container, and return null at any missing step.
 */
using System.Collections.Generic;
using Jalvinix.Common;
using UnityEngine;

/// <summary>
/// Registers buildings to control them
/// </summary>
public class BuildingManager : Singleton<BuildingManager> {
    public BuildingController theMainBuilding;
    public BuildingController theDailySpinBuilding;
    public BuildingController theAchievementsBuilding;

    private Dictionary<string, BuildingController> buildingControllers = new Dictionary<string, BuildingController>();
    private Dictionary<BuildingType, List<string>> buildingsByType = new Dictionary<BuildingType, List<string>>();

    /// <summary>
    /// Registering an id that already exists replaces its controller, but the id is still appended
    /// to its type list again.
    /// </summary>
    public void RegisterNewBuilding(string instanceId, BuildingController buildingController)
    {
        if (!buildingControllers.ContainsKey(instanceId)) {
            buildingControllers.Add(instanceId, buildingController);
        } else {
            buildingControllers[instanceId] = buildingController;
        }
        CacheBuildingByType(buildingController, instanceId);

        // A later registration of the same type overwrites these references, so each holds the
        // most recently registered building of its type.
        if (buildingController.type == BuildingType.MAIN) {
            theMainBuilding = buildingController;
        }

        if (buildingController.type == BuildingType.DAILY_SPIN) {
            theDailySpinBuilding = buildingController;
            // A daily spin broadcasts its state as soon as it registers, so listeners get it
            // without waiting for a level change.
            var state = DailySpinHelper.GetDailySpinBuildingState(instanceId);
            Singleton<BuildingEventsManager>.Instance.TriggerSpecialBuildingState(state);
        }

        if (buildingController.type == BuildingType.ACHIEVEMENT) {
            theAchievementsBuilding = buildingController;
        }
    }

    private void CacheBuildingByType(BuildingController buildingController, string instanceId)
    {
        if (!buildingsByType.ContainsKey(buildingController.type)) {
            buildingsByType.Add(buildingController.type, new List<string> { instanceId });
        } else {
            List<string> idList = buildingsByType[buildingController.type];
            // A null or empty list stored for the type is replaced with a new list before the id
            // is added.
            if (idList == null || idList.Count == 0) {
                idList = new List<string>();
            }
            idList.Add(instanceId);
            buildingsByType[buildingController.type] = idList;
        }
    }

    public List<string> GetBuildingInstanceIdsByType(BuildingType _type)
    {
        if (buildingsByType != null && buildingsByType.ContainsKey(_type)) {
            // This returns the stored list itself, so a caller that changes it changes the index.
            // An unknown type gets a new empty list instead.
            return buildingsByType[_type];
        }
        return new List<string>();
    }

    public BuildingController GetBuildingController(string instanceId)
    {
        if (!buildingControllers.ContainsKey(instanceId)) {
            return null;
        }

        return buildingControllers[instanceId];
    }

    /// <summary>
    /// The nullable return lets callers tell "no origin found" apart from a real position.
    /// </summary>
    public Vector3? GetOriginPositionForFlyingCurrency(string instanceId)
    {
        var originObj = GetOriginObjectForFlyingCurrency(instanceId);
        if (originObj == null) {
            return null;
        }

        return originObj.transform.position;
    }

    public GameObject GetOriginObjectForFlyingCurrency(string instanceId)
    {
        var buildingController = GetBuildingController(instanceId);
        if (buildingController == null) {
            return null;
        }

        var proxy = buildingController.assetContainer.GetComponentInChildren<BuildingFlyingCurrencyProxy>();
        if (proxy == null) {
            return null;
        }

        return proxy.originReference;
    }

    public GameObject GetOriginHandleObjectForFlyingCurrency(string instanceId)
    {
        var proxy = GetOriginHandleProxyForFlyingCurrency(instanceId);
        if (proxy == null) {
            return null;
        }

        return proxy.originReferenceHandle;
    }

    public BuildingFlyingCurrencyProxy GetOriginHandleProxyForFlyingCurrency(string instanceId)
    {
        BuildingController bController = GetBuildingController(instanceId);
        if (bController == null) {
            return null;
        }

        return bController.assetContainer.GetComponentInChildren<BuildingFlyingCurrencyProxy>();
    }
}
