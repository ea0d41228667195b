/*
 * Decides whether the daily spin feature can be used and which reward it grants. It reads static
 * game data from DAO, player progress from PlayerManager, ad readiness from AdManager and the
 * per-day ad spin limit from Config. The count of spins done today drives the rest: the first spin
 * is a normal spin, later ones up to the limit are ad spins, and beyond that the day is used up.
 * The building state check combines building phase, player level and that daily count, in that
 * order.
 */
using Jalvinix.Common;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public static class DailySpinHelper 
{
    public static bool IsDailySpinAvailable(string buildingInstanceId = null)
    {
        //LEVEL NEEDED
        Unlockable unlockableReward = Singleton<DAO>.Instance
          .data.Minigame.Unlockable.Where(u => u.unlockable_id == "DAILY_SPIN").FirstOrDefault();

        // With no DAILY_SPIN unlockable entry there is no level gate at all; only a configured
        // entry with a higher level_needed blocks the spin.
        if (unlockableReward != null && Singleton<PlayerManager>.Instance.GetPlayerLevel() < unlockableReward.level_needed)
        {
            return false;
        }        
        
        //BUILDING
        if (!string.IsNullOrEmpty(buildingInstanceId))
        {
            // These checks run only when an instance id is given. The building must exist in
            // static data, be of DAILY_SPIN type and be operative.
            BuildingData buildingData = Singleton<PlayerManager>.Instance.GetBuildingData(buildingInstanceId);
            Building building = Singleton<DAO>.Instance.data.Elements.Building.Where(b => b.id == buildingData.building_id).FirstOrDefault();

            if (building == null)
            {
                return false;
            }
            else
            {
                if (building.type != BuildingType.DAILY_SPIN.ToString())
                {
                    return false;
                }

                if (BuildingHelper.GetBuildingPhase(buildingData) != BuildingPhase.OPERATIVE)
                {
                    return false;
                }
            }
        }

        return true;
    }

    public static SpecialBuildingState GetDailySpinBuildingState(string buildingInstanceId)
    {
        BuildingData buildingData = Singleton<PlayerManager>.Instance.GetBuildingData(buildingInstanceId);
        Building building = Singleton<DAO>.Instance.data.Elements.Building.Where(b => b.id == buildingData.building_id).FirstOrDefault();

        // Phase is checked before level, so a building that is not operative reports LOCKED
        // whatever the player's level.
        if (BuildingHelper.GetBuildingPhase(buildingData) != BuildingPhase.OPERATIVE)
        {
            return SpecialBuildingState.LOCKED;
        }

        if (Singleton<PlayerManager>.Instance.GetPlayerLevel() < building.level_needed)
        {
            return SpecialBuildingState.LOCKED;
        }

        if (AreAllSpinsDoneForToday())
        {
            return SpecialBuildingState.UNUSABLE;
        }

        return SpecialBuildingState.USABLE;
    }

    public static string GetRewardIdByPlayerProgress()
    {
        // A player who has never spun uses the level-0 spin entry instead of the current one.
        if (Singleton<PlayerManager>.Instance.GetDailySpinsDoneInALifetime() == 0)
        {
            DailySpin dailySpin = DailySpin.GetDailySpinByPlayerLevel(0);

           if(IsNormalDailySpin())
            {
                return dailySpin.rewardId;
            }
           else
            {
                return dailySpin.adRewardId;
            }
        }
        else
        {
            if (IsNormalDailySpin())
            {
                return DailySpin.GetCurrentDailySpin().rewardId;
            }
            else
            {
                return DailySpin.GetCurrentDailySpin().adRewardId;
            }
        }
    }

    public static List<Reward> GetListOfRewardsByPlayerProgress()
    {
        return Reward.GetRewardsById(GetRewardIdByPlayerProgress());
    }

    public static bool IsNormalDailySpin()
    {
        return Singleton<PlayerManager>.Instance.GetDailySpinsDoneToday() <= 0;
    }

    public static bool IsAdDailySpin()
    {
        // int.Parse throws if the config value is not an integer. With a limit of 3, today's spins
        // 1 to 3 count as ad spins when an ad is ready.
        int adLimit = int.Parse(Config.GetConfig("daily_spin_ad_spins_limit").value);
        bool isAdDailySpin = Singleton<PlayerManager>.Instance.GetDailySpinsDoneToday() >= 1
                              && Singleton<PlayerManager>.Instance.GetDailySpinsDoneToday() <= adLimit
                              && Singleton<AdManager>.Instance.IsReady();

        return isAdDailySpin;
    }

    public static bool AreAllSpinsDoneForToday()
    {
        int adLimit = int.Parse(Config.GetConfig("daily_spin_ad_spins_limit").value);
        // With a limit of 3, four spins today always counts as done. Exactly three counts as done
        // only when no ad is ready, and zero to two never does.
        bool allSpinsDoneToday = Singleton<PlayerManager>.Instance.GetDailySpinsDoneToday() > adLimit
                                 || 
                                 (
                                    !Singleton<AdManager>.Instance.IsReady()
                                    &&
                                    !(Singleton<PlayerManager>.Instance.GetDailySpinsDoneToday() < adLimit)
                                 );

        return allSpinsDoneToday;
    }
}
