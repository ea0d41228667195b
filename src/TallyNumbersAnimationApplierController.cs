/*
 * Tweens the integer shown in the required Text toward values[0] over animationDuration, starting
 * from the number currently displayed. When the text does not parse as an integer, it returns the
 * previous tweener and starts nothing.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Text))]
public class TallyNumbersAnimationApplierController : AnimationApplierController
{
  private Text textToTally;

  private Tweener currentTweener;

  //Values should include the expected cash Value
  public override Tweener ApplyAnimation(params object[] values)
  {
    if (textToTally == null) { textToTally = GetComponent<Text>(); }
    int tempVal = 0;
    if (!int.TryParse(textToTally.text, out tempVal))
    {
      return currentTweener;
    }

    if (currentTweener != null)
    {
      // Killing the earlier tween keeps two tweens from writing the text at once.
      currentTweener.Kill();
    }
    int toValue = (int) values[0];
    currentTweener = DOTween.To(() => (int.Parse(textToTally.text)), x => textToTally.text = x.ToString(), toValue, animationDuration).SetEase(ease);
    return currentTweener;
  }
}
