/*
 * One requirement row of an order card. Init looks up the required currency, shows its icon and a
 * current/required progress bar, and fetches the info popup. Holding a pointer on the row shows
 * that popup for the currency, and releasing hides it.
 */
using UnityEngine;
using System.Linq;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class OrderRequirementItemController : MonoBehaviour, IPointerDownHandler, IPointerUpHandler {
	[SerializeField]
	private GameObject assetContainer;
	[SerializeField]
	private GameObject progressBar;

	[HideInInspector]
	public Currency curr;

	private InfoCurrencyPopupController icpc;
	private ProgressBarController progressBarController;

	/// <summary>
	/// Kept so UpdateCurrencyAmount can fall back to its amount.
	/// </summary>
	private OrderRequirement orderRequirement;

	/// <summary>
	/// A null requirement hides the row and leaves the popup and bar unset; the pointer handlers
	/// then do nothing.
	/// </summary>
	public void Init(OrderRequirement req, Color? progressBarColor = null) {
		orderRequirement = req;

		if (req == null) {
			// Dont show anything
			DisplayEverything(false);
			return;
		} 
		DisplayEverything(true);

		curr = Singleton<DAO>.Instance.data.Parameters.Currency.Where(x => x.id == req.currencyId).FirstOrDefault();
		int userCurrencyAmount = Singleton<PlayerManager>.Instance.GetInGameCurrencyAmount(curr.id);

		AssetHelper.InstantiateAsset(curr.asset_ui, assetContainer.transform);
		progressBarController = progressBar.GetComponent<ProgressBarController>();

		// The filler color changes only when one is passed; otherwise the bar keeps its existing
		// color.
		if (progressBarColor != null) {
			progressBarController.SetFillerColor((Color)progressBarColor);
		}

		UpdateCurrencyAmount(userCurrencyAmount, req.amount);

		var infoCurrencyGO = Singleton<PopupManager>.Instance.GetPopup("InfoCurrencyPopup");
		icpc = infoCurrencyGO.GetComponent<InfoCurrencyPopupController>();
	}

	/// <summary>
	/// Writes current/required as text and their ratio as the fill; a total of -1 uses the stored
	/// requirement's amount. For example, 3 of 5 shows "3/5" and fills 0.6.
	/// </summary>
	public void UpdateCurrencyAmount(int currentAmount, int totalAmount = -1) {
		if (totalAmount == -1)
			totalAmount = orderRequirement.amount;
		
		progressBarController.SetBarText($"{currentAmount}/{totalAmount}");
		progressBarController.SetSliderFilling((float)currentAmount / (float)totalAmount);
	}

	/// <summary>
	/// Shows or hides the icon and bar together.
	/// </summary>
	public void DisplayEverything(bool display) {
		assetContainer.SetActive(display);
		progressBar.SetActive(display);
	}

	public void OnPointerDown(PointerEventData eventData) {
		if (icpc != null) icpc.Init(curr, transform.position, false);
	}

	public void OnPointerUp(PointerEventData eventData) {
		if (icpc != null) icpc.HidePopup();
	}
}
