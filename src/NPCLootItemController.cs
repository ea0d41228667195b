/*
 * Places a currency's UI asset into the loot slot.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class NPCLootItemController : MonoBehaviour
{
	[SerializeField]
	private Transform slotLoot;

	public void Init(Currency c) {
		AssetHelper.InstantiateAsset(c.asset_ui, slotLoot);
	}
}
