/*
 * Inspector buttons for testing: one adds addExp experience to the player, and the other gives
 * addCurrency of every configured currency.
 */
using UnityEngine;

public class DebuController : MonoBehaviour
{
	[SerializeField] private int addExp = 1;
    [SerializeField] private int addCurrency = 1;

	public void AddExperience ()
	{
		Singleton<PlayerManager>.Instance.AddPlayerExperience(addExp);
	}

	public void AddAllCurrencies ()
	{
		Singleton<DAO>.Instance.data.Parameters.Currency.ForEach ((currency, index) =>
		{
			Singleton<PlayerManager>.Instance.GiveInGameCurrency(currency.id, addCurrency);
		});
	}
}
