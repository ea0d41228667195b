/*
 * The cost and currency to unlock one slot index of a building.
 */
using System;

[Serializable]
public class SlotUnlockCost : BaseDAO {
    public string buildingId;
    public int slotIndex;
    public int unlockCost;
    public string unlockCurrencyId;
}
