/*
 * Places the Top, Left and Right arrow markers around a building from its size_x and size_y, and
 * hides Bottom. For a 3 by 2 building, Top goes to x 1, y 1; Left goes to y -0.5; Right goes to x
 * 3, y -0.5.
 */
using UnityEngine;

public class ArrowPositionController : MonoBehaviour
{
    [SerializeField] private GameObject Top; 
    [SerializeField] private GameObject Right; 
    [SerializeField] private GameObject Bottom; 
    [SerializeField] private GameObject Left; 

    public void Init(Building building, Transform origin)
    {
        Vector3 originPos = origin.position;
        Vector3 _top = Top.transform.localPosition;
        Vector3 _left = Left.transform.localPosition;
        Vector3 _right = Right.transform.localPosition;
        Vector3 _bootom = Bottom.transform.localPosition;
		
        _top.x = (building.size_x -1) / 2f;
        // A building one tile high puts Top at y 1 instead of 0.5; a size_y of 4 gives 2.
        _top.y = building.size_y == 1 ? 1 : building.size_y / 2f;
        Top.transform.localPosition = _top;

        Bottom.SetActive(false);

        // Mirrors the current x past -1, so a local x of 0.5 becomes -1.5.
        _left.x = -1 - _left.x;
        _left.y = -((building.size_y -1) / 2f);
        Left.transform.localPosition = _left;

        _right.x = building.size_x;
        _right.y = -((building.size_y -1) / 2f);
        Right.transform.localPosition = _right;
    }
}
