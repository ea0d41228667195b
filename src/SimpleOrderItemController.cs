/*
 * Drives one slot in the orders popup. A slot can be empty, cooling down after its order was
 * completed or rejected, or showing an idle order's requirements. Init looks up the order
 * definition by id and stores the popup's callbacks, then either starts a countdown or builds the
 * requirement rows. The countdown, the select tap, the reject button and the paid speed-up only
 * report back through those callbacks. Only the idle path subscribes to currency changes, which
 * refresh the rows' amounts; OnDestroy removes that handler.
 */
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using System.Linq;
using Jalvinix.Common;

public class SimpleOrderItemController : MonoBehaviour {

	[SerializeField] private GameObject emptySlotImageGO;
	[SerializeField] private GameObject slotImageGO;
	[SerializeField] private GameObject requirementsContainer;
	[SerializeField] private GameObject completedGO;

	//Selected stuff
	[SerializeField] private GameObject selectedImagesContainer;
	[SerializeField] private GameObject rejectButtonGO;
	[SerializeField] private GameObject tapToSelectContainer;
	[SerializeField] private Color progressBarColor;
	[SerializeField] private BlinkingColorBehaviour blinkingObject;

	//Not available yet stuff
	[Header("Not available stuff")]
	[SerializeField] private GameObject notAvailableYetContainer;
	[SerializeField] private TimerBehaviour timerElement;

	//prefabs references
	[Header("Prefabs References")]
	[SerializeField] private GameObject requirementPrefab;

	/// <summary>
	/// Only this many requirement rows are built. With 1, only the first requirement is shown, and
	/// an order with no requirements gets one row initialized with null.
	/// </summary>
	private const int maxDisplayableReqs = 1;
	private OrderData selectedOrderData;
	private Order selectedOrder;
	private System.Action onSelected;
	private System.Action onTimerZero;
	private System.Action onForceNewOrder;
	private System.Action<OrderData> onRejectOrderTap;
	private Order order;
	private SimpleOrdersPopupController parentPopup;
	List<OrderRequirementItemController> orderRequirementItemControllers = new List<OrderRequirementItemController>();
	 
	/// <summary>
	/// Clearing the callbacks makes taps on an empty slot do nothing. SelectOrder returns early
	/// because selectedOrder is null. selectedOrderData keeps its previous value.
	/// </summary>
	public void InitEmpty() {
		selectedOrder = null;
		onSelected = null;
		onTimerZero = null;
		onForceNewOrder = null;
		onRejectOrderTap = null;

		slotImageGO.SetActive(false);
		emptySlotImageGO.SetActive(true);
	}

	public void Init(OrderData orderData, bool isSelected, System.Action _onSelected, System.Action _onTimerZero, System.Action _onForceNewOrder, System.Action<OrderData> _onRejectOrderTap, SimpleOrdersPopupController parent)
	{
		// FirstOrDefault yields null for an id that is not in the DAO data. The code below reads
		// order's fields without a check, so the id must exist.
		order = Singleton<DAO>.Instance.data.Orders.Order.Where(x => x.id == orderData.orderId).FirstOrDefault();
		selectedOrderData = orderData;
		selectedOrder = order;
		
		onSelected = _onSelected;
		onTimerZero = _onTimerZero;
		onForceNewOrder = _onForceNewOrder;
		onRejectOrderTap = _onRejectOrderTap;
		parentPopup = parent;

		// UnselectOrder reads selectedOrderData.status, which is why selectedOrderData is assigned
		// above before this call.
		if(isSelected) DisplaySelection();
		else UnselectOrder();

		slotImageGO.SetActive(true);
		emptySlotImageGO.SetActive(false);
		
		notAvailableYetContainer.SetActive(orderData.status != OrderStatus.IDLE);
		if (orderData.status != OrderStatus.IDLE) {

			// COMPLETED orders wait secondsForNextOrderOnComplete, and any other non-idle status
			// waits secondsForNextOrderOnReject. The timer gets the end time whenShouldDie
			// together with this total.
			float totalDuration = orderData.status == OrderStatus.COMPLETED ? order.secondsForNextOrderOnComplete : order.secondsForNextOrderOnReject;
			timerElement.StartCountdown(orderData.whenShouldDie, totalDuration);
			// Removing before adding keeps a single handler when Init runs more than once on the
			// same slot.
			timerElement.OnTimerReachedZero -= TimerElement_OnTimerReachedZero;
			timerElement.OnTimerReachedZero += TimerElement_OnTimerReachedZero;
			// Returning here skips the currency subscription at the end, so cooling-down slots
			// don't react to currency changes.
			return;
		} else {
			List<OrderRequirement> requirements = Singleton<DAO>.Instance.data.Orders.OrderRequirement.Where(x => x.id == order.requirementsId).ToList();
			// The controller list and the container's children are cleared together, so after a
			// re-Init the list matches the rows on screen.
			orderRequirementItemControllers.Clear();

			Utils.RemoveAllChildren(requirementsContainer.transform);
			for (int i = 0; i < maxDisplayableReqs; i++) {
				GameObject requirementGO = AssetHelper.InstantiateAsset<GameObject>(requirementPrefab, requirementsContainer.transform);
				OrderRequirementItemController requirementController = requirementGO.GetComponent<OrderRequirementItemController>();
				orderRequirementItemControllers.Add(requirementController);

				if (i < requirements.Count) {
					OrderRequirement req = requirements[i];
					requirementController.Init(req, progressBarColor);
				} else {
					requirementController.Init(null);
				}
			}

			// The completed marker and the optional blink both follow whether the order's
			// requirements are already met.
			completedGO.SetActive(Order.AreRequirementsFulfilled(selectedOrder));
			if(blinkingObject != null) blinkingObject.enabled = Order.AreRequirementsFulfilled(selectedOrder);
		}

		// Same remove-then-add pattern as the timer handler, so repeated Init calls keep one
		// subscription.
		Singleton<PlayerManager>.Instance.OnChangeInGameCurrency -= PlayerManager_Instance_OnChangeInGameCurrency;
		Singleton<PlayerManager>.Instance.OnChangeInGameCurrency += PlayerManager_Instance_OnChangeInGameCurrency;
	}
	
	void TimerElement_OnTimerReachedZero() {
		if(onTimerZero != null) onTimerZero();
	}

	void PlayerManager_Instance_OnChangeInGameCurrency (string currencyId, int oldAmount, int newAmount, bool newCurrency= false,  Vector3? worldPositionOrigin = null)
	{

		// Only rows whose currency id matches the changed currency get the new total. For example,
		// a change of currency X to 120 updates rows for X and leaves the others as they are.
		foreach (OrderRequirementItemController item in orderRequirementItemControllers) {
			if (item.curr.id == currencyId) {
				item.UpdateCurrencyAmount(newAmount);
			}
		}
	}

	public void SelectOrder() {

		// Only a loaded, idle order can be selected. This method doesn't change the slot's look
		// itself; it only invokes onSelected.
		if(selectedOrder == null) return;

		if (selectedOrderData == null || selectedOrderData.status != OrderStatus.IDLE) return;
		if (onSelected != null) onSelected();
	}

	public void DisplaySelection() {
		selectedImagesContainer.SetActive(true);
		rejectButtonGO.SetActive(true);
		tapToSelectContainer.SetActive(false);
	}

	public void UnselectOrder() {
		selectedImagesContainer.SetActive(false);
		rejectButtonGO.SetActive(false);
		// The tap-to-select hint shows only for idle orders.
		tapToSelectContainer.SetActive(selectedOrderData.status==OrderStatus.IDLE);
	}

	public void OnForceNewOrderTap() {
		// Prices the countdown's remaining seconds in currency through SpeedUpManager. An empty
		// key means no price was found, and no popup opens.
		var cost = Singleton<SpeedUpManager>.Instance.GetPairCurrencyCost(timerElement.remainingTimeSpan.TotalSeconds, "CURRENCY");
		if(cost.Key == string.Empty)
			return;

		Currency curr = Singleton<DAO>.Instance.data.Parameters.Currency.Where(x => x.id == cost.Key).FirstOrDefault();
		int currencyCost = cost.Value;

		// The lambda runs later, when the speed-up popup's confirm button is pressed.
		PopupHelper.OpenSpeedUpPopup("order_speed_up_action_title", "order_speed_up_action_description", curr, currencyCost ,"order_speed_up_button_get_new_order_cta_text", parentPopup.orderIconPrefab, transform.position, () => {

			bool success = Singleton<PlayerManager>.Instance.SpendInGameCurrency(order.accelerates_with_currency, currencyCost);
			// If spending fails, the store opens and the countdown keeps running.
			if(!success) {
				Utils.OpenStore();
				return;
			}

			// The timer is finished before the popup closes and before onForceNewOrder fires.
			timerElement.ForceFinish();

			PopupHelper.CloseSpeedUpPopup();
			if(onForceNewOrder != null) onForceNewOrder();
		});		
	}

	public void OnRejectOrderTap() {
		if(onRejectOrderTap!=null) onRejectOrderTap(selectedOrderData);
	}

	void OnDestroy() {
		// Guards against the PlayerManager singleton already being gone during teardown.
		if (Singleton<PlayerManager>.Instance != null)
		{
			Singleton<PlayerManager>.Instance.OnChangeInGameCurrency -= PlayerManager_Instance_OnChangeInGameCurrency;
		}
	}
}
