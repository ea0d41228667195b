/*
 * Exposes tutorial progress stored by the player manager. On start, if the tutorial is unfinished,
 * it caches the highest-numbered step from the tutorial data, copies the current step, and then
 * reports ready.
 */
using System.Collections.Generic;
using System.Linq;

using System.Collections;

using UnityEngine;

public class TutorialManager : Singleton<TutorialManager> {

  TutorialStep lastStep;
  public int tutorialStep = 0;
  bool ready = false;


  void Start() {

    if (!IsDone()) {
      IEnumerable<TutorialStep> descStep = DAO.Instance.data.Tutorial.TutorialStep.OrderByDescending(x => x.step);
      // Descending order makes First the highest step; an empty step list throws here, and
      // lastStep stays null when the tutorial is done.
      lastStep = descStep.First();
    }

    tutorialStep = PlayerManager.Instance.GetTutorialStep();
    ready = true;
  }

  public bool IsReady() {
    return ready;
  }

  public TutorialStep GetLastTutorialStep() {
    return lastStep;
  }

  public void AdvanceTutorialStep() {
    PlayerManager.Instance.IncrementTutorialStep();
    // Re-read after incrementing so the public field mirrors the stored value.
    tutorialStep = PlayerManager.Instance.GetTutorialStep();
  }

  public bool IsDone() {
    return PlayerManager.Instance.IsTutorialDone();
  }

  public void MarkTutorialDone() {
    PlayerManager.Instance.TutorialDone();
  }

  public void IsTutorialCompleted() {

  }

  public int GetCurrentStep() {
    return PlayerManager.Instance.GetTutorialStep();
  }
}
