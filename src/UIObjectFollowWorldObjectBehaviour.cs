/*
 * Keeps a UI element on a world position by converting that position to canvas coordinates every
 * frame and writing the result to its RectTransform's anchored position.
 */
using System.Collections;
using UnityEngine;

public class UIObjectFollowWorldObjectBehaviour : MonoBehaviour
{
    RectTransform _rectTransform;

    Vector3 _positionToFollow;

    private void Awake()
    {
        _rectTransform = gameObject.GetComponent<RectTransform>();
    }

    public void Init(Vector3 toFollow)
    {
        UpdatePositionToFollow(toFollow);
        // The loop runs until the coroutine stops with the object. A new position set through
        // UpdatePositionToFollow is used on the next frame.
        StartCoroutine(FollowTarget());
    }

    IEnumerator FollowTarget()
    {
        while (true)
        {
            UpdatePosition(_positionToFollow);

            yield return null;
        }
    }

    void UpdatePosition(Vector3 positionToFollow)
    {
        Vector3 v = WorldToCanvasHelper.WorldToCanvasPosition(positionToFollow);
        _rectTransform.anchoredPosition = v;
    }

    public void UpdatePositionToFollow(Vector3 toFollow)
    {
        _positionToFollow = toFollow;
    }
}
