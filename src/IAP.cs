/*
 * A store purchase row available between a minimum and a maximum player level. It records what the
 * purchase gives, what it charges, and a prefab for each.
 */
using System;

[Serializable]
public class IAP : BaseDAO {
    public string id;
    public int min_level_available;
    public int max_level_available;
    public string type;
    public string givenName;
    public string reward_id;

    public string givenType;
    public int givenAmount;
    public string givenPrefab;

    public string chargesType;
    public int chargesAmount;
    public string chargesPrefab;

    public string itemPrefab;
    public string descriptionBuy;
}
