/*
 * Manages the player's placed buildings and their production slots, the current factory's grid,
 * the daily spin counter and the NPC houses, all on the player object and mostly saved right after
 * each change. AddNewBuilding writes a counter-based instance id into the first grid cell and "b"
 * into the others, while the placed and stored counts move against each other. For queue-type
 * buildings, ClearSlot compacts the slots so occupied ones come first, and CalculateTimeForQueue
 * chains a new item's ready time onto the last occupied slot. Finished items can wait in a
 * capacity list, handed out first in, first out while storage has room.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;
public partial class PlayerManager : Singleton<PlayerManager>
{
	#region Variables
	public delegate void SlotCapacity(string buildingInstanceId, List<string> items);
	public event SlotCapacity OnCapacityBuildingChange;
	
	#endregion

	#region Buildings
	
	
	/// <summary>
	/// Returns null for an unknown instance id instead of throwing.
	/// </summary>
	public BuildingData GetBuildingData(string instanceId)
	{
		if(player.buildingInstances.ContainsKey(instanceId)) return player.buildingInstances[instanceId];
		return null;
	}

	/// <summary>
	/// Marks the building as constructed now and returns the updated data, or null when the
	/// instance is unknown.
	/// </summary>
	public BuildingData SetBuildingAsReadyToOpen(string instanceId)
	{
		if(player.buildingInstances.ContainsKey(instanceId))
		{
			player.buildingInstances[instanceId].whenItsConstructed = DateTime.Now;
			SavePlayer();
			return player.buildingInstances[instanceId];
		}
		return null;
	}
	public BuildingData SetBuildingAsRedeemed(string instanceId)
	{
		if(player.buildingInstances.ContainsKey(instanceId))
		{
			player.buildingInstances[instanceId].redeemed = true;
			SavePlayer();
			return player.buildingInstances[instanceId];
		}
		return null;
	}

	/// <summary>
	/// slotIndex must be a valid index into the instance's slots; an index out of range throws from
	/// the list indexer.
	/// </summary>
	public bool UnlockBuildingSlot(string instanceId, int slotIndex)
	{
		if(player.buildingInstances.ContainsKey(instanceId))
		{
			player.buildingInstances[instanceId].slots[slotIndex].isAvailable = true;
			Debug.Log(string.Format("{0}_SLOT_{1}_UNLOCKED",player.buildingInstances[instanceId],slotIndex));
			SavePlayer();
			
			return true;
		}
		return false;
	}

	/// <summary>
	/// A slot counts as empty only when it is open (isAvailable) and holds no item id.
	/// </summary>
	public bool CheckIfSlotIsEmpty(string buildingInstanceId, int slotIndex)
	{
		if(player.buildingInstances.ContainsKey(buildingInstanceId) && 
			player.buildingInstances[buildingInstanceId].slots[slotIndex].isAvailable &&
			player.buildingInstances[buildingInstanceId].slots[slotIndex].item_id == null)
		{
			return true;
		}
		return false;
	}

	/// <summary>
	/// Production is counted twice before the slot is filled: once under the item id and once under
	/// the empty-string key that sums all items. Nothing changes when the slot is locked or
	/// occupied.
	/// </summary>
	public bool AddThingToSlot(string buildingInstanceId, int slotIndex, string item_id, string type_id, DateTime timeWhenReady, bool isQueue = false)
	{
		
		if(CheckIfSlotIsEmpty(buildingInstanceId, slotIndex))
		{
			AddActionCounter(ActionType.PRODUCE, item_id, 1);
			AddActionCounter(ActionType.PRODUCE, string.Empty, 1);
			player.buildingInstances[buildingInstanceId].slots[slotIndex].item_id = item_id;
			player.buildingInstances[buildingInstanceId].slots[slotIndex].item_type = type_id;
			player.buildingInstances[buildingInstanceId].slots[slotIndex].openTime = timeWhenReady;
			player.buildingInstances[buildingInstanceId].slots[slotIndex].isQueue = isQueue;
			SavePlayer();
			return true;
		}
		return false;
	}

	/// <summary>
	/// A locked slot is reported as null, the same as an unknown instance.
	/// </summary>
	public Slot GetSlot(string buildingInstanceId, int slotIndex)
	{
		if(player.buildingInstances.ContainsKey(buildingInstanceId) &&
			 player.buildingInstances[buildingInstanceId].slots[slotIndex].isAvailable)
			 return player.buildingInstances[buildingInstanceId].slots[slotIndex];
	
		return null;
	}
	/// <summary>
	/// Returns the stored list itself, so any change the caller makes alters the player data.
	/// </summary>
	public List<Slot> GetAllSlot(string buildingInstanceId)
	{
		if(player.buildingInstances.ContainsKey(buildingInstanceId))
		    return  player.buildingInstances[buildingInstanceId].slots;
	
		return new List<Slot>();
	}

	/// <summary>
	/// A slot counts as finished when its openTime is before now. Cleared slots hold MaxValue (see
	/// ClearSlot), so they never qualify.
	/// </summary>
	public bool IsSomethingFinished(string buildInstanceId, out List<Slot> finishedSlots)
	{
		var dateTimeToday = DateTime.Now;
		finishedSlots = new List<Slot>();
		bool someSlotFinished = false;
		foreach (var item in PlayerManager.Instance.GetAllSlot(buildInstanceId))
		{
			if(item.openTime < dateTimeToday)
			{
				someSlotFinished = true;
				finishedSlots.Add(item);
			}
		}

		List<Slot> ordered = finishedSlots.OrderBy(x => x.openTime).ToList();
		return someSlotFinished;
	}
	
	/// <summary>
	/// Resets the slot to empty, then compacts a queue-type building's slots through
	/// EnsureLinealSlotsForProductionItems. forced is passed on so the new front item can restart
	/// its timer. The save runs even when the instance id is unknown.
	/// </summary>
	public void ClearSlot(string buildingInstanceId, int slotIndex, bool forced = false)
	{
		if(player.buildingInstances.ContainsKey(buildingInstanceId))
		{
			player.buildingInstances[buildingInstanceId].slots[slotIndex].item_id = null;
			player.buildingInstances[buildingInstanceId].slots[slotIndex].item_type = null;
			player.buildingInstances[buildingInstanceId].slots[slotIndex].openTime = DateTime.MaxValue;
			player.buildingInstances[buildingInstanceId].slots[slotIndex].isQueue = false;

			
		}
			// An unknown instance resolves to an empty building id, which matches no building, so
			// no compaction happens.
			Building b = Singleton<DAO>.Instance.data.Elements.Building.FirstOrDefault((Building x) => x.id == GetBuildingIdFromUUID(buildingInstanceId));
			if(b!=null)
			{
				if(b.queue_type == BuildingQueueTypes.QUEUE.ToString())
				{
					EnsureLinealSlotsForProductionItems(buildingInstanceId, forced);
				} 
			}
			SavePlayer();
		
	}
	/// <summary>
	/// Returns the occupied slots ordered by ready time, earliest first.
	/// </summary>
	public List<Slot> GetSlotToBeCompleted(string buildingInstanceId)
	{
		if(player.buildingInstances.ContainsKey(buildingInstanceId))
		  return player.buildingInstances[buildingInstanceId].slots.Where(x => x.item_id != null).OrderBy(x => x.openTime).ToList();
		
		return new List<Slot>();
		
	}

	
	/// <summary>
	/// Moves copies from stored to placed: the stored count drops by amountToAdd when it can, and
	/// the placed count always changes. Example: stored 1 and placed 2, adding 1, gives stored 0
	/// and placed 3. With stored 0, only placed rises.
	/// </summary>
	public void AddBuildingCount(string buildingId, int amountToAdd = 1)
	{
		if(!player.buildingPlacedCount.ContainsKey(buildingId)) 
		{
			player.buildingPlacedCount.Add(buildingId, 0);
		}
		AddBuildingStoredCount(buildingId, -amountToAdd);
		player.buildingPlacedCount[buildingId]+=amountToAdd;
		SavePlayer();
	}

	public int GetAmountOfThisBuildPlaced(string buildingId)
	{
		if(!player.buildingPlacedCount.ContainsKey(buildingId)) 
		{
		return 0;
		}
		return player.buildingPlacedCount[buildingId];
	}
	public void AddBuildingStoredCount(string buildingId, int amountToAdd = 1)
	{
		// A negative change is ignored when nothing is stored (a paid copy being placed), so stored
		// counts never go below zero.
		if(player.buildingStoredCount == null || !player.buildingStoredCount.ContainsKey(buildingId)) 
		{
			if(amountToAdd < 0) return;

			if(player.buildingStoredCount == null) player.buildingStoredCount = new Dictionary<string, int>();
			player.buildingStoredCount.Add(buildingId, 0);
		}
		if(player.buildingStoredCount[buildingId] + amountToAdd < 0) return;
		player.buildingStoredCount[buildingId]+=amountToAdd;
		SavePlayer();
	}

	public int GetAmountOfThisBuildStored(string buildingId)
	{
		if(player.buildingStoredCount == null || !player.buildingStoredCount.ContainsKey(buildingId))
		{
		return 0;
		}
		return player.buildingStoredCount[buildingId];
	}

	/// <summary>
	/// Passing -1 lowers the placed count by one and raises the stored count by one.
	/// </summary>
	public void ReturnBuildingAndStoreIt(string buildingId)
	{
		AddBuildingCount(buildingId, -1);
		
	}

	/// <summary>
	/// Each copy of the id in unlockedIds allows one placed building; two copies with one placed
	/// gives true.
	/// </summary>
	public bool IsBuildingBeAbleToBeBuilt(string buildingId)
	{
		return (GetUnlockedAmountForthis(buildingId) > GetAmountOfThisBuildPlaced(buildingId));
	}

	#endregion

	#region BuildingSlotManagement
	/// <summary>
	/// Walks the slots in list order and keeps the last occupied slot before the first empty one.
	/// The new item is ready that many seconds after that slot's openTime, or after now when the
	/// first slot is empty. Example: slots ready at 10:05 and 10:10, then an empty one, with
	/// seconds 60, gives 10:11. The instance must exist.
	/// </summary>
	public DateTime CalculateTimeForQueue(string buildingInstanceId, double seconds)
	{
		var dateTime = DateTime.Now;
		Slot itemSlot = null;
		foreach (var item in player.buildingInstances[buildingInstanceId].slots) 
		{
			if(item.item_id != null) 
			{
				itemSlot = item;
				continue;
			}
			if(item.item_id == null) 
			{
				{
					break;
				}

			}
			
		}
		if(itemSlot!=null)
		{
			dateTime = itemSlot.openTime;
		}
		return dateTime.AddSeconds(seconds);
	}
	/// <summary>
	/// Performs a stable partition: occupied slots keep their order at the front, empty slots
	/// follow, and slotIndex is renumbered to match positions. Example: [empty, X, Y] becomes [X,
	/// Y, empty] with indexes 0, 1, 2. The first slot is then taken out of the queue, so the list
	/// must hold at least one slot.
	/// </summary>
	public void EnsureLinealSlotsForProductionItems(string buildingInstanceId, bool forced)
	{
		
		if(player.buildingInstances.ContainsKey(buildingInstanceId))
		{
			var itemsToMove = player.buildingInstances[buildingInstanceId].slots.Where(x => x.item_id == null).ToList();
			player.buildingInstances[buildingInstanceId].slots.RemoveAll(x => x.item_id == null);
			player.buildingInstances[buildingInstanceId].slots.AddRange(itemsToMove);
			for(var i =0; i< player.buildingInstances[buildingInstanceId].slots.Count;i++)
			{
				player.buildingInstances[buildingInstanceId].slots[i].slotIndex = i;
			}
			
			player.buildingInstances[buildingInstanceId].slots[0].isQueue = false;
			// When forced, the front item's timer restarts from now. It uses the production time
			// of the item in this building whose currency_id equals the slot's item id; with no
			// match, the old openTime stays.
			if(forced)
			{

				var itemToProduce = Singleton<DAO>.Instance.data.Elements.Item.FirstOrDefault(x => x.currency_id == player.buildingInstances[buildingInstanceId].slots[0].item_id && x.building_id == GetBuildingIdFromUUID(buildingInstanceId));
				if(itemToProduce!=null)
				{
					player.buildingInstances[buildingInstanceId].slots[0].openTime = DateTime.Now.AddSeconds(itemToProduce.time_it_takes);
				}
			}
		}
	}
	/// <summary>
	/// Returns the slotIndex of the first open, empty slot in list order, or -1 when none is free.
	/// </summary>
	public int GetFirstFreeSlot(string buildingInstanceId)
	{
		int first = -1;
		foreach (var item in player.buildingInstances[buildingInstanceId].slots)
		{
			if(item.item_id == null && item.isAvailable)
			{
				first = item.slotIndex;
				break;
			}
		}
		return first;
	}
	/// <summary>
	/// An empty slot is ignored. Otherwise the slot's item id is appended to the capacity list and
	/// the slot is cleared, which may compact a queue building. Listeners then receive the live
	/// capacity list.
	/// </summary>
	public void MoveToCapacitySlot(string buildingInstanceId, int slotIndex, bool forced = false)
	{
		if(string.IsNullOrEmpty(player.buildingInstances[buildingInstanceId].slots[slotIndex].item_id)) return;
		player.buildingInstances[buildingInstanceId].capacitySlots.Add(player.buildingInstances[buildingInstanceId].slots[slotIndex].item_id);
		ClearSlot(buildingInstanceId,slotIndex, forced);
		if(OnCapacityBuildingChange!=null) OnCapacityBuildingChange(buildingInstanceId,player.buildingInstances[buildingInstanceId].capacitySlots);
	}
	/// <summary>
	/// Reports full one item early: with capacity_slots 4, three stored items already return true.
	/// The building must have an entry in the table.
	/// </summary>
	public bool CheckCapacitySlots(string buildingInstanceId)
	{
		Building b = Singleton<DAO>.Instance.data.Elements.Building.FirstOrDefault((Building x) => x.id == GetBuildingIdFromUUID(buildingInstanceId));
		return player.buildingInstances[buildingInstanceId].capacitySlots.Count >= b.capacity_slots-1;
	}
	public List<string> GetCapacitySlots(string buildingInstanceId)
	{
		return player.buildingInstances[buildingInstanceId].capacitySlots;
	}
	/// <summary>
	/// Hands out items first in, first out. An empty entry is discarded and null is returned. When
	/// storage for the item's currency is full, the item stays at the front, null is returned, and
	/// CheckIfStorageIsAvailable may raise OnStorageComplete.
	/// </summary>
	public string GetOneFromCapactitySlot(string buildingInstanceId)
	{
		if(player.buildingInstances[buildingInstanceId].capacitySlots.Count > 0)
		{
			var result =  player.buildingInstances[buildingInstanceId].capacitySlots.First();

			if(string.IsNullOrEmpty(result))
			{
				player.buildingInstances[buildingInstanceId].capacitySlots.RemoveAt(0);
				return null;
			}

			if(!CheckIfStorageIsAvailable(result))
			{
				return null;
			}
			player.buildingInstances[buildingInstanceId].capacitySlots.RemoveAt(0);
			return result;
		}
		return null;
	}

	#endregion

	#region MinigameMap
	public Dictionary<string, BuildingData> GetAllBuildingData()
	{
		return player.buildingInstances;
	}
	
	/// <summary>
	/// Makes the instance an unredeemed building finished at the given time; the change isn't saved
	/// here.
	/// </summary>
	public void UpdateBuildingConstructionTimeToShowAsGift(string instanceId, DateTime time)
	{
		if(player.buildingInstances.ContainsKey(instanceId))
		{
			player.buildingInstances[instanceId].whenItsConstructed = time;
			player.buildingInstances[instanceId].redeemed = false;
		}
	}

	public Vector3 GetCameraPosition()
	{
		return player.cameraPosition.GetPositionVector3();
	}

	public void SetCameraPosition(Vector3 position)
	{
		player.cameraPosition = new PositionData(position);
		SavePlayer();
	}

	/// <summary>
	/// When the reset time has passed or force is set, the next reset moves to local midnight of
	/// the following day and today's count returns to zero. Example: a call at 15:30 schedules
	/// 00:00 the next day. The lifetime count is never reset.
	/// </summary>
	public void EnsureDailySpins(bool force = false)
	{
		if(player.timeToResetDailySpin <= DateTime.Now || force)
		{
			var date = DateTime.Now.AddDays(1);
			player.timeToResetDailySpin = new DateTime(date.Year, date.Month, date.Day, 0,0,0);
			ResetDailySpins();
		}
	}
	public void AddDailySpinDoneToday()
	{
		player.dailySpinsDoneToday++;
		player.dailySpinsDoneInALifetime++;
		SavePlayer();
	}
	public int GetDailySpinsDoneToday()
	{
		return player.dailySpinsDoneToday;
	}
	public int GetDailySpinsDoneInALifetime()
	{
		return player.dailySpinsDoneInALifetime;
	}
	/// <summary>
	/// Doesn't save; the zero is written by the next SavePlayer call.
	/// </summary>
	public void ResetDailySpins()
	{
		player.dailySpinsDoneToday = 0;
	}
	public DateTime GetTimeToResetDailySpins()
	{
		return player.timeToResetDailySpin;
	}

	/// <summary>
	/// The result is negative once the reset time has passed.
	/// </summary>
	public double GetTotalSecondsToNextDailySpin()
	{
		return (GetTimeToResetDailySpins() - DateTime.Now).TotalSeconds;
	}

	#endregion

	#region MinigameBuilding
	public string GetCurrentFactory()
	{
		return player.currentFactory;
	}
	/// <summary>
	/// Builds the grid only when the current factory has an entry with no columns yet. Columns are
	/// keyed by pos_x, and each cell starts as an empty string. Insert needs pos_y to be at most
	/// the number of cells already in that column, so each column's rows must come from the grid
	/// table in order 0, 1, 2 and so on. Default buildings are placed afterwards, and the save runs
	/// in every case.
	/// </summary>
	public void InitGrid()
	{
		var factoryId = PlayerManager.Instance.GetCurrentFactory();
		if(player.factories.ContainsKey(factoryId))
		if(player.factories[factoryId].columnPositionAndContent.Count == 0)
		{
			var factory = Singleton<DAO>.Instance.data.Areas.Factory.FirstOrDefault(x => x.id == PlayerManager.Instance.GetCurrentFactory());
			// This return skips AddDefaultbuildings and the save.
			if(factory == null) {Debug.LogError("Error on initializing the grid"); return;}

			var factoryCells = Singleton<DAO>.Instance.data.Minigame.Grid.Where(x => x.factory_id == factory.id).ToList();

			foreach (var item in factoryCells)
			{
				if(!player.factories[factoryId].columnPositionAndContent.ContainsKey(item.pos_x))
					player.factories[factoryId].columnPositionAndContent.Add(item.pos_x, new List<string>(100));

				player.factories[factoryId].columnPositionAndContent[item.pos_x].Insert(item.pos_y,string.Empty);
			}
			AddDefaultbuildings();
		}
		SavePlayer();
	}

	void AddDefaultbuildings()
	{
		// The filter matches every entry of the current factory with non-empty middle, including
		// "b", which then matches no building or deco and is skipped.
		foreach (var gridElement in Singleton<DAO>.Instance.data.Minigame.Grid.Where(
			x => x.factory_id == player.currentFactory && (!string.IsNullOrEmpty(x.middle) || x.middle != "b")))
		{
				
			
				// An "n" cell is marked as terrain, and its value is then also looked up as a
				// building id and as a deco id.
				if(gridElement.middle == "n")
				{
					AddNonTrepassableTerrain(new Vector2(gridElement.pos_x, gridElement.pos_y), gridElement.middle);
				}
				
				var building = Singleton<DAO>.Instance.data.Elements.Building.FirstOrDefault(x => x.id == gridElement.middle);

				if(building!=null) 
				{
					// Passing placed false makes AddNewBuilding create a new building instance, so
					// the first cell holds the instance id.
					AddNewBuilding(gridElement.middle, CalculatePositionsForbuilding(building, new Vector2(gridElement.pos_x, gridElement.pos_y)), false);
					continue;
				}
				var deco = Singleton<DAO>.Instance.data.Elements.Deco.FirstOrDefault(x => x.id == gridElement.middle);

				if(deco!=null) 
				{
					List<Vector2> decoPosition = new List<Vector2>();
					decoPosition.Add(new Vector2(gridElement.pos_x, gridElement.pos_y));
					// Decorations pass placed true, so no instance is created and the deco id
					// itself is written to the cell.
					AddNewBuilding(gridElement.middle, decoPosition,true);
					continue;
				}
		}
	}
	/// <summary>
	/// Covers size_x by size_y cells from the table start position, growing right in x and down in
	/// y. Example: a 2 by 2 building at (5, 5) gives (5,5), (5,4), (6,5) and (6,4).
	/// </summary>
	private List<Vector2> CalculatePositionsForbuilding(Building building)
	{
		List<Vector2> result = new List<Vector2>();
		for(int i = 0; i < building.size_x; i++)
		{
			for(var j =0; j < building.size_y; j++)
			{
				result.Add(new Vector2(building.start_position_x + i, building.start_position_y- j));
			}
		}
		return result;
	}
	/// <summary>
	/// Uses the same layout as the overload above, anchored at the given position.
	/// </summary>
	private List<Vector2> CalculatePositionsForbuilding(Building building, Vector2 position)
	{
		List<Vector2> result = new List<Vector2>();
		for(int i = 0; i < building.size_x; i++)
		{
			for(var j =0; j < building.size_y; j++)
			{
				result.Add(new Vector2(position.x + i, position.y - j));
			}
		}
		return result;
	}
	/// <summary>
	/// The first position receives the building id, or, for placed false, a new instance id with
	/// its BuildingData and a raised placed count. Every later position receives "b", and each cell
	/// is also reported to GridController. Returns the id written to the first cell, or an empty
	/// string when positions is empty.
	/// </summary>
	public string AddNewBuilding(string buildingId, List<Vector2> positions, bool placed = true)
	{
		var firstPositionDone  = false;
		var result = string.Empty;
		foreach (var p in positions)
		{
			if(firstPositionDone)
			{
				buildingId = "b";
			}
			else
			{
				if(!placed)
				{
					result = GetUUIDForBuilding();
					player.buildingInstances.Add(result,GetDataForBuilding(buildingId));
					AddBuildingCount(buildingId,1);
					// Example: with 2 copies placed before, sameBuildingTypeCounter and
					// buildingCount both end up as 3.
					player.buildingInstances[result].buildingCount = player.buildingPlacedCount[buildingId];
					buildingId = result;
				}
				result = buildingId;
			}
			
			player.factories[player.currentFactory].columnPositionAndContent[(int)p.x][(int)p.y] = buildingId;
			Singleton<GridController>.Instance.UseSpace((int)p.x,(int)p.y);
			firstPositionDone = true;
		}
		SavePlayer();
		return result;
	}

	/// <summary>
	/// Only changes the cell; it is stored by the next SavePlayer call.
	/// </summary>
	public void AddNonTrepassableTerrain(Vector2 pos, string terrain)
	{
		player.factories[player.currentFactory].columnPositionAndContent[(int)pos.x][(int)pos.y] = terrain;
	}

	/// <summary>
	/// Creates as many slots as the building's slots value, with the first free_slots of them open.
	/// Returns null for an unknown building id.
	/// </summary>
	private BuildingData GetDataForBuilding(string buildingId)
	{		var building = Singleton<DAO>.Instance.data.Elements.Building.FirstOrDefault(x => x.id == buildingId);
			if(building == null) 
			{
				return null;
			}
			var b	= new BuildingData();
			b.building_id = building.id;
			b.slotsAvailable = building.slots;
			b.slotsOpened = building.free_slots;
			b.slots = new List<Slot>();
			for(var i =0; i < b.slotsAvailable; i++)
			{
				var s = new Slot();
				s.slotIndex = i;
				if(i<b.slotsOpened)
				{
					s.isAvailable = true;
				}
				b.slots.Add(s);
			}
			var amnt = GetAmountOfThisBuildPlaced(buildingId);
			// The building is ready at once when it has no construction time, or when it is a free
			// one (available 1) and none are placed yet. Otherwise it finishes constructionTime
			// seconds from now.
			if(building.constructionTime == 0 || (building.available == 1 && amnt == 0) )
			{
				b.redeemed = true;
			}
			else
			{
				b.whenItsConstructed = DateTime.Now.AddSeconds(building.constructionTime);
			}
			// Numbered from one: with no copies placed, the first copy gets 1.
			b.sameBuildingTypeCounter = amnt+1;
			
		return b;
	}
	/// <summary>
	/// Cells outside the grid are skipped; existing cells become empty and are freed in
	/// GridController.
	/// </summary>
	public void RemoveBuilding(List<Vector2> positions)
	{
		foreach (var p in positions)
		{
			if(PositionExists((int)p.x, (int)p.y))
			{
				player.factories[player.currentFactory].columnPositionAndContent[(int)p.x][(int)p.y] = string.Empty;
				Singleton<GridController>.Instance.FreeSpace((int)p.x,(int)p.y);
			}
		}
		SavePlayer();
	}

	public void AddFreeSpace(Vector2 position)
	{
		
		SavePlayer();
	}

	public FactoryData GetGridForFactory(string factory)
	{
		return player.factories[factory];
	}
	/// <summary>
	/// The column must exist and y must fall inside it. ElementAtOrDefault gives null past the end,
	/// while an empty string still counts as an existing cell.
	/// </summary>
	private bool PositionExists(int x, int y)
	{
		if(player.factories[player.currentFactory].columnPositionAndContent.ContainsKey(x) && player.factories[player.currentFactory].columnPositionAndContent[x].ElementAtOrDefault(y) != null)
		{
			return true;
		}
		return false;
	}

	/// <summary>
	/// Returns true when any position lies outside the grid or holds non-empty content other than
	/// buildingId. A cell holding exactly buildingId doesn't block.
	/// </summary>
	public bool IsSomethingOnTheTile(List<Vector2> positions, string buildingId)
	{
		var result = false;
		foreach (var pos in positions)
		{
			if(PositionExists((int)pos.x, (int)pos.y))
			{
				if(player.factories[player.currentFactory].columnPositionAndContent[(int)pos.x][(int)pos.y].Length >0 && player.factories[player.currentFactory].columnPositionAndContent[(int)pos.x][(int)pos.y] != buildingId)
				{
					result = true;
					break;
				}
			}
			else
			{
				result = true;
				break;
			}
		}
		return result;
	}

	public string GetBuildingIdFromUUID(string uuid)
	{
		if(player.buildingInstances.ContainsKey(uuid)) return player.buildingInstances[uuid].building_id;
		return string.Empty;
	}

	/// <summary>
	/// Increments the stored counter first, so the first id is "1"; the counter isn't saved here.
	/// </summary>
	public string GetUUIDForBuilding()
	{
		player.buildingsPlaced++;
		int result = player.buildingsPlaced;
		return result.ToString();
	}

	/// <summary>
	/// Unlike GetAmountOfThisBuildPlaced, an id that was never placed throws KeyNotFoundException
	/// here.
	/// </summary>
	public int GetBuildingPlacedCount(string buildingId)
	{
		return player.buildingPlacedCount[buildingId];
	}
	
	#endregion

	#region NPCStation

	/// <summary>
	/// Starts a new adventure for the house by raising the counter and picking a duration in
	/// seconds from min_time_took up to, but not including, max_time_took. It also sets a
	/// mid-journey message at a random moment before the return and draws rewards. The message
	/// table must contain at least one entry for npc_message_id.
	/// </summary>
	public void SetNewAdventureForNPCBuilding(string buildingId,NPCConfig config)
	{
		if(!player.npcConfig.ContainsKey(buildingId))
		{
			player.npcConfig.Add(buildingId, new NPCData());
		}
		player.npcConfig[buildingId].counter++;
		player.npcConfig[buildingId].totalTime = npcRandom.Next(config.min_time_took, config.max_time_took);
		player.npcConfig[buildingId].whenToOpen = DateTime.Now.AddSeconds(player.npcConfig[buildingId].totalTime);
		DateTime messageTime = DateTime.Now.AddSeconds(npcRandom.Next(0,(int)(player.npcConfig[buildingId].whenToOpen - DateTime.Now).TotalSeconds));
		
		//NPCMessage
		var messages = Singleton<DAO>.Instance.data.Minigame.NPCMessage.Where(x => x.id == config.npc_message_id).ToList();
		var message = messages[npcRandom.Next(0,messages.Count)];
		player.npcConfig[buildingId].messageMiddle = 
			new KeyValuePair<DateTime, string>(messageTime, message.message_middle);
		player.npcConfig[buildingId].messageOnArrival = message.message_arrival;

		//Rewards
		int amountOfReward = npcRandom.Next(config.min_amount_reward, config.max_amount_reward + 1);
		var prizes = new List<Reward>();
		// Every amount_to_op-th adventure draws from reward_op_id; with amount_to_op 3, that is
		// the 3rd, the 6th and so on.
		if(player.npcConfig[buildingId].counter % config.amount_to_op == 0)
		{
			// Prizes are appended to the existing list, which CollectNPCLoot empties.
			player.npcConfig[buildingId].prizes.AddRange(Singleton<RewardManager>.Instance.GetAmountOfRewards(config.reward_op_id,amountOfReward));
		}
		amountOfReward -= prizes.Count;
		if(amountOfReward > 0)
		{
			player.npcConfig[buildingId].prizes.AddRange(Singleton<RewardManager>.Instance.GetAmountOfRewards(config.reward_id,amountOfReward));
		}
		SavePlayer();
	}

	/// <summary>
	/// Only house buildings get a stored entry, created on first request; other types get a new
	/// NPCData that isn't stored.
	/// </summary>
	public NPCData GetNPCBuilding(Building building)
	{
		if(building == null) return null;
		var buildingId = building.id;
		if(building.type == BuildingType.HOUSE.ToString())
		{
			if(!player.npcConfig.ContainsKey(buildingId))
			{
				player.npcConfig.Add(buildingId, new NPCData());
			}
			return player.npcConfig[buildingId];
		}
		return new NPCData();
	}
	public List<Reward> GetNPCPrizes(string buildingId)
	{

		if(!player.npcConfig.ContainsKey(buildingId)) return new List<Reward>();
		return player.npcConfig[buildingId].prizes;
	}
	public void FinishNPCQuest(string buildingId)
	{
		if(!player.npcConfig.ContainsKey(buildingId)) return;
		// One second after MinValue is earlier than any real clock time, so the adventure counts
		// as returned.
		player.npcConfig[buildingId].whenToOpen = DateTime.MinValue.AddSeconds(1);
		SavePlayer();
	}
	/// <summary>
	/// Grants the prizes and resets the house, keeping only the counter so the amount_to_op cycle
	/// continues.
	/// </summary>
	public void CollectNPCLoot(string buildingId)
	{
		if(!player.npcConfig.ContainsKey(buildingId)) return;
		Singleton<RewardManager>.Instance.RewardPlayer(player.npcConfig[buildingId].prizes);
		var counter = player.npcConfig[buildingId].counter;
		player.npcConfig[buildingId] = new NPCData();
		player.npcConfig[buildingId].counter = counter;
		SavePlayer();
	}
	public Dictionary<string, NPCData> GetAllNPCHouses()
	{
		return player.npcConfig;
	}

	#endregion
}
