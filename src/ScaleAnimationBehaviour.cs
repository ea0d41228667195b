using DG.Tweening;
using UnityEngine;

namespace Jalvinix.Common.Procedural
{
    /// <summary>
    /// A short pop: grows by a random part of the given amount and settles back to its own scale.
    /// </summary>
    public class ScaleAnimationBehaviour : MonoBehaviour
    {
        [SerializeField] float duration = 0.1f;

        Vector3 originalScale;
        Sequence pop;

        void Awake()
        {
            originalScale = transform.localScale;
        }

        public void TriggerRandomScale(float amount)
        {
            if (pop != null)
            {
                pop.Kill();
            }
            pop = DOTween.Sequence();
            pop.Append(transform.DOScale(originalScale * (1 + Random.Range(amount / 2, amount)), duration));
            pop.Append(transform.DOScale(originalScale, duration));
        }
    }
}
