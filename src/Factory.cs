/*
 * A factory row with its content data id, asset paths, name, grid rows and columns, and background
 * music.
 */
using System;

[Serializable]
public class Factory : BaseDAO {
    public string id;
    public string contentDataId;
    public string backgroundAssetPath;
    public string collectionAssetPath;

    public string factoryName;
    public int factoryRows;
    public int factoryCols;
    public string backgroundMusic;
}
