/*
 * Carries only the behaviour inherited from PopupBaseController and adds nothing.
 */
using UnityEngine;

public class PopupBlockingOverlay : PopupBaseController
{

}
