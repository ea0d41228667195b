/*
 * Tracks three kinds of player progress on the shared player object: a time-limited starter pack
 * offer, the tutorial step, and achievements. The starter pack runs in windows set by a start time
 * and an end time. When a window has passed, IsStarterPackAvailable moves it forward by the
 * configured cooldown. An achievement becomes visible once its precondition is claimed and the
 * player level is high enough. AddActionCounter raises a per-type, per-item counter and then
 * announces, through OnAchievementAchieved, any visible, fulfilled and unclaimed achievement of
 * that type. ClaimAchievement records the id and grants the reward.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;
public partial class PlayerManager : Singleton<PlayerManager>
{
	#region Variables
	public delegate void StarterPackBoughtHandler();
	public event StarterPackBoughtHandler OnStarterPackBought;
	#endregion

	#region StarterPack 

	/// <summary>
	/// Returns false once the pack is bought. If the current window isn't running,
	/// SetTimeInTheFuture may move it, and the check is then repeated on the possibly moved window.
	/// </summary>
	public bool IsStarterPackAvailable()
	{
		if (player.starterPackBought) return false;

		bool bIsRunning = player.starterPackStartTime < DateTime.Now &&
			                player.starterPackEndTime > DateTime.Now;;
		
		if(!bIsRunning) SetTimeInTheFuture();
		
		return player.starterPackStartTime < DateTime.Now && player.starterPackEndTime > DateTime.Now;
	}
	/// <summary>
	/// Opens the first offer window only when the pack is enabled, unlocked and not bought, and at
	/// least one of the two times is still MinValue. With useActualtime the window ends at the
	/// moment it starts.
	/// </summary>
	public void SetStarterPackTime(bool useActualtime = false)
	{
		if (!player.starterPackEnabled) return;
		if (!IsThisUnlocked("STARTER_PACK")) return;
		if (player.starterPackBought) return;
		if (player.starterPackStartTime != DateTime.MinValue && player.starterPackEndTime != DateTime.MinValue) return;
		// An exception while reading the config values is swallowed, and those reads happen before
		// any player field is changed.
		try
		{
			int MAX_REPETITIONS = int.Parse(Config.GetConfig("starter_pack_reappear_offer_amount").value);
			int DEFAULT_TIME_STARTER_PACK = int.Parse(Config.GetConfig("starter_pack_limited_offer_time").value);

			// Repetitions are counted here and in SetTimeInTheFuture. With a limit of 3, the offer
			// is disabled once the count reaches 4.
			if (player.starterPackRepetitions > MAX_REPETITIONS) 
			{
				player.starterPackEnabled = false;
				SavePlayer();
				return;
			}
			
			if(useActualtime) player.starterPackEndTime = DateTime.Now;
			else player.starterPackEndTime = DateTime.Now.AddSeconds(int.Parse(Config.GetConfig("starter_pack_limited_offer_time").value));
			player.starterPackEndTime.AddSeconds(DEFAULT_TIME_STARTER_PACK);
			player.starterPackRepetitions++;
			player.starterPackStartTime = DateTime.Now ;
			SavePlayer();
		}
		catch (Exception)
		{
		}
		
	}

	/// <summary>
	/// Only moves a window whose end has passed. The next start is the old end plus the cooldown in
	/// days, and the new end is that start plus the offer length in seconds. Example: old end day 1
	/// 10:00, cooldown 2, length 3600 gives day 3 10:00 to 11:00. The change isn't saved here.
	/// </summary>
	public void SetTimeInTheFuture()
	{
		if (!IsThisUnlocked("STARTER_PACK")) return;
		if(player.starterPackEndTime > DateTime.Now ) return;
		int DEFAULT_TIME_STARTER_PACK = int.Parse(Config.GetConfig("starter_pack_limited_offer_time").value);
		int COOLDOWN = int.Parse(Config.GetConfig("starter_pack_reappear_offer_days").value);

		player.starterPackStartTime = player.starterPackEndTime.AddSeconds(COOLDOWN*24*3600);

		player.starterPackEndTime = player.starterPackStartTime.AddSeconds(DEFAULT_TIME_STARTER_PACK);
		player.starterPackRepetitions++;
	}

	public DateTime GetStarterPackEndTime()
	{
		return player.starterPackEndTime;
	}

	/// <summary>
	/// The flag is saved before listeners run, so a handler that calls IsStarterPackAvailable
	/// already gets false.
	/// </summary>
	public void StarterPackBought()
	{
		player.starterPackBought = true;
		SavePlayer();
		if (OnStarterPackBought != null)
			OnStarterPackBought();
	}
	
	#endregion

	#region Step

	public delegate void ChangeInStepTutorial(int currentStep);
	public event ChangeInStepTutorial OnChangeInStepTutorial;

	public int GetTutorialStep() {return player.tutorialStep;}
	/// <summary>
	/// Neither the step nor TutorialDone writes to disk; the values are stored by the next
	/// SavePlayer call.
	/// </summary>
	public void IncrementTutorialStep() 
	{
		player.tutorialStep++;
		if(OnChangeInStepTutorial!= null) OnChangeInStepTutorial(player.tutorialStep);
	}
	public bool IsTutorialDone() {return player.tutorialDone;}
	public void TutorialDone() {player.tutorialDone = true;}  

	#endregion

	#region Acheivements
	public delegate void AchievementClaimed(Achievement achievement);
	public event AchievementClaimed OnAchievementClaimed;
	public delegate void AchievementAchieved(Achievement achievement);
	public event AchievementAchieved OnAchievementAchieved;

	#region AchievementToFullfill

	public List<AchievementData> GetAchievementsDataToFulfill()
	{
		return CreateAchievementDataFromAchievements(GetAchievementsToFullfill());
	}

	/// <summary>
	/// Keeps achievements whose precondition is empty or already claimed and whose
	/// playerLevelNeeded is at most the current level, ordered by displayOrder. Claimed
	/// achievements stay in this list; GetAchievementsAchieved removes them.
	/// </summary>
	public List<Achievement> GetAchievementsToFullfill()
	{
		int currentPlayerLevel = GetPlayerLevel();
		return Singleton<DAO>.Instance.data.Achievements.Achievement
							.Where(
								x => ( String.IsNullOrEmpty(x.preconditionId) || player.claimedAchievementIds.Contains(x.preconditionId) ) 
								&& !(currentPlayerLevel < x.playerLevelNeeded)
							).OrderBy(y => y.displayOrder).ToList();
	}

	public List<string> GetClaimedAchievementIds()
	{
		return player.claimedAchievementIds;
	}
	private List<AchievementData> CreateAchievementDataFromAchievements(List<Achievement> achievements)
	{
		List<AchievementData> result = new List<AchievementData>();
		foreach (var achi in achievements)
		{
			result.Add(new AchievementData{	achievementId = achi.id	});
		}

		return result;
	}

	/// <summary>
	/// An id with no table entry adds null, so the output keeps the same positions as the input.
	/// </summary>
	private List<Achievement> CreateAchievementsFromAchievementDataList(List<AchievementData> achievementDataList)
	{
		List<Achievement> result = new List<Achievement>();

		foreach (AchievementData achievementData in achievementDataList)
		{
			result.Add(
				Singleton<DAO>.Instance.data.Achievements.Achievement
					.Where(x => x.id == achievementData.achievementId)
					.FirstOrDefault());
		}

		return result;
	}

	#endregion

	#region claimingAchievement

	/// <summary>
	/// Refuses an unfulfilled achievement unless forced, and refuses any id already claimed. The id
	/// is recorded before the reward is granted.
	/// </summary>
	public bool ClaimAchievement(Achievement selectedAchievement, Boost boost = null, bool force = false)
	{
		if (!selectedAchievement.isFullfilled && !force) return false;

		if (player.claimedAchievementIds.Contains(selectedAchievement.id)) return false;

		player.claimedAchievementIds.Add(selectedAchievement.id);

		Singleton<RewardManager>.Instance.RewardPlayer(selectedAchievement.rewardsId);

		if (OnAchievementClaimed != null)
			OnAchievementClaimed(selectedAchievement);

		return true;
	}
	#endregion

	#region checkIfAchieved
	/// <summary>
	/// Creates both dictionary levels on demand, starting at zero. Null and empty item ids share
	/// the empty-string key.
	/// </summary>
	private void EnsureActionCounterKeyExists(ActionType _type, string itemId = null)
	{
		if(string.IsNullOrEmpty(itemId)) itemId = string.Empty;
		if(!player.actionsCounter.ContainsKey(_type))
		{
			player.actionsCounter.Add(_type,new  Dictionary<string, int>());
		}
		if(!player.actionsCounter[_type].ContainsKey(itemId))
		{
			player.actionsCounter[_type].Add(itemId,0);
		}
	}
	/// <summary>
	/// Every increment re-checks achievements of the same action type, so a counter change can
	/// raise OnAchievementAchieved during this call.
	/// </summary>
	public void AddActionCounter(ActionType _type, string itemId = null, int amountToAdd = 1)
	{
		
		if(string.IsNullOrEmpty(itemId)) itemId = string.Empty;
		EnsureActionCounterKeyExists(_type, itemId);
		player.actionsCounter[_type][itemId] += amountToAdd;
		CheckAchievementsAchieved(_type);
	}

	/// <summary>
	/// Returns the visible achievements that are fulfilled and not yet claimed.
	/// </summary>
	public List<Achievement> GetAchievementsAchieved()
	{
		List<Achievement> result = new List<Achievement>();

		foreach (Achievement achi in GetAchievementsToFullfill())
		{
			if (achi.isFullfilled && GetClaimedAchievementIds().IndexOf(achi.id) == -1)
			{
				result.Add(achi);
			}
		}
		return result;
	}
	/// <summary>
	/// Remembered in memory only, so after a restart an achievement that is still unclaimed is
	/// announced again; a claimed one is not.
	/// </summary>
	List<string> achievementsAchievedNotified = new List<string>();
	public void CheckAchievementsAchieved(ActionType _type)
	{
		foreach (Achievement achi in GetAchievementsAchieved())
		{
			// An achievement is announced once per session, and only when its own action type has
			// just changed.
			if (achi.IsAchievementOfType(_type) && achievementsAchievedNotified.IndexOf(achi.id) == -1) 
			{
				TriggerAchievementAchieved(achi);
			}
		}
	}
	/// <summary>
	/// The id is recorded only when a listener exists. With no subscriber, the same achievement is
	/// announced again on a later check.
	/// </summary>
	public void TriggerAchievementAchieved(Achievement a)
	{
		if (OnAchievementAchieved != null) 
		{
			OnAchievementAchieved(a);
			achievementsAchievedNotified.Add(a.id);
		}
	}
	/// <summary>
	/// Reading an unknown counter creates it in the player data with the value zero.
	/// </summary>
	public int GetActionCounter(ActionType _type, string itemId = null)
	{
		if(string.IsNullOrEmpty(itemId)) itemId = string.Empty;
		EnsureActionCounterKeyExists(_type, itemId);
		return player.actionsCounter[_type][itemId];
	}

	#endregion

	#endregion
}
