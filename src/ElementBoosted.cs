/*
 * Links a boost id to a boosted element of a given type, with a factor.
 */
using System;

[Serializable]
public class ElementBoosted : BaseDAO {

    public string boost_id;
    public string type;
    public string element;
    public float factor;
}
