/*
 * Receives Unity's OnMouseDown callback for clicks on this object's collider; the handler body is
 * empty.
 */
using UnityEngine;

public class UIToMinigameBuildingController : MonoBehaviour
{
    private void OnMouseDown()
    {
    }
}
