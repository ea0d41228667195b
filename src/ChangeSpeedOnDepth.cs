/*
 * Each frame, sets a navigation agent's speed from the object's height, moving it slower the
 * higher it is.
 */
using UnityEngine;

public class ChangeSpeedOnDepth : MonoBehaviour
{
    public float maxSpeed = 5f;
    public float minSpeed = 1f;
    public float minY;
    public float maxY = 5f;

    private PolyNavAgent _agent;
    private PolyNavAgent agent
    {
        get { return ( _agent != null ) ? _agent : _agent = GetComponent<PolyNavAgent>(); }
    }

    void Update()
    {
        // With minY 0, maxY 5 and y 2.5, this gives 0.5 and a speed of 3; heights outside the
        // range clamp to either end.
        float dist = Mathf.InverseLerp( minY, maxY, transform.position.y );
        agent.maxSpeed = Mathf.Lerp( maxSpeed, minSpeed, dist );
    }
}
