/*
 * Looks up speed-up prices in DAO data by type and remaining seconds, using the first row whose
 * min-to-max range, inclusive at both ends, contains the seconds. For example, 90 seconds matches
 * a row running from 60 to 120.
 */
using System.Collections.Generic;
using System.Linq;
using Jalvinix.Common;
using UnityEngine;

public class SpeedUpManager : Singleton<SpeedUpManager>
{
    public int GetCost(double secondsLeft, string type)
    {
        var p = Singleton<DAO>.Instance.data.Minigame.Speedup.FirstOrDefault(x => x.type == type && secondsLeft >= x.min_value && secondsLeft <= x.max_value);
        if (p != null) {
            return p.amount;
        }

        // With no matching row, the cost is int.MaxValue.
        return int.MaxValue;
    }

    public KeyValuePair<string, int> GetPairCurrencyCost(double secondsLeft, string type)
    {
        var pair = new KeyValuePair<string, int>(string.Empty, 0);

        var p = Singleton<DAO>.Instance.data.Minigame.Speedup.FirstOrDefault(x => x.type == type && secondsLeft >= x.min_value && secondsLeft <= x.max_value);
        if (p != null) {
            pair = new KeyValuePair<string, int>(p.currency, p.amount);
            return pair;
        }

        // With no matching row, the pair holds an empty currency id and a cost of 0.
        return pair;
    }
}
