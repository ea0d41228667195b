/*
 * Keeps only the children near the camera active. Each camera move restarts a check, which
 * activates every child within the camera size plus a margin of the camera position and
 * deactivates the others. The child list is rebuilt when the grid is placed, and also before a
 * check when dynamicObjects is set or the list is empty.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class AutoShowHideIfSeen : MonoBehaviour
{
    [Tooltip("check this if you want to update the internal list every time that we check the camera")]
    public bool dynamicObjects;
    GridObjectController goc;
    Coroutine checkIfSeenRoutine;

    /// <summary>
    /// These margins are added to orthographicSize, so at size 5 a child stays shown within 7 units
    /// in x and 8 in y.
    /// </summary>
    float tolX = 2f;
    float tolY = 3f;

    List<Transform> transforms = new List<Transform>();

    void Start()
    {
        Singleton<GridController>.Instance.OnGridPlaced += GridInitialized;
        DragCameraController.OnChangeCameraPosition += CheckIfSeen;
        goc = GetComponent<GridObjectController>();
    }

    void OnDestroy()
    {
        DragCameraController.OnChangeCameraPosition -= CheckIfSeen;
        // Guards teardown, when the GridController instance may already be gone.
        if (Singleton<GridController>.Instance != null)
            Singleton<GridController>.Instance.OnGridPlaced -= GridInitialized;
    }

    public void GridInitialized()
    {
        transforms.Clear();
        foreach (Transform child in transform)
        {
            transforms.Add(child);
        }
    }

    void CheckIfSeen(float x, float y)
    {
        // Stops the previous check so that only one check runs at a time.
        if (checkIfSeenRoutine != null)
        {
            StopCoroutine(checkIfSeenRoutine);
        }

        checkIfSeenRoutine = StartCoroutine(_checkIfSeen(x, y));
    }

    IEnumerator _checkIfSeen(float x, float y)
    {
        if(dynamicObjects|| (transforms.Count == 0))
            GridInitialized();

        float cameraSize = Camera.main.orthographicSize;

        float localTolX = tolX + cameraSize;
        float localTolY = tolY + cameraSize;

        List<Transform> filteredList = new List<Transform>();

        for (int i = 0; i < transforms.Count; i++)
        {
            Vector3 pos = transforms[i].position;

            // Strict comparisons hide a child that lies exactly on the margin.
            if (Mathf.Abs(pos.x - x) < localTolX && Mathf.Abs(pos.y - y) < localTolY)
            {
                transforms[i].gameObject.SetActive(true);
                filteredList.Add(transforms[i]);
            }
        }

        for(int i = 0; i < transforms.Count; i++)
        {
            // Only children that are still active and outside the range are switched off, which
            // leaves inactive ones untouched.
            if(transforms[i].gameObject.activeSelf && !filteredList.Contains(transforms[i]))
            {
                transforms[i].gameObject.SetActive(false);
            }
        }

        yield return null;
    }
}
