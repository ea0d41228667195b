using System.Collections.Generic;
using Jalvinix.Common;
using UnityEngine;
using UnityEngine.Analytics;

/// <summary>
/// Use when we send a custom event
/// </summary>
public static class AnalyticsManager
{
    #region USERS' LEVELS

    /// <summary>
    /// Need to have resources in inventory before being used
    /// </summary>
    public static void NewLevelReached(int lvl, int gemsInventory, int coinsInventory)
    {
        Dictionary<string, object> eventData = new Dictionary<string, object>();
        eventData.Add("gems", gemsInventory);
        eventData.Add("coins", coinsInventory);
        // The event name carries the level, so each level is a separate event; the inventory
        // amounts go along as parameters. Example: level 7 sends "LEVEL_7_REACHED".
        Analytics.CustomEvent("LEVEL_" + lvl + "_REACHED", eventData);
    }
    #endregion

    #region BUILDINGS

    /// <summary>
    /// Need to have the cost before being used
    /// </summary>
    public static void SlotUnlocked(int cost, string buildingId, int buildingCount, int slotIndex)
    {
        Dictionary<string, object> eventData = new Dictionary<string, object>();
        eventData.Add("gemscost", cost);
        // The name joins building id, building count and slot index, e.g. "FARM", 2, 3 gives
        // "FARM_2_SLOT_3_UNLOCKED"; only the gem cost travels as a parameter.
        Analytics.CustomEvent(buildingId + "_" + buildingCount + "_SLOT_" + slotIndex + "_UNLOCKED", eventData);
    }

    #endregion


    #region DAILY REWARD

    /// <summary>
    /// We need to know which reward the player picked
    /// </summary>
    public static void DailySpinUsed(string rewardId)
    {
        Dictionary<string, object> eventData = new Dictionary<string, object>();
        eventData.Add("reward", rewardId);
        // The normal and ad-backed spins use two fixed event names, so the reward id is the only
        // parameter that tells them apart within each.
        Analytics.CustomEvent("DAILY_REWARD_NORMAL", eventData);
    }

    public static void DailySpinUsedWithAd(string rewardId)
    {
        Dictionary<string, object> eventData = new Dictionary<string, object>();
        eventData.Add("reward", rewardId);
        Analytics.CustomEvent("DAILY_REWARD_AD", eventData);
    }

    #endregion


    #region STORAGES

    /// <summary>
    /// Need to have the storage id and the level that we are reaching with the upgrade
    /// </summary>
    public static void StorageUpgraded(string storageId, int level)
    {
        Dictionary<string, object> eventData = new Dictionary<string, object>();
        eventData.Add("level", level);
        // The level is both in the event name and in the parameters, so reports can be read per
        // storage and level or grouped by level.
        Analytics.CustomEvent(storageId + "_UPGRADED_TO_LEVEL_" + level, eventData);
    }
    #endregion


    #region CURRENCIES
    /// <summary>
    /// With so many currencies available we would like to know which type of currency was purchased using which other currency
    /// </summary>
    public static void CurrencyPurchased(string currencyId, string currencyToPayId, int cost)
    {
        Dictionary<string, object> eventData = new Dictionary<string, object>();
        eventData.Add("currencyPayed", currencyToPayId);
        eventData.Add("cost", cost);
        // Event name is per bought currency; the paying currency and cost ride as parameters.
        Analytics.CustomEvent(currencyId + "_PURCHASED", eventData);
    }
    #endregion


    #region BUILDINGS
    /// <summary>
    /// we want to know every time a building is placed
    /// </summary>
    public static void BuildingPlaced(string buildingId, int buildingCount, int playerLevel)
    {
        Dictionary<string, object> eventData = new Dictionary<string, object>();
        eventData.Add("playerLevel", playerLevel);
        // The building count in the name separates first placements from later ones of the same
        // building.
        Analytics.CustomEvent(buildingId + "_" + buildingCount + "_PLACED", eventData);
    }
    #endregion

    #region TUTORIAL
    /// <summary>
    /// We want to know what did the user do during the tutorial
    /// </summary>
    public static void ReportTutorialStep(string stepId)
    {
        // The step id itself is the event name, with an empty parameter set.
        Analytics.CustomEvent(stepId, new Dictionary<string, object>() { });
    } 
    #endregion
}
