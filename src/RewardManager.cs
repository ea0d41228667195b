/*
 * Grants rewards through PlayerManager. Currency rewards add in-game currency and XP rewards add
 * experience, both with an optional world position for display; other reward types are ignored.
 * Rewards can be given as a list, looked up by id, or looked up by id and scaled by a boost's
 * currency and experience factors. The class can also show a rewards popup and draw a given number
 * of distinct rewards from an id's pool by weight.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using Jalvinix.Common;

public class RewardManager : Singleton<RewardManager>
{
    public void RewardPlayer(List<Reward> rewards, Vector3? worldPositionChangeOrigin = null, bool displayRightAway = true)
    {
        foreach (var r in rewards)
        {
            if (r.typeEnum == RewardTypes.currency)
            {
                PlayerManager.Instance.GiveInGameCurrency(r.itemId, r.quantity, 0, worldPositionChangeOrigin, displayRightAway);
            }
            if (r.typeEnum == RewardTypes.XP)
            {
                PlayerManager.Instance.AddPlayerExperience(r.quantity, worldPositionChangeOrigin);
            }
        }
    }

    public void RewardPlayer(string rewardId, Vector3? worldPositionChangeOrigin = null, bool displayRightAway = true)
    {
        var rewards = Reward.GetRewardsById(rewardId);
        this.RewardPlayer(rewards, worldPositionChangeOrigin, displayRightAway);
    }

    public void RewardPlayer(string rewardId, Boost boost, Vector3? worldPositionChangeOrigin = null, bool displayRightAway = true)
    {
        if (boost == null)
        {
            // Without a boost, the plain id-based path is used.
            this.RewardPlayer(rewardId, worldPositionChangeOrigin, displayRightAway);
            return;
        }

        var rewards = DAO.Instance.data.Rewards.Reward.Where(x => x.rewardId == rewardId).ToList();
        foreach (var r in rewards)
        {
            if (r.typeEnum == RewardTypes.currency)
            {
                PlayerManager.Instance.GiveInGameCurrency(r.itemId, PlayerManager.Instance.GetAmountBoosted(boost.currency_boost, r.quantity), 0, worldPositionChangeOrigin, displayRightAway);
            }
            if (r.typeEnum == RewardTypes.XP)
            {
                PlayerManager.Instance.AddPlayerExperience(PlayerManager.Instance.GetAmountBoosted(boost.experience_boost, r.quantity), worldPositionChangeOrigin);
            }
        }
    }

    public void DisplayRewards(List<Reward> rewards)
    {
        var popup = PopupManager.Instance.GetPopup("RewardsPopup").GetComponent<RewardsPopupController>();
        popup.Init(rewards);
        popup.ShowPopup();
    }

    public List<Reward> GetAmountOfRewards(string rewardId, int amount)
    {
        var rewards = DAO.Instance.data.Rewards.Reward.Where(x => x.rewardId == rewardId).ToList();
        // Asking for as many rewards as the pool holds, or more, returns the whole pool without
        // drawing.
        if (amount >= rewards.Count)
            return rewards;

        var response = new List<Reward>();
        while (amount > 0)
        {
            // Weights and their total are rebuilt on every pass because each drawn reward is
            // removed from the pool, so no reward is drawn twice.
            var weights = rewards.Select(x => x.weight).ToList();
            int total = weights.Sum(x => x);

            int index = Utils.ReturnRandomElementWithWeight(weights, total);
            response.Add(rewards[index]);
            rewards.RemoveAt(index);
            amount--;
        }
        return response;
    }
}
