/*
 * Fills a reusable confirmation dialog with localized title, description and call-to-action keys.
 * It can also show a cost with its currency icon and not-enough tinting, and an asset. Its pointer
 * is placed at the world position of the tapped object. Both public Init overloads start the same
 * coroutine, one with an asset path and one with a prefab. The Yes button runs the stored callback
 * and then hides the popup.
 */
using System.Collections;
using Jalvinix.Common;
using UnityEngine;
using UnityEngine.UI;

public class SpeedUpPopupController : PopupBaseController {

	#region Serialize Attributes

	[SerializeField] private Text title;
	[SerializeField] private Text description;
	[SerializeField] private Text speedUpCostText;
	[SerializeField] private Text callToActionText;
	[SerializeField] private Text buttonBottomText;
	[SerializeField] private GameObject assetContainer;
	[SerializeField] private GameObject pointerContainer;
	[SerializeField] private GameObject currencyContainer;
	[SerializeField] private NotEnoughCoinsTextTinting notEnoughCurrency;

	#endregion

	#region Class Attributes

	//Callback for when player touch YES button on the popup
	private System.Action onYesButtonTap;

	//Class Members
	private bool initialized = false;

	#endregion

	#region Init Methods

	/// <summary>
	/// Filling is deferred to the next frame. Because onYesButtonTap is set after the yield, a Yes
	/// tap in that frame still runs the previous callback.
	/// </summary>
	public void Init(string _title, string _description, Currency speedUpCurrency, double speedUpCost, string callToAction, string assetPath, Vector3 objectPressedPosition, System.Action onYesButton = null, string _buttonBottomText = null) {

		StartCoroutine(InitCoroutine(_title, _description, speedUpCurrency, speedUpCost, callToAction, assetPath, objectPressedPosition, onYesButton, _buttonBottomText));

	}

	private IEnumerator InitCoroutine(string _title, string _description, Currency speedUpCurrency, double speedUpCost, string callToAction, string assetPath, Vector3 objectPressedPosition, System.Action onYesButton = null, string _buttonBottomText = null, GameObject assetPrefab = null) {
		yield return null;

		//Set texts
		title.gameObject.AddUniqueComponent<LocalizeMe>().UpdateLocalizationKey(_title);
		description.gameObject.AddUniqueComponent<LocalizeMe>().UpdateLocalizationKey(_description);
		// A cost of -1 shows no price. Other costs are truncated by the int cast, e.g. 150.7 shows
		// "150".
		var costText = speedUpCost != -1 ? ((int)speedUpCost).ToString() : string.Empty;
		speedUpCostText.text = costText;
		// The not-enough tinting is active only when a currency is given. It gets the truncated
		// cost and the currency id mapped to CurrenciesEnum.
		notEnoughCurrency.enabled = speedUpCurrency != null;
		if (speedUpCurrency != null) {
			notEnoughCurrency.requiredCoins = (int)speedUpCost;
			notEnoughCurrency.currency = Utils.ToEnum<CurrenciesEnum>(speedUpCurrency.id);
		}
		callToActionText.gameObject.AddUniqueComponent<LocalizeMe>().UpdateLocalizationKey(callToAction);

		//Set yesButton Action
		onYesButtonTap = onYesButton;

		//Set Bottom text
		if (!string.IsNullOrEmpty(_buttonBottomText)) {
			buttonBottomText.gameObject.AddUniqueComponent<LocalizeMe>().UpdateLocalizationKey(_buttonBottomText);
		} else {
			// With no bottom text, the LocalizeMe left by an earlier call is destroyed before the
			// text is blanked.
			Destroy(buttonBottomText.gameObject.GetComponent<LocalizeMe>());
			buttonBottomText.text = string.Empty;
		}

		//Assign the asset on the dialog
		Utils.ClearChildElements(assetContainer.transform);
		if (!string.IsNullOrEmpty(assetPath)) {
			AssetHelper.InstantiateAsset(assetPath, assetContainer.transform, false);
		}
		else if (assetPrefab != null) {
			AssetHelper.InstantiateAsset(assetPrefab, assetContainer.transform, false);
		}
		//Instantiate the currency on the dialog
		Utils.ClearChildElements(currencyContainer.transform);
		if (speedUpCurrency != null) {
			AssetHelper.InstantiateAsset(speedUpCurrency.asset_ui, currencyContainer.transform, false);
		}

		//Move to the correct position
		pointerContainer.transform.position = objectPressedPosition;
		// Set only after every part of the dialog has been filled.
		initialized = true;
	}

	public void Init(string _title, string _description, Currency speedUpCurrency, double speedUpCost, string callToAction, GameObject assetPrefab, Vector3 objectPressedPosition, System.Action onYesButton = null, string _buttonBottomText = null) {

		// Passes an empty path so the coroutine uses the prefab branch.
		StartCoroutine(InitCoroutine(_title, _description, speedUpCurrency, speedUpCost, callToAction, string.Empty, objectPressedPosition, onYesButton, _buttonBottomText, assetPrefab));
	}

	#endregion

	#region Button Callback

	/// <summary>
	/// A null callback is allowed; the popup hides either way.
	/// </summary>
	public void OnYesButtonTap() {
		if (onYesButtonTap != null) {
			onYesButtonTap();
		}
		HidePopup();
	}

	#endregion
}
