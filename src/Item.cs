/*
 * An item row tied to a building, with a currency, amount, recipe id, sort order and time.
 */
using System;

[Serializable]
public class Item : BaseDAO {
    public string building_id;
    public string currency_id;
    public int sort;
    public int amount;
    public string recipe_id;
    public int time_it_takes;
    public string accelerates_with_currency;
}
