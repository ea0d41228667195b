/*
 * An amount of a currency required under one id.
 */
using System;

[Serializable]
public class Required : BaseDAO {
    public string id;
    public string currency_id;
    public int amount;
}
