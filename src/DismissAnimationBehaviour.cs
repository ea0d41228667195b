/*
 * Each enable, and each call to RefreshDismissingTime, restarts a wait of dismissingTime seconds.
 * When the wait runs out, a DOTween shrink plays, and its completion deactivates the object and
 * resets its scale for the next showing.
 */
using System.Collections;
using DG.Tweening;
using UnityEngine;

namespace UI
{
    /// <summary>
    /// Hides its toast a while after it shows: shrinks it, deactivates it, then raises OnDismissFinished.
    /// </summary>
    public class DismissAnimationBehaviour : MonoBehaviour
    {
        public delegate void DismissFinished();
        public event DismissFinished OnDismissFinished;

        [SerializeField] float dismissingTime = 3f;
        [SerializeField] float duration = 0.2f;

        Vector3 shownScale;
        Tweener tween;

        void Awake()
        {
            shownScale = transform.localScale;
        }

        void OnEnable()
        {
            RefreshDismissingTime();
        }

        /// <summary>
        /// Calling this while the toast is shown or shrinking cancels the pending wait and any
        /// shrink, and snaps it back to full size. A toast refreshed this way stays up another full
        /// dismissingTime (3 s by default).
        /// </summary>
        public void RefreshDismissingTime()
        {
            StopAllCoroutines();
            if (tween != null)
            {
                tween.Kill();
            }
            transform.localScale = shownScale;
            StartCoroutine(Dismiss());
        }

        IEnumerator Dismiss()
        {
            yield return new WaitForSeconds(dismissingTime);
            tween = transform.DOScale(Vector3.zero, duration).SetEase(Ease.InBack).OnComplete(() => {
                gameObject.SetActive(false);
                transform.localScale = shownScale;
                if (OnDismissFinished != null)
                {
                    OnDismissFinished();
                }
            });
        }
    }
}
