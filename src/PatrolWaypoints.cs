/*
 * Sends the agent through the waypoints in list order, wrapping back to the first; each arrival or
 * invalid destination moves it to the next point.
 */
using UnityEngine;
using System.Collections.Generic;

[RequireComponent( typeof( PolyNavAgent ) )]
public class PatrolWaypoints : MonoBehaviour
{
	public List<Vector2> WPoints = new List<Vector2>();

    /// <summary>
    /// Starts at -1 so the first MoveNext lands on index 0.
    /// </summary>
    int currentIndex = -1;

    private PolyNavAgent _agent;
    public PolyNavAgent agent
    {
        get
        {
            if( _agent == null )
                _agent = GetComponent<PolyNavAgent>();
            return _agent;
        }
    }

    void OnEnable()
    {
        agent.OnDestinationReached += MoveNext;
        agent.OnDestinationInvalid += MoveNext;
    }

    void OnDisable()
    {
        agent.OnDestinationReached -= MoveNext;
        agent.OnDestinationInvalid -= MoveNext;
    }

    void Start()
    {
        if (WPoints.Count > 0)
            MoveNext();
    }

    void MoveNext()
    {
        // Repeat wraps the index: with 3 points, index 2 becomes Repeat(3, 3) = 0.
        currentIndex = (int)Mathf.Repeat(currentIndex + 1, WPoints.Count);
        agent.SetDestination(WPoints[currentIndex]);
    }

    void OnDrawGizmosSelected()
    {
        for (int q = 0; q < WPoints.Count; q++)
            Gizmos.DrawSphere(WPoints[q], 0.1f);     
    }
}
