/*
 * A boost row giving currency and experience factors for a boosted element from a player level.
 */
using System;

[Serializable]
public class Boost : BaseDAO {

    public string id;
    public string type;
    public string element_boosted_id;
    public int playerLevel;
    public int availableFor;
    public float currency_boost;
    public float experience_boost;
}
