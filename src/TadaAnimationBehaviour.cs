using DG.Tweening;
using UnityEngine;

/// <summary>
/// Pops its object in from nothing to its own scale, or out to nothing.
/// </summary>
public class TadaAnimationBehaviour : MonoBehaviour
{
    [SerializeField] float duration = 0.3f;

    Vector3 shownScale;
    Tweener tween;

    void Awake()
    {
        shownScale = transform.localScale;
    }

    public void TriggerTadaAnimation(bool hide)
    {
        if (tween != null)
        {
            tween.Kill();
        }
        tween = hide
            ? transform.DOScale(Vector3.zero, duration).SetEase(Ease.InBack)
            : transform.DOScale(shownScale, duration).SetEase(Ease.OutBack);
    }
}
