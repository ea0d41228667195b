/*
 * A storage amount for each storage id and level, with a required id.
 */
using System;

[Serializable]
public class Storage : BaseDAO {

    public string storage_id;
    public int level;
    public int amount;
    public string required_id;
}
