/*
 * Forwards clicks from the Button on the same object to an assignable action, and does nothing
 * while none is set.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Button))]
public class UIClickeableController : MonoBehaviour {
    public System.Action onClickAction;

    public void OnClick() {
        if (onClickAction != null) {
            onClickAction();
        }
    }

    private void OnEnable() {
        var button = GetComponent<Button>();
        // Removing before adding keeps exactly one listener however often the object is
        // re-enabled.
        button.onClick.RemoveListener(OnClick);
        button.onClick.AddListener(OnClick);
    }
}
