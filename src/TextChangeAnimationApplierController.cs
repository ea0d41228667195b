/*
 * Tweens the required Text's string toward values[0] over animationDuration, killing any earlier
 * tween first; values[0] has to be a string or the cast throws.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent( typeof( Text))]
public class TextChangeAnimationApplierController : AnimationApplierController
{
  private Text textToChange;

  private Tweener currentTweener;

  //Values should include the expected cash Value
  public override Tweener ApplyAnimation(params object[] values)
  {    
    // The Text is fetched on the first call and cached.
    if (textToChange == null) { textToChange=  GetComponent<Text>(); }

    if (currentTweener != null)
    {
      currentTweener.Kill();
    }

    string toValue =  (string)values[0];
    currentTweener = DOTween.To(() => (textToChange.text), x => textToChange.text = x.ToString(), toValue, animationDuration).SetEase(ease);
    return currentTweener;
  }
}
