/*
 * Serializable save record for one player's progress: currency, tutorial state, daily spins,
 * starter pack timers, factories, buildings, orders, experience, storage and unlocks. The
 * constructor sets new-game defaults. These are an existing starting factory that is also
 * selected, tutorial step 1, level 1, a fixed opening camera position, empty collections, and
 * DateTime.MinValue for timers that have not started.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class PlayerData {
    public string id;
    public DateTime lastSave;
    public bool isCheating;
    public DateTime LastSavedTime;
    public int migrationVersion;
    public int funNumber;

    // In game currency
    public Dictionary<string, int> inGameCurrency;

    // Passcodes
    public List<string> passcodesEarned;

    // User rated
    public bool userRated;

    /// Starter Pack
    public bool starterPackEnabled;
    public DateTime starterPackEndTime;
    public DateTime starterPackStartTime;
    public int starterPackRepetitions;
    public bool starterPackBought;

    // Tutorial
    public int tutorialStep;
    public bool tutorialDone;

    // Achievements
    public List<string> claimedAchievementIds;

    // Action counter
    public Dictionary<ActionType, Dictionary<string, int>> actionsCounter;

    // Boosts
    public Dictionary<string, DateTime> boost;

    // Building count
    public Dictionary<string, int> buildingPlacedCount;
    public Dictionary<string, int> buildingStoredCount;

    // Camera Position
    public PositionData cameraPosition;

    // Daily Spin
    public DateTime timeToResetDailySpin;
    public int dailySpinsDoneToday;
    public int dailySpinsDoneInALifetime;

    /// Factories
    public string currentFactory;
    public Dictionary<string, FactoryData> factories;

    /// Buildings
    public Dictionary<string, BuildingData> buildingInstances;
    public int buildingsPlaced;

    /// NPC
    public Dictionary<string, NPCData> npcConfig;
    public List<OrderData> currentOrdersData;

    /// XP
    public long experience;
    public int level;

    /// Storage
    public Dictionary<string, StorageData> storage;

    // Unlockables
    public List<string> unlockedIds;
    public int unlockedLevel;

    /// <summary>
    /// Fields not set here keep language defaults: zero experience, unlocked level and spin counts,
    /// and false for the tutorial-done, rated, cheating and bought flags.
    /// </summary>
    public PlayerData() {
        // Uses local time, unlike an unset LastSavedTime, which stays at DateTime.MinValue.
        lastSave = System.DateTime.Now;
        LastSavedTime = DateTime.MinValue;
        migrationVersion = 1;

        inGameCurrency = new Dictionary<string, int>();

        passcodesEarned = new List<string>();

        // A new player starts with the starter pack offer enabled but with no start or end time
        // and no repetitions.
        starterPackEnabled = true;
        starterPackEndTime = DateTime.MinValue;
        starterPackStartTime = DateTime.MinValue;

        tutorialStep = 1;

        claimedAchievementIds = new List<string>();

        actionsCounter = new Dictionary<ActionType, Dictionary<string, int>>();

        boost = new Dictionary<string, DateTime>();

        buildingPlacedCount = new Dictionary<string, int>();
        buildingStoredCount = new Dictionary<string, int>();

        cameraPosition = new PositionData(new Vector3(22.5f, 12.5f, -10));

        timeToResetDailySpin = DateTime.MinValue;

        // The selected factory id matches the single key the factories dictionary is seeded with
        // below.
        currentFactory = "FACTORY_0001";

        factories = new Dictionary<string, FactoryData>() {
            {
                "FACTORY_0001",
                new FactoryData("FACTORY_0001")
            }
        };

        buildingInstances = new Dictionary<string, BuildingData>();

        npcConfig = new Dictionary<string, NPCData>();
        currentOrdersData = new List<OrderData>();

        level = 1;

        storage = new Dictionary<string, StorageData>();

        unlockedIds = new List<string>();
    }
}
