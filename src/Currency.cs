/*
 * A currency row with its maximum amount, text keys, assets, storage id and gem value.
 */
using System;
using System.Linq;

[Serializable]
public class Currency : BaseDAO {

    public string id;
    public string titleKey;
    public string descriptionKey;
    public string name;
    public int max;
    public string asset_minigame;
    public string asset_ui;
    public string storage_id;
    public int gem_value;

    /// <summary>
    /// Returns the max of the currency with this id, or 0 when no currency has that id. It reads
    /// through GetDatamodel rather than data.
    /// </summary>
    public static int GetCurrencyMaximum(string currencyId) {
        var currencyToCheck = DAO.Instance.GetDatamodel().Parameters.Currency.Where(x => x.id == currencyId).FirstOrDefault();
        if(currencyToCheck != null) {
            return currencyToCheck.max;
        }
        return 0;
    }
}
