/*
 * Shows one currency with its icon and a progress bar. Every Init overload looks up the Currency
 * by id, instantiates its UI asset and sets the bar, the first two by delegating to the
 * id-and-amount overload.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Linq;

// Only NPC

public class NPCRequestItemController : MonoBehaviour {
	[SerializeField]
	private ProgressBarController progressBar;
	[SerializeField]
	private Transform currencyContainer;

	//set up in external control.
	[SerializeField]
	private Color progressBarColor = new Color(218, 152, 179);
	[SerializeField]
	private Color progressBarColorCompleted = new Color(0f, 152f, 179f);

	public void Init(NPCRequiredCurrency currencyRequired) {
		this.Init(currencyRequired.currency_id, currencyRequired.amount);
	}

	public void Init(Recipe recipe) {
		this.Init(recipe.currency_id, recipe.amount);
	}

	/// <summary>
	/// The bar compares the player's current amount of the currency with the required amount.
	/// </summary>
	public void Init(string currencyId, int currencyAmount) {
		Currency currency = Singleton<DAO>.Instance.data.Parameters.Currency.FirstOrDefault(x => x.id == currencyId);
		AssetHelper.InstantiateAsset(currency.asset_ui, currencyContainer);
		int userCurrencyAmount = Singleton<PlayerManager>.Instance.GetInGameCurrencyAmount(currency.id);
		progressBar.SetRequiredAmountBarType(userCurrencyAmount, currencyAmount, progressBarColor, progressBarColorCompleted);
	}

	/// <summary>
	/// A reward passes its quantity as both current and required, so the bar shows full, labelled
	/// with the quantity.
	/// </summary>
	public void Init(Reward reward) {
		Currency currency = Singleton<DAO>.Instance.data.Parameters.Currency.FirstOrDefault(x => x.id == reward.itemId);
		AssetHelper.InstantiateAsset(currency.asset_ui, currencyContainer);
		progressBar.SetRequiredAmountBarType(reward.quantity, reward.quantity, progressBarColor, progressBarColorCompleted);
		progressBar.SetBarText(reward.quantity.ToString());
	}
}
