/*
 * Toggles MainGameController's edit mode and sets the button label from the mode read back after
 * the toggle.
 */
using UnityEngine;
using UnityEngine.UI;

public class EditModeController : MonoBehaviour {
	[SerializeField]
	private Button button;
	[SerializeField]
	private Text text;

	void Start () {
        text.text = "Start edit";
	}

	public void ToggleEditMode() {
		Singleton<MainGameController>.Instance.ToggleEditMode ();

		if (Singleton<MainGameController>.Instance.IsInEditMode ()) {
            text.text = "Stop edit";
		} else {
            text.text = "Start edit";
        }
	}
}
