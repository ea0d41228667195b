/*
 * Opens a popup by name from a UI button, then raises a static event with the button's GameObject.
 */
using UnityEngine;

public class OpenPopupButtonController : MonoBehaviour {

	public delegate void ButtonPress(GameObject go);
	
	public static event ButtonPress OnButtonPress;
	
	public void OpenPopup(string popupName) {
		if(string.IsNullOrEmpty(popupName)) return;
		
		GameObject goPopup = Singleton<PopupManager>.Instance.GetPopup(popupName);
		// An unknown name stops here, so the event fires only after a popup was shown.
		if(goPopup == null) return;
		
		goPopup.GetComponent<PopupBaseController>().ShowPopup();
		
		if(OnButtonPress!=null) OnButtonPress(gameObject);
	}
}
