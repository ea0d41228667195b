/*
 * Shows a title and message; each yes or no button runs its optional callback from Init, then
 * toggles the popup's visibility.
 */
using UnityEngine;
using UnityEngine.UI;

public class ConfirmationPopupController : PopupBaseController
{
    [SerializeField]
    private Text title;

    [SerializeField]
    private Text message;

    private System.Action onNoButtonTap;
    private System.Action onYesButtonTap;

    /// <summary>
    /// Both callbacks are replaced on each Init, so none from an earlier caller survives a reuse
    /// without them.
    /// </summary>
    public void Init(string title, string message, System.Action onNoButton = null, System.Action onYesButton = null)
    {
        this.title.text = title;
        this.message.text = message;

        onNoButtonTap = onNoButton;
        onYesButtonTap = onYesButton;
    }

    public void OnNoButtonTap()
    {
        if (onNoButtonTap != null)
        {
            onNoButtonTap();
        }
        ToggleVisibility();
    }

    public void OnYesButtonTap()
    {
        if (onYesButtonTap != null)
        {
            onYesButtonTap();
        }
        ToggleVisibility();
    }

}
