/*
 * A speedup row: an amount and a currency for a value range of one type.
 */
using System;

[Serializable]
public class Speedup : BaseDAO {
    public string type;
    public int min_value;
    public int max_value;
    public int amount;
    public string currency;
}
