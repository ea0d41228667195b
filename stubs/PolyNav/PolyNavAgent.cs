// Stand-in for the PolyNav 2D plug-in's agent: with no navigation map, it moves its transform to the destination
// in a straight line at maxSpeed each Update and raises OnDestinationReached on arrival.
using System;
using UnityEngine;

public class PolyNavAgent : MonoBehaviour
{
    public float maxSpeed = 3.5f;

    public event Action OnDestinationReached;
    public event Action OnDestinationInvalid;

    private Vector2 goal;
    private bool hasPath;

    public Vector2 movingDirection { get; private set; }

    public bool SetDestination(Vector2 goal)
    {
        this.goal = goal;
        hasPath = true;
        return true;
    }

    private void Update()
    {
        if (!hasPath)
        {
            return;
        }
        Vector3 position = transform.position;
        Vector2 delta = goal - new Vector2(position.x, position.y);
        float distance = delta.magnitude;
        float step = maxSpeed * Time.deltaTime;
        if (distance <= step)
        {
            transform.position = new Vector3(goal.x, goal.y, position.z);
            hasPath = false;
            movingDirection = Vector2.zero;
            if (OnDestinationReached != null)
            {
                OnDestinationReached();
            }
            return;
        }
        movingDirection = new Vector2(delta.x / distance, delta.y / distance);
        transform.position = new Vector3(position.x + movingDirection.x * step, position.y + movingDirection.y * step, position.z);
    }
}
