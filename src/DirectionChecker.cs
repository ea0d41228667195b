/*
 * Mirrors the object horizontally to match the agent's movement: the direction is rounded to a
 * grid each frame, and scale.x changes only when that rounded direction changes.
 */
using UnityEngine;

public class DirectionChecker : MonoBehaviour
{
    public bool doFlip = true;

    Vector2 lastDir;
    float originalScaleX;

    private PolyNavAgent _agent;
    private PolyNavAgent agent
    {
        get { return ( _agent != null ) ? _agent : _agent = GetComponent<PolyNavAgent>(); }
    }

    void Awake()
    {
        // Stored once so flipping restores the original magnitude instead of negating whatever the
        // scale currently is.
        originalScaleX = transform.localScale.x;
    }

    void Update()
    {
        Vector2 dir = agent.movingDirection;
        float x = Mathf.Round(dir.x);
        float y = Mathf.Round(dir.y);

        // Diagonals such as (1,1) or (-1,-1) lose their y and count as horizontal; (0,0) stays
        // (0,0).
        y = ( Mathf.Abs(y) == Mathf.Abs(x) ) ? 0f : y;
        dir = new Vector2(x, y);
        
        if (dir != lastDir)
        {
            if (dir.x == 1f && doFlip)
            {
                var scale = transform.localScale;
                scale.x = originalScaleX;
                transform.localScale = scale;
            }

            if (dir.x == -1f && doFlip)
            {
                var scale = transform.localScale;
                scale.x = -originalScaleX;
                transform.localScale = scale;
            }

            lastDir = dir;
        }
    }
}
