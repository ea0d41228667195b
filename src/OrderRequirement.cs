/*
 * A currency and the amount of it an order needs, grouped by id.
 */
using System;

[Serializable]
public class OrderRequirement : BaseDAO {

    public string id;
    public string currencyId;
    public int amount;
}
