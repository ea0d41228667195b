/*
 * Builds a looping DOTween sequence that turns objectToRotate about its local z axis in three
 * equal steps and then returns it to zero with an elastic ease, starting it on enable.
 * StopRotation pauses and StartRotation resumes that same sequence, which is built once.
 */
using DG.Tweening;
using UnityEngine;

public class RotateAnimationBehaviour : MonoBehaviour
{
  [SerializeField]
  private GameObject objectToRotate;
  [SerializeField]
  private bool clockwise = true;
  [SerializeField]
  private float rotationDuration = 1f;
  [SerializeField]
  private float rotationPerSecond = 90;
  [SerializeField]
  private Ease easeMode = Ease.Linear;

  /// <summary>
  /// Null until the first OnEnable; its null state decides whether the sequence is built or only
  /// resumed.
  /// </summary>
  private Sequence infiniteSequence;

  private void OnEnable()
  {

    if (infiniteSequence == null)
    {
      infiniteSequence = DOTween.Sequence();
      // -1 repeats the four steps without end.
      infiniteSequence.SetLoops(-1);
    }
    else
    {
      // A later enable plays the sequence built on the first one.
      StartRotation();
      return;
    }

    // Negative z turns clockwise in Unity. With 90 and clockwise, the first three steps target
    // -90, -180 and -270 added to the starting z angle of objectToRotate, and the last targets 0.
    float realRotation = clockwise ? -rotationPerSecond : rotationPerSecond;

    // Every target is computed now from the current z angle, so later changes to the serialized
    // fields leave the built sequence unchanged.
    Tweener firstStepTween = objectToRotate.transform.DOLocalRotate(new Vector3(0, 0, objectToRotate.transform.localRotation.eulerAngles.z + realRotation), rotationDuration, RotateMode.FastBeyond360).SetEase(easeMode);

    Tweener secondStepTween = objectToRotate.transform.DOLocalRotate(new Vector3(0, 0, objectToRotate.transform.localRotation.eulerAngles.z + (realRotation * 2.0f)), rotationDuration, RotateMode.FastBeyond360).SetEase(easeMode);

    Tweener thirdStepTween = objectToRotate.transform.DOLocalRotate(new Vector3(0, 0, objectToRotate.transform.localRotation.eulerAngles.z + (realRotation * 3.0f)), rotationDuration, RotateMode.FastBeyond360).SetEase(easeMode);

    // Targets absolute zero rather than a fourth step, and uses its own elastic ease instead of
    // easeMode.
    Tweener lastStepTween = objectToRotate.transform.DOLocalRotate(new Vector3(0, 0, 0), rotationDuration, RotateMode.FastBeyond360).SetEase(Ease.InOutElastic);

    infiniteSequence.Append(firstStepTween);
    // Pads each step to one second: with rotationDuration 0.6 the pause is 0.4, so one loop lasts
    // four seconds.
    infiniteSequence.AppendInterval(1 - rotationDuration);

    infiniteSequence.Append(secondStepTween);
    infiniteSequence.AppendInterval(1 - rotationDuration);

    infiniteSequence.Append(thirdStepTween);
    infiniteSequence.AppendInterval(1 - rotationDuration);

    infiniteSequence.Append(lastStepTween);
    infiniteSequence.AppendInterval(1 - rotationDuration);

    StartRotation();
  }

  public void StopRotation()
  {
    if (infiniteSequence != null)
    {
      infiniteSequence.Pause();
    }
  }

  public void StartRotation()
  {
    if (infiniteSequence != null)
    {
      infiniteSequence.Play();
    }
  }
}
