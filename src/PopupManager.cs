/*
 * Keeps a registry of popup objects, keyed by the names of a container's direct children (this
 * object by default). It also keeps a list of opened popup controllers in the order they were
 * enqueued, which they join and leave through EnqueuePopup and DequeuePopup. The Escape key hides
 * the most recently enqueued popup or, when none is open, toggles the quit prompt. Clear stops
 * coroutines on each registered popup's first MonoBehaviour and empties both collections.
 */
using System.Collections.Generic;
using System.Linq;
using Jalvinix.Common;
using UnityEngine;
using UnityEngine.UI;

public class PopupManager : Singleton<PopupManager> {
    private bool ready = false;
    /// <summary>
    /// Keyed by child object name. Two children with the same name make InitializePopupList throw
    /// on Add.
    /// </summary>
    private Dictionary<string, GameObject> popups = new Dictionary<string, GameObject>();
    
    [SerializeField]
    private List<PopupBaseController> openedPopups = new List<PopupBaseController>();

    public List<GameObject> popupsDebug = new List<GameObject>();

    private void Start()
    {
        //just to debug
        InitializePopupList(gameObject);
        foreach (var p in popups)
            popupsDebug.Add(p.Value);
    }

    public void Clear()
    {
        foreach (var p in popups)
        {
            if (p.Value != null)
            {
                MonoBehaviour c = p.Value.GetComponent<MonoBehaviour>();

                if (c != null)
                    c.StopAllCoroutines();
            }
        }

        popups.Clear();
        openedPopups.Clear();
    }

    public void InitializePopupList(GameObject popupContainer)
    {
        // Clearing first lets the registry be rebuilt from a new container without duplicate-key
        // errors.
        Clear();

        foreach (Transform child in popupContainer.transform)
        {
            popups.Add(child.gameObject.name, child.gameObject);
        }

        ready = true;
    }

    public bool IsReady() {
        return ready;
    }

    public GameObject GetPopup(string name)
    {
        // Builds the registry from this object's children when it is empty, for example after
        // Clear. Unknown names return null.
        if (popups.Count == 0)
        {
            InitializePopupList(gameObject);
        }

        if (popups.ContainsKey(name))
            return popups[name];
        else
            return null;
    }

    public void EnqueuePopup(PopupBaseController popup)
    {
        openedPopups.Add(popup);
    }

    public void DequeuePopup(PopupBaseController popup)
    {
        // Removes every occurrence, so a popup enqueued twice is fully removed.
        openedPopups.RemoveAll(x => x == popup);
    }
    
    private bool DequeuePopup()
    {
        if (openedPopups.Count > 0)
        {
            // Only hides the last entry. The list itself is not changed here; the entry stays
            // until DequeuePopup(popup) is called.
            var popup = openedPopups[openedPopups.Count - 1];
            popup.HidePopup();
            return true;
        }

        return false;
    }

    public int GetOpenPopupsAmount()
    {
        // Counts only popups flagged shouldCountAsOpen.
        return openedPopups.Count(x => x.shouldCountAsOpen);
    }

    public void CloseAllPopups()
    {
        if (openedPopups.Count == 0)
            return;

        //need to be from the last to first or we are going to bug
        for(int i = openedPopups.Count - 1; i>=0; i--)
        {
            // Going from last to first keeps the indices valid if HidePopup removes its entry from
            // the list during the loop.
            var p = openedPopups[i];
            p.HidePopup();
        }
    }

    void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            bool popupClosed = DequeuePopup();

            if (!popupClosed)
            {
                Utils.ToggleQuitGamePopup();
            }
        }
    }
}
