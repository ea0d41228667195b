/*
 * Keeps the player's current delivery orders as order ids with a status and an expiry, and also
 * handles experience, levels and storage upgrades. Orders come from the order table when none are
 * stored, are replaced one at a time when rejected, and are topped up to the level's count after
 * expired ones are removed. Completing an order spends its requirements, grants its rewards and
 * counts toward COMPLETE_ORDER achievements. Experience is capped at the maximum level. Storage
 * capacity comes from the storage table's level entry and is compared with the sum of all
 * currencies that share that storage.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;
public partial class PlayerManager : Singleton<PlayerManager>
{
	public delegate void OrderShiped(Order order);
	public event OrderShiped OnOrderShiped;
	public delegate void OrderRejected(Order order);
	public event OrderRejected OnOrderRejected;

	#region Order Management 

	public List<OrderData> GetAndSaveCurrentOrders()
	{
		player.currentOrdersData = PeekCurrentOrders();
		SavePlayer();
		return player.currentOrdersData;
	}
	/// <summary>
	/// When no orders are stored, builds a new list from the orders for the player's level without
	/// storing it; GetAndSaveCurrentOrders stores it.
	/// </summary>
	public List<OrderData> PeekCurrentOrders()
	{
		var result = new List<OrderData>();

		if (player.currentOrdersData == null ||
			player.currentOrdersData.Count == 0)
		{
			result = CreateOrderDataFromOrders(Order.GetAvailableOrdersByPlayerLevel());
		}
		else
		{
			result = player.currentOrdersData;
		}
		return result;
	}

	/// <summary>
	/// Changes the status of an order
	/// </summary>
	/// <param name="orderStatus">The status of the order</param>
	public OrderData UpdateOrderStatus(string orderId, OrderStatus orderStatus)
	{
		if (player.currentOrdersData == null ||
			player.currentOrdersData.Count == 0)
			return null;
		OrderData result = null;
		// Only an entry whose status actually changes is updated. COMPLETED and REJECTED also set
		// an expiry from Order.GetSecondsToNextOrderByPlayerLevel, while other statuses keep the
		// old expiry. If several entries share the id, the last one changed is returned. The save
		// runs even when nothing changed.
		for (int i = 0; i < player.currentOrdersData.Count; i++)
		{
			if (orderId == player.currentOrdersData[i].orderId && player.currentOrdersData[i].status != orderStatus) 
			{
				result = player.currentOrdersData[i];
				result.status = orderStatus;
				if (orderStatus == OrderStatus.COMPLETED)
				{
					result.whenShouldDie = DateTime.Now.AddSeconds(Order.GetSecondsToNextOrderByPlayerLevel(true));
				}
				else if(orderStatus == OrderStatus.REJECTED)
				{
					result.whenShouldDie = DateTime.Now.AddSeconds(Order.GetSecondsToNextOrderByPlayerLevel(false));
				}
				player.currentOrdersData[i] = result;
			}
		}
		SavePlayer();
		return result;

	}

	/// <summary>
	/// The removed entry is replaced at the same index by one random order not already in the list,
	/// so the weighted picker must return at least one order. Listeners receive the table order
	/// that matches the removed id.
	/// </summary>
	public void ForceRemoveOrder(OrderData orderDataToRemove)
	{
		int index = player.currentOrdersData.IndexOf(orderDataToRemove);
		if (index != -1)
		{
			player.currentOrdersData.Remove(orderDataToRemove);

			List<Order> orderAlreadyInPlace = CreateOrdersFromOrderDataList(player.currentOrdersData);
			List<Order> orders = Order.GetRandomOrdersWeightedAndCapped(1, orderAlreadyInPlace);

			var result = CreateOrderDataFromOrders(orders);

			player.currentOrdersData.Insert(index, result[0]);

			if(OnOrderRejected != null)
				OnOrderRejected(Singleton<DAO>.Instance.data.Orders.Order.Where(x => x.id == orderDataToRemove.orderId).FirstOrDefault());

			SavePlayer();
		}
	}
	public List<OrderData> RefreshCurrentOrders()
	{
		// MinValue means no expiry is set, so only orders with a real expiry that has passed are
		// removed.
		player.currentOrdersData.RemoveAll(orderData => orderData.whenShouldDie != DateTime.MinValue && orderData.whenShouldDie <= DateTime.Now);

		int amountOfOrdersPerLvl = Order.GetAvailabeAmountOfOrders();

		// Fills up to the level's count: with 5 allowed and 3 left, 2 new orders are drawn,
		// avoiding those already in place.
		if (amountOfOrdersPerLvl > player.currentOrdersData.Count)
		{
			List<Order> ordersAlreadyInPlace = CreateOrdersFromOrderDataList(player.currentOrdersData);
			var amountOfNewOrdersInNeed = amountOfOrdersPerLvl - player.currentOrdersData.Count;
			List<Order> orders = new List<Order>();

				orders.AddRange(Order.GetRandomOrdersWeightedAndCapped(amountOfNewOrdersInNeed, ordersAlreadyInPlace));

			player.currentOrdersData.AddRange(CreateOrderDataFromOrders(orders));
		}
		return GetAndSaveCurrentOrders();
	}
	private List<OrderData> CreateOrderDataFromOrders(List<Order> orders)
	{
		List<OrderData> result = new List<OrderData>();
		foreach (var order in orders)
		{
			result.Add(new OrderData
			{
				orderId = order.id
			});
		}

		return result;
	}

	private List<Order> CreateOrdersFromOrderDataList(List<OrderData> orderDataList)
	{
		List<Order> result = new List<Order>();

		foreach (OrderData orderData in orderDataList)
		{
			// An unknown id adds null, keeping positions aligned with the input.
			result.Add(Singleton<DAO>.Instance.data.Orders.Order.Where(x => x.id == orderData.orderId).FirstOrDefault());
		}

		return result;
	}
	#endregion

	#region ManageCompleteOrder
	/// <summary>
	/// Refuses an unfulfilled order unless forced. Each requirement is spent on its own, and a
	/// failed spend doesn't stop the rest. The reward is then granted with the boost, and the
	/// COMPLETE_ORDER counter is raised, which can announce achievements.
	/// </summary>
	public bool CompleteOrder(Order selectedOrder, Boost boost = null, bool force = false, Vector3? worldPositionChangeOrigin = null)
	{
		if(!selectedOrder.isFullfilled && !force) return false;
		
		List<OrderRequirement> orderReqList = Singleton<DAO>.Instance.data.Orders.OrderRequirement.Where(x => x.id == selectedOrder.requirementsId).ToList();
		foreach (OrderRequirement currentRequirement in orderReqList)
		{
			PlayerManager.Instance.SpendInGameCurrency(currentRequirement.currencyId, currentRequirement.amount);
		}

		Singleton<RewardManager>.Instance.RewardPlayer(selectedOrder.rewardsId, boost, worldPositionChangeOrigin);
		AddActionCounter(ActionType.COMPLETE_ORDER);

		if (OnOrderShiped != null)
			OnOrderShiped(selectedOrder);

		return true;
	}

	#endregion

	#region Experience
	public delegate void ChangePlayerExperience(long newExperience, long deltaExperience, int level, bool didWeChangeOfLevel, Vector3? worldPositionChangeOrigin = null);
	public event ChangePlayerExperience OnChangePlayerExperience;

	public int GetPlayerLevel()
	{
		return player.level;
	}
	public long GetPlayerExperience() { return player.experience; }

	/// <summary>
	/// Does nothing at maximum level. Otherwise the new total is capped at the maximum level's
	/// requirement: 950 plus 100 with a cap of 1000 stores 1000.
	/// </summary>
	public void AddPlayerExperience(long amount, Vector3? worldPositionChangeOrigin = null)
	{
		if(PlayerLevel.IsPlayerLevelMax(player.experience)) return;
		var oldAmount =  player.experience;
		 player.experience += amount;
		 if(PlayerLevel.IsPlayerLevelMax(player.experience)) player.experience = PlayerLevel.GetMaxLevel().exp_required;
		// The level is recomputed only inside this branch, so it moves only while a listener is
		// subscribed. A new level unlocks its content, with its reward, and is reported to
		// analytics before listeners see the change.
		if(OnChangePlayerExperience!=null) 
		{
			bool newLvlReached = false;
			var playerLevel = PlayerLevel.GetPlayerLevelBasedOnExperience( player.experience);
			if(playerLevel != player.level)
			{
				player.level = playerLevel;
				newLvlReached = true;
				UnlockAllThingsForLevel(playerLevel);
				AnalyticsManager.NewLevelReached(player.level, GetInGameCurrencyAmount("GEM"), GetInGameCurrencyAmount("COIN"));
			}


			OnChangePlayerExperience(player.experience, player.experience - oldAmount, player.level, newLvlReached, worldPositionChangeOrigin);
		}
		SavePlayer();
	}
	
	#endregion

	#region Storage
	public delegate void StorageComplete(int storage, int actualAmount, string storageId);
	public delegate void StorageChange(int actual, int previous , string storageId);
	public event StorageComplete OnStorageComplete;
	public event StorageChange OnStorageChange;

	public bool CheckIfStorageIsAvailable(string currency)
	{
		var currencyObj = Singleton<DAO>.Instance.data.Parameters.Currency.FirstOrDefault(x => x.id == currency);
		if(currencyObj!=null)
		{
			return CheckIfStorageIsAvailable(currencyObj);
		}
		else
		{
			Debug.LogError("Probably there's a mistake, the currency " + currency + "doesn't exist!");
			return false;
		}
	
	}

	/// <summary>
	/// A currency without a storage_id is never limited. Otherwise the storage is full when the
	/// summed count reaches its configured amount: amount 50 with 50 stored gives false and raises
	/// OnStorageComplete.
	/// </summary>
	public bool CheckIfStorageIsAvailable(Currency currency)
	{
		if(!string.IsNullOrEmpty(currency.storage_id) ) 
		{
			if(player.storage.ContainsKey(currency.storage_id))
			{
				int value = GetStorageCount(currency.storage_id);
				var success = player.storage[currency.storage_id].storageConfig.amount > value;
				if(!success && OnStorageComplete!=null) OnStorageComplete( player.storage[currency.storage_id].amount, value, currency.storage_id);
				return success;
			}
			else
			{
				Debug.LogError("Weird, player doesn't have storage " + currency.storage_id+ "  but a currency is using it!");
				return false;
			}
		}
		return true;
	}
	/// <summary>
	/// Sums every currency assigned to the storage, so WOOD 10 and STONE 15 sharing one storage
	/// give 25. Returns -1 when no currency uses the storage.
	/// </summary>
	public int GetStorageCount(string storageId)
	{
		var currencies = Singleton<DAO>.Instance.data.Parameters.Currency.Where(x => x.storage_id == storageId).Select(x => x.id).ToList();
		if(currencies!= null && currencies.Count > 0)
			return player.inGameCurrency.Where(x => currencies.Contains(x.Key)).Sum(x => x.Value);
		return -1;
	}
	/// <summary>
	/// Adds level 1 of each storage the player lacks; storages already present keep their current
	/// level.
	/// </summary>
	public void AddMissingStorages()
	{
		 Singleton<DAO>.Instance.data.Minigame.Storage.Where(x => x.level == 1).ForEach((storage,index) =>
		 {
			 if(!player.storage.ContainsKey(storage.storage_id))
				player.storage.Add(storage.storage_id, new StorageData(storage));
		 });
		 SavePlayer();
	}

	/// <summary>
	/// Both this lookup and GetStorageLevel return -1 for a storage the player doesn't have.
	/// </summary>
	public int GetStorageCapacity(string storageId)
	{
		if(!player.storage.ContainsKey(storageId)) return -1;
		return player.storage[storageId].storageConfig.amount;
	}
	public int GetStorageLevel(string storageId)
	{
		if(player.storage.ContainsKey(storageId) && player.storage[storageId].storageConfig != null)
			return player.storage[storageId].storageConfig.level;
		return -1;
	}
	public void UpgradeStorageLevel(StorageType type)
	{
		UpgradeStorageLevel(type.ToString());
	}
	/// <summary>
	/// Looks up this storage's next level, and upgrades only when every required currency can be
	/// paid.
	/// </summary>
	public void UpgradeStorageLevel(string storageId)
	{
		if(!player.storage.ContainsKey(storageId)) return;
		var storage = Singleton<DAO>.Instance.data.Minigame.Storage.FirstOrDefault(x => x.storage_id == storageId && x.level == player.storage[storageId].storageConfig.level +1);
		if(storage!=null)
		{
			// Maps each required currency to its amount; ToDictionary throws if one requirement
			// set lists the same currency twice.
			var requires = Singleton<DAO>.Instance.data.Minigame.Required.Where(x => x.id == storage.required_id).ToDictionary(x => x.currency_id, x => x.amount);;
			if(TransactionSpendInGameCurrency(requires))
			{
				int oldValue = player.storage[storageId].storageConfig.amount;
				// Replacing the config raises capacity to the new level's amount. The event passes
				// the new value first, then the old.
				player.storage[storageId].storageConfig = storage;
				SavePlayer();
				int newValue = player.storage[storageId].storageConfig.amount;
				AnalyticsManager.StorageUpgraded(storageId, player.storage[storageId].storageConfig.level);
				if(OnStorageChange != null) OnStorageChange(newValue, oldValue, storageId);
			}
		}
	}

	#endregion
}
