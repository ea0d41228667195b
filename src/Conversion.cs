/*
 * Holds a currency, an amount range, a charging currency and a factor.
 */
using System;

[Serializable]
public class Conversion : BaseDAO {

    public string currency_id;
    public int min_amount;
    public int max_amount;
    public string charging_currency_id;
    public float factor;
}
