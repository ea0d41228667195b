/*
 * Shows a reward's quantity and, for currency or experience rewards, an icon; other reward types
 * get the amount text only.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class RewardItemGenericController : MonoBehaviour
{
    [SerializeField]
    Transform asset;
    [SerializeField]
    Text amountText;

    public void Init(Reward reward)
    {
        amountText.text = reward.quantity.ToString();

        if (reward.typeEnum == RewardTypes.CURRENCY)
        {
            // The icon path comes from the currency row that matches the item id.
            AssetHelper.InstantiateAsset(Singleton<DAO>.Instance.data.Parameters.Currency
                .Where(x => x.id == reward.itemId).Select(y => y.asset_ui).FirstOrDefault(), asset, false);
        }

        if (reward.typeEnum == RewardTypes.XP)
        {
            AssetHelper.InstantiateXPIcon(asset.transform, false);
        }
    }
}
