/*
 * Base for popup show and hide animations that deactivate the popup afterwards.
 */
using UnityEngine;

public abstract class PopupAnimationsBehaviour : MonoBehaviour {

	public abstract void Show();

	public abstract void Hide(PopupBaseController pbc);

	internal void DeactivatePopup(PopupBaseController pbc) {
		bool wasActive = gameObject.activeSelf;
		gameObject.SetActive (false);

		// Only a real deactivation raises the hide event.
		if (wasActive) {
			pbc.CallHideCallbcack ();
		}
	}
}
