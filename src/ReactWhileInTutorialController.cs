/*
 * Once initialization is ready, either removes this component when the tutorial is done and
 * destroyComponentIfTutorialDone is set, or applies the reaction now and again on every tutorial
 * step change, passing the done state as flag and activateAfterStep as the step.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ReactWhileInTutorialController : ReactAbstractController
{
  [Tooltip("Valid when using it only in conjuction with ACTIVATE_AFTER_STEP, ACTIVATE_ON_STEP")]
  [SerializeField]
  private int activateAfterStep = -1;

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
      // Reacting before subscribing sets the object's state for the current step without waiting
      // for the next change.
      DoReact(reactionType, TutorialManager.Instance.IsDone(), activateAfterStep);
      PlayerManager.Instance.OnChangeInStepTutorial += PlayerManager_Instance_OnChangeInStepTutorial;
    }
  }

  private void PlayerManager_Instance_OnChangeInStepTutorial(int currentStep)
  {
    DoReact(reactionType, TutorialManager.Instance.IsDone(), activateAfterStep);
  }

  private void OnDestroy()
  {
    if (PlayerManager.Instance != null)
    {
      PlayerManager.Instance.OnChangeInStepTutorial -= PlayerManager_Instance_OnChangeInStepTutorial;
    }
  }
}
