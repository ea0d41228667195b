/*
 * Once initialization is ready, applies the reaction with flag true if the tutorial is already
 * done, then either removes this component or listens for tutorial step changes. Each step change
 * reacts only after the tutorial reports done, so until then the object keeps its state.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ReactOnTutorialDoneController : ReactAbstractController
{
  private IEnumerator Start()
  {
    while (!InitializationManager.Instance.IsReady())
    {
      yield return null;
    }

    if (TutorialManager.Instance.IsDone())
    {
      // IsDone is true in this branch, so the flag is always true.
      DoReact(reactionType, TutorialManager.Instance.IsDone());          
    }

    if (TutorialManager.Instance.IsDone() && destroyComponentIfTutorialDone)
    {
      Destroy(this);      
    }
    else
    {
      PlayerManager.Instance.OnChangeInStepTutorial += PlayerManager_Instance_OnChangeInStepTutorial;
    }
  }

  private void PlayerManager_Instance_OnChangeInStepTutorial(int currentStep)
  {
    if (TutorialManager.Instance.IsDone())
    {
      DoReact(reactionType, TutorialManager.Instance.IsDone());          
    }
  }

  private void OnDestroy()
  {
    if (PlayerManager.Instance != null)
    {
      PlayerManager.Instance.OnChangeInStepTutorial -= PlayerManager_Instance_OnChangeInStepTutorial;
    }
  }
}
