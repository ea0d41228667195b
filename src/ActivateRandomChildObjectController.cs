/*
 * On each enable, optionally deactivates every child, then activates one child chosen at random.
 * With no children nothing happens.
 */
using UnityEngine;
using System;

public class ActivateRandomChildObjectController : MonoBehaviour
{
    [SerializeField]
    bool ensureOtherChildsAreDeactivated = true;

    /// <summary>
    /// Activates a random child object on enable
    /// </summary>
    void OnEnable()
    {
        int childCount = transform.childCount;

        if (childCount > 0)
        {
            if (ensureOtherChildsAreDeactivated)
            {
                for (int i = 0; i < childCount; i++)
                {
                    transform.GetChild(i).gameObject.SetActive(false);
                }
            }

            // The generator is seeded from Unity's generator, so the pick follows
            // UnityEngine.Random's state. Next(childCount) gives 0 to childCount-1, e.g. 0 to 2
            // for three children.
            System.Random random = new System.Random(UnityEngine.Random.Range(0, int.MaxValue));
            int childIndex = random.Next(childCount);
            transform.GetChild(childIndex).gameObject.SetActive(true);
        }
    }
}
