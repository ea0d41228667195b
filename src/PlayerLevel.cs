/*
 * Player level rows keyed by id, with the experience each level needs, and helpers that map
 * experience to a level and find the top level.
 */
using System;
using System.Linq;

[Serializable]
public class PlayerLevel : BaseDAO {
    public int id;
    public int exp_required;
    public string reward_id;
    public bool show_rate_us;

    public static PlayerLevel MaxLevel;

    public static int GetPlayerLevelBasedOnExperience(long experience) {
        // Takes the highest id whose exp_required the experience reaches. With levels 1, 2 and 3
        // needing 0, 100 and 250, 240 experience gives level 2. Experience below every threshold
        // gives 1.
        var level = DAO.Instance.data.Minigame.PlayerLevel.Where(x => (experience >= x.exp_required)).OrderBy(x => x.id).LastOrDefault();
        if(level == null) {
            return 1;
        }

        return level.id;
    }

    /// <summary>
    /// Returns the threshold of level actualLevel + 1, or -1 when there is no such row, as at the
    /// top level.
    /// </summary>
    public static long GetExperienceForNextLevel(int actualLevel) {

        var playerLevel = DAO.Instance.data.Minigame.PlayerLevel.Where(x => x.id == (actualLevel + 1)).OrderBy(x => x.id).LastOrDefault();
        if(playerLevel != null) {
            return playerLevel.exp_required;
        }

        return -1;
    }

    /// <summary>
    /// Returns the threshold of actualLevel itself, or 0 when no row has that id.
    /// </summary>
    public static long GetBaseExperienceForLevel(int actualLevel) {
        var playerLevel = DAO.Instance.data.Minigame.PlayerLevel.Where(x => x.id == actualLevel).OrderBy(x => x.id).LastOrDefault();
        if (playerLevel != null) {
            return playerLevel.exp_required;
        }

        return 0;
    }

    /// <summary>
    /// Fills MaxLevel once with the row of the highest id; it is not recomputed afterwards.
    /// </summary>
    private static void CalculateMaxLevel() {
        if(MaxLevel == null) {
            var id = DAO.Instance.data.Minigame.PlayerLevel.Max(x => x.id);
            MaxLevel = DAO.Instance.data.Minigame.PlayerLevel.FirstOrDefault(x => x.id == id);
        }
    }

    /// <summary>
    /// Counts as max once the experience reaches the top level's threshold.
    /// </summary>
    public static bool IsPlayerLevelMax(long experience) {
        CalculateMaxLevel();
        return experience >= MaxLevel.exp_required;
    }

    public static PlayerLevel GetMaxLevel() {
        CalculateMaxLevel();
        return MaxLevel;
    }
}
