/*
 * Tracks one popup's visibility. Showing registers it with PopupManager, plays its animation,
 * moves it in front of its siblings and raises OnPopupToggling(true). Hiding plays the hide
 * animation and unregisters it, and the animation's completion raises OnPopupToggling(false)
 * through CallHideCallbcack. The events and popupCount are static, shared by every popup.
 */
using UnityEngine;
using UnityEngine.UI;
using Jalvinix.Common;
using DG.Tweening;

public class PopupBaseController : MonoBehaviour {

	[SerializeField] public bool queueable = false;
    [SerializeField] public bool shouldCountAsOpen = true;

    [SerializeField] private PopupAnimationsBehaviour popupAnimationBehaviorObject;
	
    public delegate void PopupClose(GameObject gameobject);
    public static event PopupClose OnPopupClose;

    public delegate void PopupToggling(bool isShowing, GameObject gameObject);
    public static event PopupToggling OnPopupToggling;

	private static int popupCount = 0;

	private bool visible = false;
	

	public bool IsVisible() {
		return this.visible;
	}

	public virtual void ToggleVisibility() {
		visible = !visible;

		if (IsVisible()) {
			_ShowPopup ();
		} else {
			_HidePopup ();
		}
	}

    public virtual void HidePopup()
    {
        visible = false;

        _HidePopup();

        // Fires as hiding starts, before the animation ends; ToggleVisibility hides without
        // raising it.
        if (OnPopupClose != null) {
            OnPopupClose(gameObject);
        }
    }

    public virtual void ShowPopup()
    {
        visible = true;
        _ShowPopup();
    }

    private void _ShowPopup() {
		Singleton<PopupManager>.Instance.EnqueuePopup (this);

		popupAnimationBehaviorObject.Show ();
		transform.SetAsLastSibling();

        popupCount++;

        if (OnPopupToggling != null) {
			OnPopupToggling(true, gameObject);
        }
    }

	public void CallHideCallbcack() {
		if(OnPopupToggling != null) {
			OnPopupToggling(false, gameObject);
		}
	}

    private void _HidePopup() {
        visible = false;
		popupAnimationBehaviorObject.Hide (this);

		Singleton<PopupManager>.Instance.DequeuePopup (this);

		popupCount--;
    }
}
