/*
 * A decoration row: an id and the path of its asset.
 */
using System;

[Serializable]
public class Deco : BaseDAO {
    public string id;
    public string asset_path;
}
