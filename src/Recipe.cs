/*
 * A recipe ingredient row, with a check that the player has enough of every ingredient.
 */
using System.Collections.Generic;

[System.Serializable]
public class Recipe : BaseDAO {
    public string id;
    public string currency_id;
    public int amount;

    public static bool IsRecipeFulfilled(List<Recipe> recipe) {

        bool isFullfilled = true;
        foreach(var req in recipe) {
            // The &= goes on checking every ingredient even after one fails. An empty list counts
            // as fulfilled.
            isFullfilled &= PlayerManager.Instance.CheckIfEnoughCurrency(req.currency_id, req.amount);
        }

        return isFullfilled;
    }
}
