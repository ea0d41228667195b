/*
 * A popup with no behaviour of its own; its Start only waits until initialization reports ready.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;

public class MenuPopupController : PopupBaseController
{
    IEnumerator Start()
    {
        while (!Singleton<InitializationManager>.Instance.IsReady())
        {
            yield return null;
        }
    }
}
