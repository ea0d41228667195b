using System;
using System.Collections.Generic;
using System.Linq;

[Serializable]
public class Unlockable : BaseDAO {
    /// <summary>
    /// Unlockable rows can repeat an id at several levels.
    /// </summary>
    public string unlockable_id;
    public string unlockable_type;
    public int level_needed;

    public static int GetUnlockableLevel(int levelFrom, string unlockableId) {

        // Returns the first matching row above levelFrom in table order, not necessarily the
        // lowest level; -1 when nothing is pending.
        var whenIsAvailable = DAO.Instance.data.Minigame.Unlockable.Where(x => x.level_needed > levelFrom && x.unlockable_id == unlockableId).FirstOrDefault();
        if(whenIsAvailable != null) {
            return whenIsAvailable.level_needed;
        }

        return -1;
    }

    /// <summary>
    /// Gets the unlockables that can be obtained when this level is reached
    /// </summary>
    public static List<Unlockable> GetThingsUnlockedAtLevel(int level) {
        return DAO.Instance.data.Minigame.Unlockable.Where(x => x.level_needed == level).ToList();
    }

    /// <summary>
    /// Checks if thisId unlockable, is unlocked for the current player level
    /// </summary>
    public static bool IsThisUnlocked(string id) {

        int level = PlayerManager.Instance.GetPlayerLevel();
        // Unlocked when any row for the id has a level at or below the player's.
        var unlockable = DAO.Instance.data.Minigame.Unlockable.FirstOrDefault(x => (level >= x.level_needed) && x.unlockable_id == id);

        return (unlockable != null);
    }
}
