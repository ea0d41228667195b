/*
 * Gathers every descendant whose name equals gameObjectNameAsTab, depth-first, and shows only the
 * tab at a chosen index. All tabs are hidden on every switch.
 */
using System.Collections.Generic;
using UnityEngine;

public class TabbedImageController : MonoBehaviour
{
    [SerializeField] private string gameObjectNameAsTab;

    [SerializeField] private List<GameObject> tabs = new List<GameObject>();

    private void Start()
    {
        RecursivelyCheckForGameObjectName(transform, gameObjectNameAsTab);
        AllOff();
        ActivateTab(0);
    }

    private void RecursivelyCheckForGameObjectName(Transform parent, string gameObjectName)
    {
        foreach (Transform child in parent)
        {
            if (child == null) continue;

            if (child.name == gameObjectName)
            {
                // Found objects go after any entries assigned in the Inspector, so index 0 is an
                // Inspector entry if there is one.
                tabs.Add(child.gameObject);
            }

            RecursivelyCheckForGameObjectName(child, gameObjectName);
        }
    }

    public void ActivateTab(int index)
    {
        AllOff();
        // The index must be within the list, or the indexer throws. A destroyed entry is skipped
        // after all tabs are hidden.
        if (tabs[index] != null)
        {
            tabs[index].SetActive(true);
        }
    }

    void AllOff()
    {
        foreach (GameObject tab in tabs)
        {
            if (tab != null) tab.SetActive(false);
        }
    }
}
