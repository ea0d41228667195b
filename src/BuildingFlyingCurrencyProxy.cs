/*
 * Tweens the scale of a handle object over a duration that defaults to 0.15 seconds.
 */
using DG.Tweening;
using UnityEngine;

public class BuildingFlyingCurrencyProxy : MonoBehaviour
{
    public GameObject originReference;
    public GameObject originReferenceHandle;

    public void ScaleReferenceHandle(Vector3 newScale, float duration = 0.15f)
    {
        originReferenceHandle.transform.DOScale(newScale, duration);
    }
}
