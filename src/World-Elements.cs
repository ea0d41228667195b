/*
 * Serializable state per building and per slot. A building holds its slots, capacity slots,
 * construction time and counters. A slot holds its item, its index and when it opens.
 */
using Jalvinix.Common;
using System;
using System.Collections.Generic;

[Serializable]
public class BuildingData {

    public string building_id = string.Empty;
    public int slotsOpened;
    public int slotsAvailable;
    public List<Slot> slots = new List<Slot>();
    public List<string> capacitySlots = new List<string>();
    /// <summary>
    /// DateTime.MinValue is the default until a construction time is set.
    /// </summary>
    public DateTime whenItsConstructed = DateTime.MinValue;
    public bool redeemed;
    public int buildingCount = 1;

    public int sameBuildingTypeCounter;
}

[Serializable]
public class Slot {
    public string item_id;
    public string item_type;
    public bool isAvailable;
    public int slotIndex;
    public bool isQueue;

    /// <summary>
    /// Defaults to DateTime.MaxValue until an open time is assigned.
    /// </summary>
    public DateTime openTime = DateTime.MaxValue;
}
