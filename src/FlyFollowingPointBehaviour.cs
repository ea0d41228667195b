/*
 * Moves this object toward a Transform each frame, and runs a callback once when it gets close.
 * The step lerps from the current position, so a target that moves is followed.
 */
using UnityEngine;

public class FlyFollowingPointBehaviour : MonoBehaviour
{
    private Transform destination;
    private float acumTime;
    private System.Action onReachDestination;

    private float timeToDestination = 1f;

    public void SetDestination(Transform _destination, float _timeToDestination, System.Action _onReachDestination)
    {
        this.destination = _destination;
        this.timeToDestination = _timeToDestination;
        this.onReachDestination = _onReachDestination;
        this.acumTime = 0;
    }

    void Update()
    {
        if (destination == null)
            return;

        acumTime += Time.deltaTime;

        // With timeToDestination 2, at 1 second the factor is 0.5, and the object covers half of
        // the remaining gap in that frame.
        float lerpValue = Mathf.Clamp01(acumTime / timeToDestination);
        transform.position = Vector3.Lerp(transform.position, destination.position, lerpValue);

        // The threshold is reached at 99 percent of timeToDestination, which is 1.98 seconds for
        // 2.
        if (lerpValue >= 0.99f)
        {
            if(onReachDestination != null)
            {
                onReachDestination.Invoke();
            }
            // Clearing the destination makes Update idle, and dropping the callback keeps it from
            // running twice.
            SetDestination(null, 1, null);
        }
    }

    /// <summary>
    /// Draws a yellow line to the target in the editor while a destination is set.
    /// </summary>
    private void OnDrawGizmos()
    {
        if (destination == null)
            return;

        Gizmos.color = Color.yellow;
        Gizmos.DrawLine(transform.position, destination.position);

    }
}
