/*
 * Runs the orders popup. It lists the player's current orders, shows the selected order's rewards
 * on an animated paper panel, and ships or rejects orders. Init rebuilds the whole list from
 * PlayerManager.RefreshCurrentOrders and is run again after each removal, rejection or forced
 * replacement. Shipping either completes at once or first opens a conversion window for the
 * missing currencies. Opening, shipping and closing send shipping-phase events to the main
 * building. A bubble over the main building counts fulfilled NEW orders, and an ad-granted boost
 * runs a countdown.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Jalvinix.Common;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class SimpleOrdersPopupController : PopupBaseController {

	#region Serialize Attributes
	
	[Header("Boosts things")]
	[SerializeField] GameObject TimerGO;
	[SerializeField] TimerBehaviour timer;
	[SerializeField] GameObject AdButtonGO;
	[SerializeField] BoostTypes BoostTypeForThisPopup;
	[SerializeField] GameObject background;
	[SerializeField] GameObject boostedBackground;

	[Header("Display values")]
	[SerializeField]
	private int maxDisplayableRewards = 2;

	[SerializeField]
	private int minDisplayableOrders = 4;

	[Header("Order Content")]
	[SerializeField] private GameObject ordersContainer;

	[SerializeField] private GameObject paperCanvas;
	[SerializeField] private Text orderNameText;
	[SerializeField] private Text orderDescriptionText;
	[SerializeField] private GameObject rewardsContainer;
	[SerializeField] private GameObject AdButton;

	[Header("Prefabs References")]
	[SerializeField] private GameObject orderItemPrefab;
	[SerializeField] private GameObject rewardPrefab;

	[SerializeField] public GameObject orderIconPrefab;

	[SerializeField] private InGameNotificationBubbleProxy inGameNotificationProxy;

	/// <summary>
	/// Captured once in Awake, so every paper animation returns to the authored size even if a
	/// tween was cut short.
	/// </summary>
	private Vector3 originalPaperScale;
	private List<OrderData> availableOrders = new List<OrderData>();
	/// <summary>
	/// Rebuilt by Init for the filled slots only. It is used to unselect every item and to
	/// highlight the chosen one.
	/// </summary>
	private Dictionary<OrderData, SimpleOrderItemController> simpleOrderItems = new Dictionary<OrderData, SimpleOrderItemController>();
	/// <summary>
	/// selectedOrder holds the order definition (requirements, rewards, texts). selectedOrderData
	/// holds the player's entry with its status.
	/// </summary>
	private Order selectedOrder = null;
	private OrderData selectedOrderData = null;
	/// <summary>
	/// Counts shipments during one opening of the popup. It is sent with BOXIDLE, picks BOXOUT or
	/// BOXCANCEL on close, and is then reset to 0.
	/// </summary>
	private int completedOrdersCounter = 0;
	/// <summary>
	/// Makes CompleteOrder return early while a completion is in progress. It is cleared at the end
	/// of CompleteOrder and in OnShippingConfirmEnd.
	/// </summary>
	private bool isCompletingOrder = false;
	private Building building;
	private string instanceId;

	#endregion

	#region Delegates

	// OrderSelected event Methods
	public delegate void OrderSelected(OrderData orderData);
	public event OrderSelected OnOrderSelected;

	// OrderCompleted event methods
	public delegate void OrderCompleted();
	/// <summary>
	/// Static, so listeners can subscribe without holding this popup instance.
	/// </summary>
	public static event OrderCompleted OnOrderCompleted;

	#endregion

	#region Lifecycle Methods

	private void Awake() {
		originalPaperScale = paperCanvas.transform.localScale;
	}

	/// <summary>
	/// Waits for GridController before subscribing and loading orders. OnDisable removes both
	/// handlers.
	/// </summary>
	private IEnumerator Start() {
		while (!GridController.Instance.IsReady()) {
			yield return null;
		}
		BuildingEventsManager.Instance.OnShippingConfirmEnd += OnShippingConfirmEnd;

		PlayerManager.Instance.OnChangeInGameCurrency += PlayerManager_Instance_OnChangeInGameCurrency;

		availableOrders = PlayerManager.Instance.RefreshCurrentOrders();

		CheckAmountOfFullfilledOrders();
	}

	private void FlyingCurrenciesEventsManager_Instance_OnCurrencyReachedDestination(string currencyId) {
		CheckAmountOfFullfilledOrders();
	}

	private void PlayerManager_Instance_OnChangeInGameCurrency(string currencyId, int oldAmount, int newAmount, bool newCurrency = false, Vector3? worldPositionChangeOrigin = default(Vector3?)) {
		CheckAmountOfFullfilledOrders();
	}

	/// <summary>
	/// Counts orders whose player status is NEW and whose definition reports isFullfilled. It does
	/// nothing while there is no main building. The bubble is then placed to follow the main
	/// building's asset position.
	/// </summary>
	private void CheckAmountOfFullfilledOrders() {
		if (BuildingManager.Instance.theMainBuilding == null) {
			return;
		}
		int counter = 0;
		foreach (var orderData in availableOrders) {
			if (orderData.status != OrderStatus.NEW) {
				continue;
			}

			var order = DAO.Instance.data.Orders.Order.FirstOrDefault(x => x.id == orderData.orderId);
			if (!order.isFullfilled){
				continue;
			}

			counter++;
		}

		inGameNotificationProxy.SetBubbleCounter(counter, WorldToCanvasHelper.GetUIFollowersContainer().transform, false);

		if(inGameNotificationProxy.inGameNotificationBubbleGO != null && BuildingManager.Instance.theMainBuilding != null) {
			inGameNotificationProxy.inGameNotificationBubbleGO.AddUniqueComponent<UIObjectFollowWorldObjectBehaviour>().Init(BuildingManager.Instance.theMainBuilding.assetContainer.transform.position);
		}
	}

	public void Init() {
		availableOrders = PlayerManager.Instance.RefreshCurrentOrders();
		// A selection kept from an earlier build is dropped if the refreshed list no longer holds
		// it.
		if (!availableOrders.Contains(selectedOrderData)) selectedOrderData = null;
		simpleOrderItems.Clear();
		Utils.RemoveAllChildren(ordersContainer.transform);

		int listCount = Mathf.Max(availableOrders.Count, minDisplayableOrders);
		bool selected = false;
		// Runs for the larger of the order count and minDisplayableOrders. Slots past the real
		// orders get InitEmpty and no entry in simpleOrderItems.
		for (int i = 0; i < listCount; i++) {
			OrderData currentData = null;
			if (i < availableOrders.Count) {
				currentData = availableOrders[i];
			}

			bool thisOrderSelected = false;
			// && binds tighter than ||, so only one slot is picked: the kept selection, or else
			// the first NEW order. For example, [A completed, B new, C new] with nothing selected
			// picks B.
			if (!selected) {
				if (selectedOrderData != null && selectedOrderData == currentData ||
					selectedOrderData == null && currentData != null && currentData.status == OrderStatus.NEW) {
					thisOrderSelected = true;
					selectedOrderData = currentData;
					selected = true;
				}
			}

			GameObject orderItemGO = AssetHelper.InstantiateAsset(orderItemPrefab, ordersContainer.transform, false);
			SimpleOrderItemController SimpleOrderController = orderItemGO.GetComponent<SimpleOrderItemController>();
			if (i >= availableOrders.Count) {
				SimpleOrderController.InitEmpty();
			} else {

				// currentData is declared inside the loop, so each item's callbacks capture their
				// own order. The callbacks are select, rebuild, force a replacement, and reject
				// with confirmation.
				SimpleOrderController.Init(currentData, thisOrderSelected,
					() => { DisplaySelectedOrderRewards(currentData); },
					() => { Init(); },
					() => { OnForceGetNewOrder(currentData); },
					orderToReject => RejectOrderWithConfirmation(orderToReject, orderItemGO),
					this
				);
			}
			if (currentData != null) {
				simpleOrderItems.Add(currentData, SimpleOrderController);
			}

		}
		if (selectedOrderData != null) {
			// forceSelection is needed here because the loop already stored this same order.
			// Without it, the early return in DisplaySelectedOrderRewards would skip drawing the
			// panel.
			DisplaySelectedOrderRewards(selectedOrderData, true);
		} else {
			paperCanvas.SetActive(false);
		}

		AdButton.GetComponent<Button>().interactable = AdManager.IsReadyToBeShown();

		// CheckBoost runs after the ad-readiness line and turns the ad button off while a boost is
		// running.
		CheckBoost();
		
	}

	/// <summary>
	/// Closes any open confirm dialog and clears every highlight. Passing null hides the paper
	/// instead of drawing.
	/// </summary>
	private void DisplaySelectedOrderRewards(OrderData _selectedOrderData, bool forceSelection = false) {

		if (selectedOrderData == _selectedOrderData && !forceSelection) {
			return;
		}

		PopupHelper.CloseSpeedUpPopup();

		foreach (var orderItem in simpleOrderItems) {
			orderItem.Value.UnselectOrder();
		}

		selectedOrderData = _selectedOrderData;
		if (selectedOrderData == null) {
			paperCanvas.SetActive(false);
			return;
		}
		simpleOrderItems[_selectedOrderData].DisplaySelection();

		// Update Selected Order: Not-Extracting due Requirements Calculations
		Order order = DAO.Instance.data.Orders.Order.Where(x => x.id == _selectedOrderData.orderId).FirstOrDefault();
		selectedOrder = order;

		//Fill Rewards
		Utils.RemoveAllChildren(rewardsContainer.transform);
		// The return only skips that reward, so indices at or above maxDisplayableRewards add
		// nothing.
		DAO.Instance.data.Rewards.Reward.Where(x => x.rewardId == order.rewardsId).ForEach((Reward reward, int index) => {
			if(index >= maxDisplayableRewards) {
				return;
			}
			GameObject itemGO = AssetHelper.InstantiateAsset(rewardPrefab, rewardsContainer.transform, false);
			OrderRewardItemController rewardController = itemGO.GetComponent<OrderRewardItemController>();
			rewardController.Init(reward, true);
		});

		if (orderNameText != null) {
			// Texts are set through LocalizeMe keys rather than literal strings.
			orderNameText.gameObject.AddUniqueComponent<LocalizeMe>().UpdateLocalizationKey(order.orderName);
		}
		if (orderDescriptionText != null) {
			orderDescriptionText.gameObject.AddUniqueComponent<LocalizeMe>().UpdateLocalizationKey(order.orderLore);
		}

		AnimatePaperShowingInfo();

		if (OnOrderSelected != null) {
			OnOrderSelected(selectedOrderData);
		}
	}

	/// <summary>
	/// Collapses the Y scale to 0, then tweens it back to the original height in 0.26 s with
	/// OutBack, which overshoots slightly before settling.
	/// </summary>
	public void AnimatePaperShowingInfo() {
		paperCanvas.SetActive(true);
		paperCanvas.transform.localScale = new Vector3(originalPaperScale.x, 0, originalPaperScale.z);
		paperCanvas.transform.DOScaleY(originalPaperScale.y, 0.26f).SetEase(Ease.OutBack);
	}

	#endregion

	#region Button Callbacks

	/// <summary>
	/// Only NEW orders can be rejected. The speed-up dialog serves as the confirmation: with no
	/// currency and a cost of -1 it shows no price. Its pointer goes to the tapped item, or to this
	/// popup when none is given.
	/// </summary>
	private void RejectOrderWithConfirmation(OrderData orderToReject, GameObject orderItemGO = null) {
		if (orderToReject.status != OrderStatus.NEW) {
			return;
		}

		PopupHelper.OpenSpeedUpPopup("popup_confirm_reject_order_title",
			"popup_confirm_reject_order_message",
			null,
			-1,
			"popup_confirm_reject_order_cta_text",
			"UI/UIIconRejectOrder",
			orderItemGO != null ? orderItemGO.transform.position : transform.position,
			() => {
				RemoveOrder(orderToReject, false);
				Init();
			},
			"popup_confirm_reject_order_button_bottom_text");

	}

	public void OnRejectOrderTap() {
		PopupHelper.CloseSpeedUpPopup();
		RejectOrderWithConfirmation(selectedOrderData);
	}

	/// <summary>
	/// Does nothing without a selected order or when its status is not NEW.
	/// </summary>
	public void OnShipOrderTap() {
		PopupHelper.CloseSpeedUpPopup();

		if (selectedOrder == null) {
			return;
		}
		if (selectedOrderData.status != OrderStatus.NEW) {
			return;
		}

		//If order have already been fulfilled => complete it
		if (!selectedOrder.isFullfilled) {
			//Call currency exchange window with correct values
			// Only the short requirements go to the window; CompleteOrder pays the others.
			Dictionary<string, int> orderRequirements = DAO.Instance.data.Orders.OrderRequirement.Where(x => x.id == selectedOrder.requirementsId && !PlayerManager.Instance.CheckIfEnoughCurrency(x.currencyId, x.amount)).ToDictionary(x => x.currencyId, x => x.amount);
			GameUtils.OpenConversionWindowWithConversionAndCurrencies(orderRequirements, () =>
			{
				CompleteOrder(true);
			});
			return;
		}
		CompleteOrder();
	}

	/// <summary>
	/// Returns this popup's boost definition only while that boost is running, and null otherwise.
	/// CompleteOrder passes the result to PlayerManager.
	/// </summary>
	private Boost ObtainBoost() {
		Boost boost = null;
		if (PlayerManager.Instance.IsBoostRunning(BoostTypeForThisPopup.ToString())) {
			boost = DAO.Instance.data.Minigame.Boost.FirstOrDefault(x=>x.id==BoostTypeForThisPopup.ToString());
		}
		return boost;
	}

	#endregion

	#region Order Completion

	/// <summary>
	/// The box intro replays only while the popup is visible. The completion guard is released
	/// either way.
	/// </summary>
	void OnShippingConfirmEnd() {
		if (this.IsVisible()) {
			ShowBoxIntroAnimation();
		}
		isCompletingOrder = false;
	}

	void ShowBoxIntroAnimation() {
		BuildingEventsManager.Instance.TriggerShippingEvent(MainBuildingPhase.BOXINTRO, 0);
	}

	private void CompleteOrder(bool forced = false) {
		if (isCompletingOrder) {
			return;
		}
		isCompletingOrder = true;

		// The ids and amounts are parallel lists: entry i of each describes the same requirement.
		List<string> consumedCurrencies = new List<string>();
		List<int> consumedAmounts = new List<int>();
		List<OrderRequirement> orderReqs = DAO.Instance.data.Orders.OrderRequirement.Where(x => x.id == selectedOrder.requirementsId).ToList();
		foreach (OrderRequirement orderReq in orderReqs) {
			consumedCurrencies.Add(orderReq.currencyId);
			consumedAmounts.Add(orderReq.amount);
		}

		BuildingManager.Instance.theMainBuilding.NotifyCurrencyConsumed(consumedCurrencies, consumedAmounts);

		// forced is true when the conversion window supplied the missing currencies. The main
		// building's origin position is used for flying currency.
		PlayerManager.Instance.CompleteOrder(selectedOrder, ObtainBoost(), forced, BuildingManager.Instance.GetOriginPositionForFlyingCurrency(BuildingManager.Instance.theMainBuilding.GetBuildingId()) );

		//Remove Order From Current Orders
		RemoveOrder(selectedOrderData, true);

		// completedOrdersCounter += 1 yields the new value, so the first shipment sends 1 and the
		// second sends 2.
		BuildingEventsManager.Instance.TriggerShippingEvent(MainBuildingPhase.BOXIDLE, completedOrdersCounter += 1);
		isCompletingOrder = false;

		if (OnOrderCompleted != null) {
			OnOrderCompleted();
		}

	}

	private void RemoveOrder(OrderData orderData, bool completed) {
		paperCanvas.SetActive(false);

		// Clearing the selection lets the following Init select the first NEW order.
		if (orderData == selectedOrderData) {
			selectedOrderData = null;
		}

		PlayerManager.Instance.UpdateOrderStatus(orderData.orderId, completed ? OrderStatus.COMPLETED : OrderStatus.REJECTED);

		Init();
	}

	public void OnForceGetNewOrder(OrderData orderToDiscard) {

		PlayerManager.Instance.ForceRemoveOrder(orderToDiscard);
		Init();
	}

	#endregion

	#region Popup Behaviour Callback

	/// <summary>
	/// The box intro plays before the list is built.
	/// </summary>
	public override void ShowPopup() {
		base.ShowPopup();
		ShowBoxIntroAnimation();
		Init();
	}

	public override void HidePopup() {
		base.HidePopup();
		PopupHelper.CloseSpeedUpPopup();
		ClosingPopup();
	}

	/// <summary>
	/// Closing work runs only when the toggle leaves the popup hidden.
	/// </summary>
	public override void ToggleVisibility() {
		base.ToggleVisibility();
		if (!IsVisible()) {
			ClosingPopup();
		}
	}

	/// <summary>
	/// BOXOUT is sent if anything shipped during this opening, otherwise BOXCANCEL. The origin
	/// handle is scaled back to one over 0.15 s.
	/// </summary>
	void ClosingPopup() {
		// Reset the mechanics
		PopupHelper.CloseSpeedUpPopup();
		if (completedOrdersCounter > 0) {
			BuildingEventsManager.Instance.TriggerShippingEvent(MainBuildingPhase.BOXOUT, 0);
		} else {
			BuildingEventsManager.Instance.TriggerShippingEvent(MainBuildingPhase.BOXCANCEL, 0);
		}
		BuildingFlyingCurrencyProxy originProxy = BuildingManager.Instance.GetOriginHandleProxyForFlyingCurrency(BuildingManager.Instance.theMainBuilding.GetBuildingId());
		if (originProxy != null) {
			originProxy.ScaleReferenceHandle(Vector3.one, 0.15f);
		}
		completedOrdersCounter = 0;
	}

	#endregion

	public void SetBuildingData(BuildingController bc, Building building, string instanceId) {
		this.building = building;
		this.instanceId = instanceId;
	}

	/// <summary>
	/// Each manager is checked before unsubscribing, so disabling works when a manager is already
	/// gone.
	/// </summary>
	private void OnDisable() {
		if (BuildingEventsManager.Instance) {
			BuildingEventsManager.Instance.OnShippingConfirmEnd -= OnShippingConfirmEnd;
		}

		if (PlayerManager.Instance != null) {
			PlayerManager.Instance.OnChangeInGameCurrency -= PlayerManager_Instance_OnChangeInGameCurrency;
		}
	}



	/// <summary>
	/// A boost end of DateTime.MinValue means no boost is running. In that case the timer and
	/// boosted background are hidden and the ad button follows ad readiness.
	/// </summary>
	public void CheckBoost() {
		DateTime boostEnd = PlayerManager.Instance.GetTimeWhenBoostEnd(BoostTypeForThisPopup.ToString());
		bool running = boostEnd != DateTime.MinValue;

		TimerGO.SetActive(running);
		AdButton.GetComponent<Button>().interactable = running ? false : AdManager.IsReadyToBeShown();
		boostedBackground.SetActive(running);

		if (boostEnd != DateTime.MinValue) {
			var boost = DAO.Instance.data.Minigame.Boost.FirstOrDefault(x=>x.id==BoostTypeForThisPopup.ToString());
			timer.StartCountdown(boostEnd, boost.availableFor);
			// Removing before adding keeps a single AdTimerDone subscription across repeated
			// calls.
			timer.OnTimerReachedZero -= AdTimerDone;
			timer.OnTimerReachedZero += AdTimerDone;
		}
	}

	public void ViewAdForBoost() {

		bool adWasReady = AdManager.IsReadyToBeShown();
		// On a successful ad, the end time is now plus availableFor seconds; for example, 300
		// means five minutes from now. The boost is stored, the countdown starts and the rewards
		// are redrawn. With no selection, the redraw hides the paper.
		AdManager.Instance.RewardWithAd((res) => {
			if (res) {
				boostedBackground.SetActive(true);

				var boost = DAO.Instance.data.Minigame.Boost.FirstOrDefault(x => x.id == BoostTypeForThisPopup.ToString());
				if (boost != null) {
					DateTime end = DateTime.Now.AddSeconds(boost.availableFor);
					PlayerManager.Instance.AddBoost(boost.id, end);
					TimerGO.SetActive(true);
					timer.StartCountdown(end, boost.availableFor);
					AdButton.GetComponent<Button>().interactable = false;
					timer.OnTimerReachedZero -= AdTimerDone;
					timer.OnTimerReachedZero += AdTimerDone;
					DisplaySelectedOrderRewards(selectedOrderData, true);
				}
			}
		});

	}

	/// <summary>
	/// Reverses the boost display: the timer stops and hides, the ad button is enabled again and
	/// the selected rewards are redrawn.
	/// </summary>
	private void AdTimerDone() {

		boostedBackground.SetActive(false);
		AdButton.GetComponent<Button>().interactable = true;
		TimerGO.SetActive(false);
		timer.StopTimer();

		DisplaySelectedOrderRewards(selectedOrderData, true);
	}
}
