/*
 * Maps an id to a route string.
 */
using System;

[Serializable]
public class Route : BaseDAO {
    public string id;
    public string route;
}
