/*
 * One grid cell of a factory with floor, middle and ceiling layers.
 */
using System;

[Serializable]
public class Grid : BaseDAO {
    public string factory_id;
    public int pos_x;
    public int pos_y;
    public string floor;
    public string middle;
    public string ceiling;
}
