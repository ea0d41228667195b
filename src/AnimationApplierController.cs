/*
 * Base for components that run a DOTween animation from loosely typed values, using the serialized
 * duration and ease.
 */
using DG.Tweening;
using UnityEngine;

public abstract class AnimationApplierController : MonoBehaviour {
    [SerializeField] protected float animationDuration = 0.3F;
    [SerializeField] protected Ease ease = Ease.Linear;

    public abstract Tweener ApplyAnimation(params object[] values);
}
