/*
 * One reward entry on an order card. A currency reward shows the currency's icon and quantity, an
 * XP reward shows the XP icon and amount, and a null reward hides both. When asked, InitBoost adds
 * a "+N" label for the extra amount the running ad order boost gives.
 */
using UnityEngine;
using System.Linq;
using UnityEngine.UI;

public class OrderRewardItemController : MonoBehaviour {
	[SerializeField]
	private GameObject assetContainer;
	[SerializeField]
	private Text amountText;
	[SerializeField]
	private Text boostedText;

	public void Init(Reward reward, bool shouldCheckBoost = true) {

		if (reward == null) {
			DisplayEverything(false);
			return;
		}
		
		// XP rewards go to InitXP, which handles display and the boost label itself.
		if (reward.typeEnum == RewardTypes.XP){
			InitXP(reward.quantity, shouldCheckBoost);
			return;
		}

		DisplayEverything(true);

		Currency currency = Singleton<DAO>.Instance.data.Parameters.Currency.Where(x => x.id == reward.itemId).FirstOrDefault();
		AssetHelper.InstantiateAsset(currency.asset_ui, assetContainer.transform);
		amountText.text = reward.quantity.ToString();
		if (shouldCheckBoost)
			InitBoost("currency", reward.quantity);
	}

	public void InitXP(int xpAmount, bool shouldCheckBoost = true) {
		DisplayEverything(true);
		AssetHelper.InstantiateXPIcon(assetContainer.transform);
		amountText.text = xpAmount.ToString();
		amountText.gameObject.SetActive(true);
		if (shouldCheckBoost)
			InitBoost("exp", xpAmount);
	}

	public void DisplayEverything(bool display) {
		assetContainer.SetActive(display);
		amountText.gameObject.SetActive(display);
	}

	/// <summary>
	/// Uses experience_boost for "exp" and currency_boost for any other type, and shows only the
	/// extra: GetAmountBoosted minus the base amount. For example, a 100 reward boosted to 150
	/// reads "+50". With no ad boost running the label is hidden.
	/// </summary>
	public void InitBoost(string typeOfBoost, int amount) {
		if (Singleton<PlayerManager>.Instance.IsBoostRunning(BoostTypes.AD_ORDER_BOOST.ToString())) {
			Boost orderBoost = Singleton<DAO>.Instance.data.Minigame.Boost.FirstOrDefault(x => x.id == BoostTypes.AD_ORDER_BOOST.ToString());
			float boostingMultiplier = typeOfBoost == "exp" ? orderBoost.experience_boost : orderBoost.currency_boost;
			boostedText.text = "+" + (Singleton<PlayerManager>.Instance.GetAmountBoosted(boostingMultiplier, amount) - amount).ToString();
			boostedText.gameObject.SetActive(true);
		} else {
			boostedText.gameObject.SetActive(false);
		}	
	}
}
