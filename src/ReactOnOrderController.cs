/*
 * Waits for InitializationManager to be ready, then either removes this component when the
 * tutorial is done and destroyComponentIfTutorialDone is set, or reacts with flag false on every
 * shipped order.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ReactOnOrderController : ReactAbstractController
{
  private IEnumerator Start()
  {
    while (!InitializationManager.Instance.IsReady())
    {
      yield return null;
    }

    if (TutorialManager.Instance.IsDone() && destroyComponentIfTutorialDone)
    {
      Destroy(this);
    }
    else
    {
      PlayerManager.Instance.OnOrderShiped += PlayerManager_Instance_OnOrderShiped;
    }
  }

  private void PlayerManager_Instance_OnOrderShiped(Order order)
  {
    DoReact(reactionType, false);
  }

  private void OnDestroy()
  {
    // Skips unsubscribing when no PlayerManager instance remains.
    if (PlayerManager.Instance != null)
    {
      PlayerManager.Instance.OnOrderShiped -= PlayerManager_Instance_OnOrderShiped;
    }
  }
}
