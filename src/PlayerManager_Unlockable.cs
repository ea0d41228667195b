/*
 * Keeps the list of unlocked content ids, where an id may appear more than once to allow several
 * copies, and unlocks everything up to a given player level from the unlockable table.
 */
using UnityEngine;
using Newtonsoft.Json;
using System;
using System.Linq;
using CielaSpike;
using SimpleXOREncryption;

public partial class PlayerManager : Singleton<PlayerManager>
{
	public delegate void ChangeUnlocked(string unlockedId);
	public event ChangeUnlocked OnChangeUnlocked;

	#region UnlockedManagement
	/// <summary>
	/// Adds another copy without checking for duplicates, and doesn't save.
	/// </summary>
	public void AddUnlockable(string id)
	{
		player.unlockedIds.Add(id);
		if(OnChangeUnlocked!=null) OnChangeUnlocked(id);
	}

	public int GetUnlockedAmountForthis(string id)
	{
		return player.unlockedIds.Where(x => x == id).Count();
	}
	public bool IsThisUnlocked(string id)
	{
		return player.unlockedIds.Contains(id);
	}

	/// <summary>
	/// Replacing unlockedIds with the table list drops any duplicate copies that had been added.
	/// The level reward is granted only when the level was not unlocked before.
	/// </summary>
	public void UnlockAllThingsForLevel(int level, bool inform = true, bool force = false)
	{
		if(player.unlockedLevel<level || force) 
		{
			// Example: for level 5, every entry with level_needed up to 5 is collected.
			var unlockedIds = Singleton<DAO>.Instance.data.Minigame.Unlockable.Where(x => x.level_needed <= level ).Select(x => x.unlockable_id).ToList();
			// Only ids not yet present are announced through OnChangeUnlocked.
			var idsAdded = unlockedIds.Except(player.unlockedIds).ToList();

			foreach (var idToAdd in idsAdded)
			{
				AddUnlockable(idToAdd);
			}

			var playerLevelObj = Singleton<DAO>.Instance.data.Minigame.PlayerLevel.FirstOrDefault(x => x.id == level);
			if(player.unlockedLevel<level && playerLevelObj!=null && !string.IsNullOrEmpty(playerLevelObj.reward_id)) Singleton<RewardManager>.Instance.RewardPlayer(playerLevelObj.reward_id, (Vector3?)null);

			player.unlockedLevel = level;
			player.unlockedIds = unlockedIds;
			SavePlayer();
		}
	}
	#endregion


}
