/*
 * Pairs a building id with a list of positions, storing both exactly as passed.
 */
using System.Collections.Generic;
using UnityEngine;

public class GridElement 
{
    public string buildingId;
    public List<PositionData> position;

    public GridElement(string buildingId, List<PositionData> position)
    {
        this.buildingId = buildingId;
        this.position = position;
    }
}
