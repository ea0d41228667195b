/*
 * Serializable data for positions and factories. PositionData stores x, y and z, built from a
 * Vector2 with z set to 0 or from a Vector3, and converts back with GetPositionVector3.
 * FactoryData holds an id and a map from int keys to lists of strings, which is empty on
 * construction.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class PositionData
{
    public float x;
    public float y;
    public float z;

    /// <summary>
    /// A Vector2 of (3, 4) becomes (3, 4, 0).
    /// </summary>
    public PositionData (Vector2 vector)
    {
        this.x = vector.x;
        this.y = vector.y;
        this.z = 0;
    }

    public PositionData (Vector3 vector)
    {
        this.x = vector.x;
        this.y = vector.y;
        this.z = vector.z;
    }

    /// <summary>
    /// Keeps the input order, and an empty list gives an empty result.
    /// </summary>
    public static List<PositionData> GetPositionData(List<Vector2> vectors)
    {
        List<PositionData> datas = new List<PositionData>();

        foreach (Vector2 vector in vectors)
        {
            datas.Add(new PositionData(vector));
        }

        return datas;
    }

    public Vector3 GetPositionVector3 ()
    {
        return new Vector3(x, y, z);
    }
}

[Serializable]
public class FactoryData
{
    public string factoryId;
    public Dictionary<int, List<string>> columnPositionAndContent;

    /// <summary>
    /// The worldId argument is stored as factoryId.
    /// </summary>
    public FactoryData(string worldId)
    {
        this.factoryId = worldId;
        this.columnPositionAndContent = new Dictionary<int, List<string>>();

    }
}
