/*
 * Daily spin rows by player level, each pointing to a reward and an ad reward, with lookups that
 * pick the row for a given level.
 */
using System;
using System.Collections.Generic;
using System.Linq;

[Serializable]
public class DailySpin : BaseDAO {

    public string id;
    public int playerLevel;
    public string rewardId;
    public string adRewardId;

    static Dictionary<int, DailySpin> dailySpinDataPerPlayerLevel = new Dictionary<int, DailySpin>();

    /// <summary>
    /// Picks the row with the highest playerLevel not above playerLvl. With rows at levels 1, 5 and
    /// 10 and playerLvl 7, the level 5 row is returned. The result, null included, is cached per
    /// playerLvl.
    /// </summary>
    public static DailySpin GetDailySpinByPlayerLevel(int playerLvl) {

        if (dailySpinDataPerPlayerLevel.ContainsKey(playerLvl)) {
            return dailySpinDataPerPlayerLevel[playerLvl];
        }

        List<DailySpin> spinsByPlayerLevel = DAO.Instance.data.Rewards.DailySpin.Where(x => x.playerLevel <= playerLvl).ToList();

        int highestPlayerLevelFound = 0;
        // When playerLvl is 0 or less the search is skipped, and only a row with playerLevel 0 can
        // match.
        if (playerLvl > highestPlayerLevelFound) {
            foreach (var spin in spinsByPlayerLevel) {
                if (spin.playerLevel <= playerLvl && spin.playerLevel > highestPlayerLevelFound) {
                    highestPlayerLevelFound = spin.playerLevel;
                }
            }
        }

        DailySpin dailySpinData = spinsByPlayerLevel.Where(y => y.playerLevel == highestPlayerLevelFound).FirstOrDefault();

        dailySpinDataPerPlayerLevel.Add(playerLvl, dailySpinData);

        return dailySpinData;
    }

    /// <summary>
    /// Uses the player's current level.
    /// </summary>
    public static DailySpin GetCurrentDailySpin() {
        return GetDailySpinByPlayerLevel(PlayerManager.Instance.GetPlayerLevel());
    }
}
