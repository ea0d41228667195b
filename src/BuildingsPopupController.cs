/*
 * Fills a grid with one entry per configured building except MAIN and BLOCKED_SPACE types, ordered
 * by level needed, then shows only entries whose object name contains the current filter. Start
 * waits for initialization before the first fill.
 */
using Jalvinix.Common;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class BuildingsPopupController : PopupBaseController
{
    [Header("BuildingInfo")]
    [SerializeField]
    private GridLayoutGroup grid;

    [SerializeField]
    private GameObject uiBuilding;

    [SerializeField]
    private Button ShowThisTabFirstButton;

    /// <summary>
    /// Kept across calls, so Init without a filter reapplies the last one chosen.
    /// </summary>
    string currentFilterType = "PRODUCTION";

    private IEnumerator Start()
    {
        while (!InitializationManager.Instance.IsReady())
        {
            yield return null;
        }

        Init(currentFilterType);
    }

    public void Init(string filterType = null)
    {
        grid.transform.RemoveAllChildren();
        List<Building> list = DAO.Instance.data.Elements.Building.Where(x => x.type != BuildingType.MAIN.ToString()).Where(x => x.type != BuildingType.BLOCKED_SPACE.ToString()).OrderBy(x => x.level_needed).ToList();
        foreach (Building b in list)
        {
            GameObject go = Instantiate(uiBuilding, grid.transform, false);
            UIBuildingController proxy = go.GetComponent<UIBuildingController>();
            proxy.Init(b, this);
        }
        FilterList(string.IsNullOrEmpty(filterType) ? currentFilterType : filterType);
    }

    public void FilterList(string type)
    {
        currentFilterType = type;
        foreach (Transform ba in grid.transform)
        {
            // A case-sensitive substring test on the entry's GameObject name, e.g. "PRODUCTION"
            // shows any entry whose name contains it.
            if (ba.name.IndexOf(type) != -1)
            {
                ba.gameObject.SetActive(true);
            }
            else
            {
                ba.gameObject.SetActive(false);
            }
        }

    }

}
