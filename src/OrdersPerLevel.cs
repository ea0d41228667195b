/*
 * Per-level order settings: how many orders are offered, and the waits after completing or
 * rejecting one. They are looked up by player level and cached per level.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class OrdersPerLevel : BaseDAO {
    public int level;
    public int ordersAmount;
    public int timeToNextOnCompleted;
    public int timeToNextOnRejected;

    /// <summary>
    /// -1 marks the value as not yet computed. The getter then scans every row for the highest
    /// level and stores it.
    /// </summary>
    static int _maxLevelDefined = -1;
    public static int maxLevelDefined {
        get {
            if (_maxLevelDefined == -1) {
                for (int i = DAO.Instance.data.Orders.OrdersPerLevel.Count - 1; i >= 0; i--) {
                    if (DAO.Instance.data.Orders.OrdersPerLevel[i].level > _maxLevelDefined) {
                        _maxLevelDefined = DAO.Instance.data.Orders.OrdersPerLevel[i].level;
                    }
                }
            }

            return _maxLevelDefined;
        }
    }

    static Dictionary<int, OrdersPerLevel> cachedByLevelOrdersPerLevel = new Dictionary<int, OrdersPerLevel>();
    public static OrdersPerLevel GetOrdersPerLevelByPlayerLevel(int pLvl = -1) {
        if (pLvl == -1) {
            pLvl = PlayerManager.Instance.GetPlayerLevel();
        }

        // hack fix while order list doesn't cover all player levels
        if (pLvl > maxLevelDefined) {
            // A level above the highest defined row uses that row: with 20 as the highest and
            // player level 25, row 20 is looked up.
            pLvl = maxLevelDefined;
        }

        // A row that matches is cached under the clamped level.
        if (cachedByLevelOrdersPerLevel.ContainsKey(pLvl) == false) {
            foreach (var ordersPerLevel in DAO.Instance.data.Orders.OrdersPerLevel) {
                if (ordersPerLevel.level == pLvl) {
                    cachedByLevelOrdersPerLevel.Add(pLvl, ordersPerLevel);
                    return ordersPerLevel;
                }
            }
            // When no row has this level, the table's last row is returned without caching, so the
            // scan repeats on the next call.
            return DAO.Instance.data.Orders.OrdersPerLevel[DAO.Instance.data.Orders.OrdersPerLevel.Count - 1];
        }

        return cachedByLevelOrdersPerLevel[pLvl];
    }
}
