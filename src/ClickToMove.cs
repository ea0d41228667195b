/*
 * While the left mouse button is held, the agent is sent each frame toward the cursor's world
 * position as seen from the main camera.
 */
using UnityEngine;

[RequireComponent( typeof( PolyNavAgent ) )]
public class ClickToMove : MonoBehaviour
{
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

    void Update()
    {
        if (Input.GetMouseButton(0))
            agent.SetDestination(Camera.main.ScreenToWorldPoint(Input.mousePosition));
    }
}
