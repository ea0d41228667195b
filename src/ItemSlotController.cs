/*
 * Drives one production slot of a building inside the incubator popup. Init sets the slot's
 * background, lock and item bubble from the saved Slot, then subscribes to the slot's
 * TimerBehaviour and to the static item drop-off event. A drop-off on this slot index, or a slot
 * that already holds an item at Init, shows the item icon and then either a waiting marker or a
 * countdown. When the countdown ends, PlayerManager moves the item to a capacity slot and the slot
 * is reset; taps collect the item, pay to speed it up, or pay to unlock the slot. The handlers
 * read the fields Init stores, so Init must run first.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Linq;
using System.Collections.Generic;
using DG.Tweening;
using Jalvinix.Common;

public class ItemSlotController : MonoBehaviour
{

	[SerializeField]
	private GameObject PayWithGemsButton;
	[SerializeField]
	private GameObject Locked;
	[SerializeField]
	private GameObject NotificationIcon;
	[SerializeField]
	private GameObject SparkContainer;
	[SerializeField]
	private GameObject toyContainer;

	[Header("Timer stuff")]
	[SerializeField]
	private GameObject BarWithTimer;
	[SerializeField]
	private UnityEngine.UI.Text timerText;
	[SerializeField]
	private UnityEngine.UI.Slider timerSlider;

	[SerializeField]
	private GameObject TapToCollectGO;
	[SerializeField]
	private Animator iconBubbleAnimator;
	[SerializeField]
	private GameObject waiting;
	[SerializeField]
	private GameObject speedUpContainer;
	[SerializeField]
	private CanvasGroup slotArtGroup;
	[SerializeField]
	private GameObject NormalBackground;
	[SerializeField]
	private GameObject CueBackground;

	/// <summary>
	/// Slot state passed to Init, read by the tap handlers and ResetSlot; ShowWhatSlotIsMaking
	/// reloads its own copy from PlayerManager instead.
	/// </summary>
	private Slot slot;
	/// <summary>
	/// Position of this slot in the building, matched against drop-off events and passed to
	/// PlayerManager and the building; ResetSlot clears the PlayerManager slot by slot.slotIndex
	/// instead.
	/// </summary>
	private int slotIndex;
	private string buildingInstanceId;
	/// <summary>
	/// Taken from this GameObject in Init; its zero event ends production for the slot.
	/// </summary>
	private TimerBehaviour timer;
	private BuildingController buildingController;
	private IncubatorPopupController incubator;

	/// <summary>
	/// Each call subscribes to the timer's zero event and the static drop-off event; OnDisable is
	/// where both are removed.
	/// </summary>
	public void Init(Slot slot, string buildingInstanceId, int slotIndex, BuildingController buildingController, IncubatorPopupController incubator) {
		this.incubator = incubator;
		NormalBackground.SetActive(true);
		CueBackground.SetActive(false);
		// Queue-type buildings swap to the cue background; the comparison is against the enum name
		// as a string.
		if (buildingController.building.queue_type == BuildingQueueTypes.QUEUE.ToString()){
			NormalBackground.SetActive(false);
			CueBackground.SetActive(true);
		}

		this.slot = slot;
		this.buildingInstanceId = buildingInstanceId;
		this.buildingController = buildingController;
		this.slotIndex = slotIndex;

		timer = GetComponent<TimerBehaviour>();
		timer.OnTimerReachedZero += Timer_OnTimerReachedZero;

		// A locked slot shows the lock and hides the speed-up button.
		Locked.SetActive(!slot.isAvailable);

		speedUpContainer.SetActive(slot.isAvailable);
		iconBubbleAnimator.gameObject.SetActive(slot.item_id != null);

		// A slot that already has an item id is restored without the entry animation.
		if (slot.item_id != null) {
			ShowWhatSlotIsMaking(false);
		}

		// The static event carries a slot index, and the handler ignores indexes other than this
		// slot's.
		ItemDropOffAreaController.OnItemDropOff += ItemDropOffAreaController_OnItemDropOff;
	}

	void ItemDropOffAreaController_OnItemDropOff(int slot) {
		if (slot == slotIndex) {
			ShowWhatSlotIsMaking(true);
		}
	}

	/// <summary>
	/// Removes both subscriptions made in Init, so a disabled slot no longer reacts to the timer or
	/// to drop-offs.
	/// </summary>
	void OnDisable() {
		timer.OnTimerReachedZero -= Timer_OnTimerReachedZero;
		ItemDropOffAreaController.OnItemDropOff -= ItemDropOffAreaController_OnItemDropOff;
	}

	/// <summary>
	/// Runs when the countdown ends. The speed-up popup closes because nothing is left to speed up,
	/// and the item moves from this slot into the building's capacity slot. The incubator popup
	/// hides when CheckCapacitySlots returns true, and then the slot is reset without forcing.
	/// </summary>
	private void Timer_OnTimerReachedZero() {
		speedUpContainer.SetActive(false);
		PopupHelper.CloseSpeedUpPopup();
		Singleton<PlayerManager>.Instance.MoveToCapacitySlot(buildingInstanceId, slotIndex);

		if (Singleton<PlayerManager>.Instance.CheckCapacitySlots(buildingInstanceId)){
			incubator.HidePopup();
		}
		ResetSlot();
	}

	/// <summary>
	/// Shows the item being produced: refreshes the incubator's accelerate label, reloads the slot
	/// from PlayerManager, finds the matching Item by building id and currency, and dims the slot
	/// art to half alpha with a shake.
	/// </summary>
	private void ShowWhatSlotIsMaking(bool showEntryAnim = false) {
		incubator.CheckAccelerateLabel(this.slot);

		Slot slot = Singleton<PlayerManager>.Instance.GetSlot(buildingInstanceId, slotIndex);
		// The lambda tests slot for null, so the query yields null instead of reading a missing
		// slot; the building id comes from resolving the instance UUID.
		Item item = Singleton<DAO>.Instance.data.Elements.Item.FirstOrDefault(x => slot != null && x.building_id == Singleton<PlayerManager>.Instance.GetBuildingIdFromUUID(buildingInstanceId) && x.currency_id == slot.item_id);

		if (slot != null) {
			slotArtGroup.alpha = 0.5f;
			slotArtGroup.transform.DOShakeScale(0.2f, 0.5f, 10, 90, true);
			// The currency whose id is the slot's item id supplies the UI asset placed in the toy
			// container.
			Currency currency = Singleton<DAO>.Instance.data.Parameters.Currency.FirstOrDefault(x => x.id == slot.item_id);
			AssetHelper.InstantiateAsset(currency.asset_ui, toyContainer.transform);

			iconBubbleAnimator.gameObject.SetActive(true);
			speedUpContainer.SetActive(true);
			// The entry animation plays only for a fresh drop-off, not when Init restores a slot.
			if (showEntryAnim) {
				iconBubbleAnimator.Play("BubbleEntryAnim");
			}

			// In a queue, entries after index 0 show the waiting marker and get no countdown.
			if (slot.isQueue && slot.slotIndex > 0) { //because it should be running already at index 0
				waiting.SetActive(true);
			} else {
				if (timer != null) {
					// The text and slider are handed to the timer before starting, so the
					// countdown draws into this slot's bar.
					timer.countdownText = timerText;
					timer.timerFillingSlider = timerSlider;

					// The countdown is set from the slot's open time and the item's time_it_takes.
					timer.StartCountdown(slot.openTime, item.time_it_takes);
					BarWithTimer.SetActive(true);
				}
			}
		}
	}

	public void TapToCollect() {
		// We have the item type and the building type, looks for the item and gives 1 to users inventory
		Item item = Singleton<DAO>.Instance.data.Elements.Item.FirstOrDefault(x => x.building_id == buildingController.building.id && x.currency_id == slot.item_id);
		// With no matching Item nothing is given, but the slot is still reset; a full storage
		// returns before the reset, so the item stays in the slot.
		if (item != null) {
			if (Singleton<PlayerManager>.Instance.CheckIfStorageIsAvailable(item.currency_id)) { // If storage is available
				Singleton<PlayerManager>.Instance.GiveInGameCurrency(item.currency_id, item.amount);
			} else { // if storage is Full
				return;
			}
		}
		// Forced reset, then the incubator refreshes its accelerate label and rebuilds its queue.
		ResetSlot(true);
		incubator.CheckAccelerateLabel(slot);
		incubator.InitQueue();
	}

	/// <summary>
	/// Offers to finish the countdown for a price based on the seconds left; a missing or finished
	/// timer only closes any open speed-up popup.
	/// </summary>
	public void TapToSpeedUp() {
		if (timer == null || timer.IsFinished()) {
			PopupHelper.CloseSpeedUpPopup();
			return;
		}

		Item itemData = Singleton<DAO>.Instance.data.Elements.Item.FirstOrDefault(x => x.building_id == buildingController.building.id && x.currency_id == slot.item_id);

		// SpeedUpManager maps the remaining seconds to a currency id and cost; an empty key means
		// no price, and no popup opens.
		System.Collections.Generic.KeyValuePair<string, int> kvp = Singleton<SpeedUpManager>.Instance.GetPairCurrencyCost(timer.remainingTimeSpan.TotalSeconds, "CURRENCY");

		if (kvp.Key == string.Empty) {
			return;
		}
		
		Currency accelerateCurrency = Singleton<DAO>.Instance.data.Parameters.Currency.Where(x => x.id == kvp.Key).FirstOrDefault(); // Gems
		int currencyCost = kvp.Value;
		Currency collectingCurrency = Singleton<DAO>.Instance.data.Parameters.Currency.FirstOrDefault(x => x.id == slot.item_id);

		PopupHelper.OpenSpeedUpPopup("item_speed_up_incubating_action_title", collectingCurrency.titleKey, accelerateCurrency, currencyCost, "generic_speed_up_button_cta_text", collectingCurrency.asset_ui, 
			transform.position, () => {
				// A full storage cannot take the item, so nothing is paid and the timer keeps running.
				if (!Singleton<PlayerManager>.Instance.CheckIfStorageIsAvailable(collectingCurrency)) {
					return;
				}
				// Payment uses the item's accelerates_with_currency; a failed spend opens the
				// store and the timer keeps running.
				if (!Singleton<PlayerManager>.Instance.SpendInGameCurrency(itemData.accelerates_with_currency, currencyCost)) {
					Utils.OpenStore();
					return;
				}

				// After the timer stops, TapToCollect gives the item and resets the slot as in a
				// normal collection.
				timer.StopTimer();
				TapToCollect();
			});
	}

	/// <summary>
	/// Looks up the unlock price for this building and slot index and opens a confirm popup;
	/// confirming pays, unlocks the slot in PlayerManager and hides the lock.
	/// </summary>
	public void TapToUnlockSlot() {
		SlotUnlockCost unlockCost = Singleton<DAO>.Instance.data.Elements.SlotUnlockCost.FirstOrDefault(x => x.buildingId == buildingController.building.id && x.slotIndex == slotIndex);

		Currency currency = null;
		// With no unlock cost record the popup opens with a null currency and a cost of -1, and the
		// slot unlocks without a payment.
		int cost = -1;

		if (unlockCost != null) {
			currency = Singleton<DAO>.Instance.data.Parameters.Currency.FirstOrDefault(c => c.id == unlockCost.unlockCurrencyId);
			cost = unlockCost.unlockCost; 
		}

		PopupHelper.OpenSpeedUpPopup("popup_confirm_unlock_slot_title", "popup_confirm_unlock_slot_message", currency, cost, "popup_confirm_unlock_slot_button_cta_text", "UI/UIIconSlotUnlock",
		    transform.position, () => {
				// A failed spend opens the store and leaves the slot locked.
				if (unlockCost != null && !Singleton<PlayerManager>.Instance.SpendInGameCurrency(unlockCost.unlockCurrencyId, unlockCost.unlockCost)) {
					Utils.OpenStore();
					return;
				}

				Singleton<PlayerManager>.Instance.UnlockBuildingSlot(buildingInstanceId, slotIndex);
				Locked.SetActive(false);
			});
	}

	/// <summary>
	/// Removes the item from the building view and clears the PlayerManager slot, passing forced
	/// through (true from collection, false from the timer). It then hides every overlay and
	/// restores full art alpha with the same shake used when an item appears.
	/// </summary>
	private void ResetSlot(bool forced = false) {
		buildingController.RemoveItemAtPosition(slotIndex);
		Singleton<PlayerManager>.Instance.ClearSlot(buildingInstanceId, slot.slotIndex, forced);
		PayWithGemsButton.SetActive(false);
		BarWithTimer.SetActive(false);
		Locked.SetActive(false);
		NotificationIcon.SetActive(false);
		TapToCollectGO.SetActive(false);
		speedUpContainer.SetActive(false);
		iconBubbleAnimator.gameObject.SetActive(false);
		slotArtGroup.alpha = 1f;
		slotArtGroup.transform.DOShakeScale(0.2f, 0.5f, 10, 90, true);
	}


}
