/*
 * One second after start the agent goes to a random waypoint, and it picks another each time it
 * arrives or its destination is rejected.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

[RequireComponent( typeof( PolyNavAgent ) )]
public class PatrolRandomWaypoints : MonoBehaviour
{
    public List<Vector2> WPoints = new List<Vector2>();

    private PolyNavAgent _agent;
    public PolyNavAgent agent
    {
        get
        {
            if( !_agent )
                _agent = GetComponent<PolyNavAgent>();
            return _agent;
        }
    }

    void OnEnable()
    {
        // Subscribed in OnEnable and removed in OnDisable, so a disabled component stops choosing
        // new points.
        agent.OnDestinationReached += MoveRandom;
        agent.OnDestinationInvalid += MoveRandom;
    }

    void OnDisable()
    {
        agent.OnDestinationReached -= MoveRandom;
        agent.OnDestinationInvalid -= MoveRandom;
    }

    IEnumerator Start()
    {
        yield return new WaitForSeconds(1f);
        if (WPoints.Count > 0)
            MoveRandom();
    }

    void MoveRandom()
    {
        // The int overload excludes the upper bound, so any index from 0 to Count-1 can be chosen,
        // including the current one.
        agent.SetDestination(WPoints[Random.Range(0, WPoints.Count)]);
    }

    void OnDrawGizmosSelected()
    {
        for (int q = 0; q < WPoints.Count; q++)
            Gizmos.DrawSphere(WPoints[q], 0.05f);       
    }
}
