/*
 * A reward entry in a group that shares rewardId, with a type, item, quantity and weight. The
 * class adds a lookup by group and a weighted draw.
 */
using System;
using System.Collections.Generic;
using System.Linq;

[Serializable]
public class Reward : BaseDAO {
    public string rewardId;
    public string type; // RewardTypes
    public string itemId;
    public int weight;
    public int quantity;

    public RewardTypes typeEnum {
        get {
            return Jalvinix.Common.Utils.ToEnum<RewardTypes>(type);
        }
    }

    /// <summary>
    /// Groups are cached per key on first request, and a key with no rows caches an empty list.
    /// </summary>
    static Dictionary<string, List<Reward>> rewardsById = new Dictionary<string, List<Reward>>();
    public static List<Reward> GetRewardsById(string key) {
        if (rewardsById.ContainsKey(key) == false) {
            var rewards = DAO.Instance.data.Rewards.Reward.Where(x => x.rewardId == key).ToList();
            rewardsById.Add(key, rewards);
        }

        return rewardsById[key];
    }

    /// <summary>
    /// Draws amount entries by weight without repeats and removes each pick from rewardsByKey, so
    /// the caller's list shrinks. Amount is expected to be no more than the list's count.
    /// </summary>
    public static List<Reward> GetRandomRewardById(List<Reward> rewardsByKey, int amount) {
        var rewards = new List<Reward>();

        while (amount > 0) {
            // calculate weight
            var rewardWeights = rewardsByKey.Select(x => x.weight).ToList();
            var index = Jalvinix.Common.Utils.ReturnRandomElementWithWeight(rewardWeights, rewardsByKey.Sum(x => x.weight));

            rewards.Add(rewardsByKey[index]);
            rewardsByKey.RemoveAt(index);
            amount--;
        }

        return rewards;
    }
}
