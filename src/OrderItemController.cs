/*
 * Renders one order card and handles its buttons. An order that is not IDLE shows a cooldown timer
 * with the price to skip it, and when the cooldown expires it reports the order through
 * onClearedOrder with true. An IDLE order shows one requirement and up to two rewards, and it
 * blinks when its requirements are met. Shipping, rejecting or skipping the cooldown updates the
 * order in PlayerManager and then calls onClearedOrder.
 */
using UnityEngine;
using System.Linq;
using UnityEngine.UI;
using System;
using System.Collections.Generic;
using Jalvinix.Common;

public class OrderItemController : MonoBehaviour {

	[SerializeField]
	private GameObject requirementsContainer;
	[SerializeField]
	private GameObject rewardsContainer;
	[SerializeField]
	private ToggleChildGameObjectBehaviour completedToggle;
	[SerializeField]
	private BlinkingColorBehaviour blinkingObject;

	[Header("Not available stuff")]
	[SerializeField]
	private GameObject notAvailableYetContainer;
	[SerializeField]
	private TimerBehaviour timerElement;
	[SerializeField]
	private Text unlockOrderPrice;

	[Header("Prefabs References")]
	[SerializeField]
	private GameObject requirementPrefab;
	[SerializeField]
	private GameObject rewardPrefab;

	/// <summary>
	/// One requirement card is always built, empty if the order has none, and at most two reward
	/// cards.
	/// </summary>
	private const int maxDisplayableReqs = 1;
	private const int maxDisplayableRewards = 2;

	private Order selectedOrder;
	private OrderData selectedOrderData;

	/// <summary>
	/// Receives the order data and a completed flag: true for completion and cooldown expiry, false
	/// for rejection and a paid skip.
	/// </summary>
	private Action<OrderData, bool> onClearedOrder;

	public void Init(OrderData orderData, Action<OrderData, bool> _onClearedOrder) {
		Order order = Singleton<DAO>.Instance.data.Orders.Order.Where(x => x.id == orderData.orderId).FirstOrDefault();
		
		selectedOrder = order;
		selectedOrderData = orderData;
		onClearedOrder = _onClearedOrder;

		notAvailableYetContainer.SetActive(orderData.status != OrderStatus.IDLE);

		if (orderData.status != OrderStatus.IDLE) {
			// COMPLETED orders use secondsForNextOrderOnComplete; any other non-IDLE status uses
			// the reject duration.
			float totalDuration = orderData.status == OrderStatus.COMPLETED ? order.secondsForNextOrderOnComplete : order.secondsForNextOrderOnReject;
			timerElement.StartCountdown(orderData.whenShouldDie, totalDuration);
			// The skip price is computed from the time left at Init; OnForceGetNewOrder computes
			// it again when tapped.
			unlockOrderPrice.text = Singleton<SpeedUpManager>.Instance.GetCost(timerElement.remainingTimeSpan.TotalSeconds, "CURRENCY").ToString();
			timerElement.OnTimerReachedZero += () => {
				Debug.Log("order reached zero!!!");
				onClearedOrder?.Invoke(orderData, true);
			};
			// Cards still cooling down build no requirement or reward cards.
			return;
		}

		List<OrderRequirement> requirements = Singleton<DAO>.Instance.data.Orders.OrderRequirement.Where(x => x.id == order.requirementsId).ToList();

		// Old children are removed before rebuilding, so Init can run again on the same card.
		Utils.RemoveAllChildren(requirementsContainer.transform);

		// Only display one requirement item
		for (int i = 0; i < maxDisplayableReqs; i++) {

			GameObject reqGO = AssetHelper.InstantiateAsset<GameObject>(requirementPrefab, requirementsContainer.transform);
			OrderRequirementItemController requirementController = reqGO.GetComponent<OrderRequirementItemController>();
			// A missing requirement gets a null Init, which hides that card's contents.
			if (i < requirements.Count) {
				OrderRequirement req = requirements[i];
				requirementController.Init(req);
			} else {
				requirementController.Init(null);
			}
		}

		Utils.RemoveAllChildren(rewardsContainer.transform);

		// The indexed ForEach skips indexes from maxDisplayableRewards on, so with three matching
		// rewards only indexes 0 and 1 get cards.
		Singleton<DAO>.Instance.data.Rewards.Reward.Where(x => x.rewardId == order.rewardsId).ForEach(
			(reward, index) => {
				if (index >= maxDisplayableRewards) return;
				
				GameObject rewardGO = AssetHelper.InstantiateAsset<GameObject>(rewardPrefab, rewardsContainer.transform);
				OrderRewardItemController rewardController = rewardGO.GetComponent<OrderRewardItemController>();
				rewardController.Init(reward);
			}
		);

		// A fulfilled order flips the completed toggle and blinks; otherwise blinking is turned
		// off.
		if (Order.AreRequirementsFulfilled(selectedOrder)) {
			completedToggle.Toggle();
		}

		blinkingObject.enabled = Order.AreRequirementsFulfilled(selectedOrder);
	}

	/// <summary>
	/// Only IDLE orders can be rejected; confirming records REJECTED and reports completed false.
	/// </summary>
	public void OnRejectOrderTap() {
		if (selectedOrderData.status != OrderStatus.IDLE) return;

		PopupHelper.OpenSpeedUpPopup("popup_confirm_reject_order_title", "popup_confirm_reject_order_message", null, -1,
			"popup_confirm_reject_order_cta_text", "UI/UIIconRejectOrder", transform.position,
			() => RemoveOrder(selectedOrderData, false), "popup_confirm_reject_order_button_bottom_text");
	}

	public void OnShipOrderTap() {
		if (selectedOrderData.status != OrderStatus.IDLE) return;

		// isFullfilled chooses between a plain completion and one that first converts the missing
		// currencies.
		if (selectedOrder.isFullfilled) CompleteOrder();
		else CompleteOrderForced();
	}

	private void CompleteOrder() {
		Singleton<PlayerManager>.Instance.CompleteOrder(selectedOrder, ObtainBoost());
		RemoveOrder(selectedOrderData, true);
	}

	// The short requirements are paid with gems in the conversion window, the others when the order ships.
	private void CompleteOrderForced() {
		// Only requirements the player lacks enough of are included, keyed by currency id with the
		// required amount; ToDictionary throws if two of them share a currency id.
		Dictionary<string, int> requirements = Singleton<DAO>.Instance.data.Orders.OrderRequirement.Where(x => x.id == selectedOrder.requirementsId && !Singleton<PlayerManager>.Instance.CheckIfEnoughCurrency(x.currencyId, x.amount)).ToDictionary(x => x.currencyId, x => x.amount);
		GameUtils.OpenConversionWindowWithConversionAndCurrencies(requirements, () => {
			Singleton<PlayerManager>.Instance.CompleteOrder(selectedOrder, ObtainBoost(), true);
			RemoveOrder(selectedOrderData, true);
		});
	}

	// The ad boost the reward cards show is the one the rewards get.
	private Boost ObtainBoost() {
		// With no ad boost running, the order completes with a null boost.
		if (!Singleton<PlayerManager>.Instance.IsBoostRunning(BoostTypes.AD_ORDER_BOOST.ToString())) return null;
		return Singleton<DAO>.Instance.data.Minigame.Boost.FirstOrDefault(x => x.id == BoostTypes.AD_ORDER_BOOST.ToString());
	}

	/// <summary>
	/// Records the final status in PlayerManager before notifying the listener.
	/// </summary>
	private void RemoveOrder(OrderData orderData, bool completed) {
		Singleton<PlayerManager>.Instance.UpdateOrderStatus(orderData.orderId, completed ? OrderStatus.COMPLETED : OrderStatus.REJECTED);
		onClearedOrder?.Invoke(orderData, completed);
	}

	// Skips the cooldown for the gem price of the time left, and a new order takes this card's place.
	public void OnForceGetNewOrder() {
		// The price comes from the time left now, and the label is refreshed to match. Payment
		// uses the order's accelerates_with_currency, and a failed spend opens the store. On
		// success the order is force-removed and reported with completed false.
		int cost = Singleton<SpeedUpManager>.Instance.GetCost(timerElement.remainingTimeSpan.TotalSeconds, "CURRENCY");
		unlockOrderPrice.text = cost.ToString();
		Currency curr = Singleton<DAO>.Instance.data.Parameters.Currency.FirstOrDefault(x => x.id == selectedOrder.accelerates_with_currency);
		PopupHelper.OpenSpeedUpPopup("order_speed_up_action_title", "order_speed_up_action_description", curr, cost, "order_speed_up_button_get_new_order_cta_text", string.Empty, transform.position, () => {
			if (!Singleton<PlayerManager>.Instance.SpendInGameCurrency(selectedOrder.accelerates_with_currency, cost)) {
				Utils.OpenStore();
				return;
			}
			Singleton<PlayerManager>.Instance.ForceRemoveOrder(selectedOrderData);
			onClearedOrder?.Invoke(selectedOrderData, false);
		});
	}
}
