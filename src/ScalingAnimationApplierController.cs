/*
 * Kills this transform's tweens, snaps its scale to 0.8 and returns a tween back to 1.
 */
using DG.Tweening;
using UnityEngine;

public class ScalingAnimationApplierController : AnimationApplierController
{
  public override Tweener ApplyAnimation(object[] values)
  {
    transform.DOKill();

    transform.localScale = Vector3.one * 0.8f;
    return transform.DOScale(1, animationDuration).SetEase(ease);
  }
}
