/*
 * Offers one button handler that closes the application through Application.Quit.
 */
using UnityEngine;

public class QuitPopupController : PopupBaseController
{
    public void QuitGame()
    {
        Application.Quit();
    }
}
