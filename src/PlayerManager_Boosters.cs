/*
 * Keeps an expiry time for each boost type in the player data; a boost is running while its stored
 * time is later than now.
 */
using UnityEngine;
using System;
public partial class PlayerManager : Singleton<PlayerManager>
{
	
	/// <summary>
	/// Overwrites any earlier expiry for the type and saves.
	/// </summary>
	public void AddBoost(string boostType, DateTime until)
	{
		if(!player.boost.ContainsKey(boostType)) player.boost.Add(boostType, DateTime.MaxValue);
		player.boost[boostType] = until;
		SavePlayer();
	}

	public DateTime GetTimeWhenBoostEnd(string boostType)
	{
		if(player.boost.ContainsKey(boostType) && player.boost[boostType] > DateTime.Now) return player.boost[boostType];
		return DateTime.MinValue;
	}

	public bool IsBoostRunning(string boostType)
	{
		if(player.boost.ContainsKey(boostType) && player.boost[boostType] > DateTime.Now) return true;
		return false;
	}

	/// <summary>
	/// Rounds up: 7 × 1.5 = 10.5 gives 11.
	/// </summary>
	public int GetAmountBoosted(float boostMultiplier, int quantity)
	{
		return Mathf.CeilToInt(quantity * boostMultiplier);
	}
}
