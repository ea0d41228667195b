using UnityEngine;
using System.Linq;
using UnityEngine.UI;
using System;
using System.Collections.Generic;
using Jalvinix.Common;

/// <summary>
/// One order card: either a cooldown timer for a finished or rejected order, or its requirements
/// and rewards.
/// </summary>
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
	/// Caps on cards shown; with fewer requirements than the cap, empty placeholders fill the rest.
	/// </summary>
	private const int maxDisplayableReqs = 1;
	private const int maxDisplayableRewards = 2;

	private Order selectedOrder;
	private OrderData selectedOrderData;

	private Action<OrderData, bool> onClearedOrder;

	public void Init(OrderData orderData, Action<OrderData, bool> _onClearedOrder) {
		Order order = Singleton<DAO>.Instance.data.Orders.Order.Where(x => x.id == orderData.orderId).FirstOrDefault();
		
		selectedOrder = order;
		selectedOrderData = orderData;
		onClearedOrder = _onClearedOrder;

		notAvailableYetContainer.SetActive(orderData.status != OrderStatus.IDLE);

		// A completed order waits secondsForNextOrderOnComplete, a rejected one
		// secondsForNextOrderOnReject, then reports cleared with true.
		if (orderData.status != OrderStatus.IDLE) {
			float trueTimeInSeconds = orderData.status == OrderStatus.COMPLETED ? order.secondsForNextOrderOnComplete : order.secondsForNextOrderOnReject;
			timerElement.StartCountdown(orderData.whenShouldDie, trueTimeInSeconds);
			// The handler is added on each Init without removal, so reusing a card adds another
			// callback.
			timerElement.OnTimerReachedZero += () => {
				Debug.Log("order reached zero!!!");
				onClearedOrder?.Invoke(orderData, true);
			};
			return;
		}

		List<OrderRequirement> requirements = Singleton<DAO>.Instance.data.Orders.OrderRequirement.Where(x => x.id == order.requirementsId).ToList();

		// Old children are removed first so repeated Init calls do not stack cards.
		Utils.RemoveAllChildren(requirementsContainer.transform);

		// Only display one requirement item
		for (int i = 0; i < maxDisplayableReqs; i++) {

			GameObject reqGO = AssetHelper.InstantiateAsset<GameObject>(requirementPrefab, requirementsContainer.transform);
			OrderRequirementItemController ctrll = reqGO.GetComponent<OrderRequirementItemController>();
			if (i < requirements.Count) {
				OrderRequirement req = requirements[i];
				ctrll.Init(req);
			} else {
				ctrll.Init(null);
			}
		}

		Utils.RemoveAllChildren(rewardsContainer.transform);

		Singleton<DAO>.Instance.data.Rewards.Reward.Where(x => x.rewardId == order.rewardsId).ForEach(
			(reward, index) => {
				// Rewards past the second are skipped, not shown.
				if (index >= maxDisplayableRewards) return;
				
				GameObject rewardGO = AssetHelper.InstantiateAsset<GameObject>(rewardPrefab, rewardsContainer.transform);
				OrderRewardItemController ctrll = rewardGO.GetComponent<OrderRewardItemController>();
				ctrll.Init(reward);
			}
		);

		// Toggle flips state, so it must run once per fresh card to show completion.
		if (Order.AreRequirementsFulfilled(selectedOrder)) {
			completedToggle.Toggle();
		}

		blinkingObject.enabled = Order.AreRequirementsFulfilled(selectedOrder);
	}

	public void OnRejectOrderTap() {
	}

	public void OnShipOrderTap() {
	}

	private void CompleteOrder() {
	}

	private void CompleteOrderForced() {
	}

	private void RemoveOrder(OrderData orderData, bool completed) {
	}

	public void OnForceGetNewOrder() {
	}
}
