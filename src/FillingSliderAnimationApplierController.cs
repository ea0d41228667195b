/*
 * Tweens the attached Slider to the value given as the first argument, fetching the Slider on
 * first use.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Slider))]
public class FillingSliderAnimationApplierController : AnimationApplierController
{
    private Slider theSlider;

    public override Tweener ApplyAnimation(params object[] values)
    {
        if (theSlider == null) {
            theSlider = GetComponent<Slider>();
        }
        // values[0] must be a boxed float. Unboxing an int or a double here throws.
        var finalValue = (float)values[0];
        // Killing the running tween first stops overlapping calls from fighting over the slider
        // value.
        theSlider.DOKill();

        return theSlider.DOValue(finalValue, animationDuration).SetEase(ease);
    }
}
