/*
 * Fills the rewards container with one item per reward, or with a single given asset, clearing any
 * earlier content first. For each currency reward it also raises PlayerManager's currency-change
 * event, so currency listeners update as the popup appears.
 */
using System.Collections.Generic;
using Jalvinix.Common;
using UnityEngine;

public class RewardsPopupController : PopupBaseController {

	#region Serialize Attributes

	[SerializeField] private GameObject rewardPrefab;
	[SerializeField] private Transform rewardsContainer;

	#endregion

	public RewardsPopupController() : base() { }

	public void Init(List<Reward> rewards) {
		Utils.RemoveAllChildren(rewardsContainer);

		rewards.ForEach((Reward reward, int index) => {
			GameObject rewardGO = AssetHelper.InstantiateAsset(rewardPrefab, rewardsContainer, false);
			rewardGO.GetComponent<RewardItemGenericController>().Init(reward);
			if (reward.typeEnum == RewardTypes.currency) {
				int newAmount = PlayerManager.Instance.GetInGameCurrencyAmount(reward.itemId);
				// Assumes the reward was already credited: new minus quantity gives the pre-reward
				// amount, e.g. 150 held with a reward of 50 reports 100 as the old value.
				int oldAmount = newAmount - reward.quantity;
				// The fourth argument is newCurrency in the handler signature. It is true when the
				// player held none before, e.g. 50 held after a 50 reward gives old 0. The reward
				// item's position is passed as the change origin.
				PlayerManager.Instance.TriggerOnChangeInGameCurrency(reward.itemId, oldAmount, newAmount, oldAmount <= 0, rewardGO.transform.position);
			}
		});

	}

	/// <summary>
	/// Both single-asset overloads return the new instance so the caller can configure it. They do
	/// not raise any currency event.
	/// </summary>
	public GameObject Init(string assetPrefab) {
		Utils.RemoveAllChildren(rewardsContainer);
		return AssetHelper.InstantiateAsset(assetPrefab, rewardsContainer, false);
	}

	public GameObject Init(GameObject assetPrefab) {
		Utils.RemoveAllChildren(rewardsContainer);
		return AssetHelper.InstantiateAsset(assetPrefab, rewardsContainer, false);
	}

}
