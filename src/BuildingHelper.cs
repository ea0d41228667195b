/*
 * Derives a building's construction phase from saved player data and lists the grid cells an
 * object's collider covers.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public static class BuildingHelper
{
    public static BuildingPhase GetBuildingPhase(string instanceId)
    {
        BuildingData buildingData = Singleton<PlayerManager>.Instance.GetBuildingData(instanceId);
        return GetBuildingPhase(buildingData);
    }

    /// <summary>
    /// Phase order: no data gives NONE, redeemed gives OPERATIVE, a past construction time gives
    /// READY_TO_OPEN, and anything else is CONSTRUCTING.
    /// </summary>
    public static BuildingPhase GetBuildingPhase(BuildingData buildingData)
    {
        if (buildingData == null)
        {
            return BuildingPhase.NONE;
        }

        if (buildingData.redeemed)
        {
            return BuildingPhase.OPERATIVE;
        }

        if (buildingData.whenItsConstructed < DateTime.Now && !buildingData.redeemed)
        {
            return BuildingPhase.READY_TO_OPEN;
        }

        return BuildingPhase.CONSTRUCTING;
    }

    public static List<Vector2> GetPositionsForObject(GameObject theBuilding, Vector3? pos = null)
    {
        if (pos == null)
            pos = theBuilding.transform.position;

        BoxCollider2D collider = theBuilding.GetComponent<BoxCollider2D>();
        // A 1x1 collider yields just the anchor cell.
        if (collider.size.x == 1 && collider.size.y == 1)
        {
            List<Vector2> singlePosition = new List<Vector2>();
            singlePosition.Add(new Vector2(pos.Value.x, pos.Value.y));
            return singlePosition;
        }

        List<Vector2> positions = new List<Vector2>();
        Vector3 p = pos.Value;
        // Cells grow rightward in x and downward in y from the anchor. For a 2x2 at (5, 5) this
        // gives (5, 5), (5, 4), (6, 5) and (6, 4).
        for (int i = 0; i < collider.size.x; i++)
        {
            for (int j = 0; j < collider.size.y; j++)
            {
                positions.Add(new Vector2(p.x + i, p.y - j));
            }
        }
        return positions;
    }
}
