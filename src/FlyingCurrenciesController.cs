/*
 * Animates currency and experience gains as icons flying from a world point to a per-currency
 * waypoint, using pooled objects. After initialization it prebuilds maxAmountOfCurrencies inactive
 * icons each for COIN, GEM and EXP, then subscribes to PlayerManager's currency and experience
 * events. A gain is split into at most maxAmountOfCurrencies icons, and each runs
 * FlyingCurrencies. That coroutine takes an icon from the pool, places it near the origin and
 * hands it to CurvyFlyingBehaviour. On arrival the icon is recycled and
 * FlyingCurrenciesEventsManager is notified.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.SceneManagement;
using DG.Tweening;
using System.Linq;
using System.Collections.Generic;

public class FlyingCurrenciesController : MonoBehaviour {
	[SerializeField]
    private GameObject flyingCurrency;
	[SerializeField]
	private Transform GemWaypoint;
	[SerializeField]
	private Transform CoinWaypoint;
	[SerializeField]
	private Transform EXPWaypoint;
	[SerializeField]
	private Transform OtherWaypoint;
	[SerializeField]
	private Transform Pool;
	[SerializeField]
    private int maxAmountOfCurrencies;

    /// <summary>
    /// Both dictionaries always get the same keys together. Each icon sits in exactly one list:
    /// pooled while idle, used while flying.
    /// </summary>
    Dictionary<string, List<GameObject>> pooledCurrencies = new Dictionary<string, List<GameObject>>();
    Dictionary<string, List<GameObject>> usedCurrencies = new Dictionary<string, List<GameObject>>();

    [SerializeField]
    private float flyCurrencyTime;

    IEnumerator Start () 
	{
		// Wait for loading
		while (!Singleton< InitializationManager >.Instance.IsReady()) {
			yield return null;
		}
        InitPool();

        Singleton<PlayerManager>.Instance.OnChangeInGameCurrency += PlayerManager_OnChangeInGameCurrency;
        Singleton<PlayerManager>.Instance.OnChangePlayerExperience += PlayerManager_OnChangePlayerExperience;
    }

    private void InitPool()
    {
        Currency coinCurrency = Singleton<DAO>.Instance.data.Parameters.Currency.FirstOrDefault(x => x.id == "COIN");
        Currency gemCurrency = Singleton<DAO>.Instance.data.Parameters.Currency.FirstOrDefault(x => x.id == "GEM");

        // Key checks stop Add from throwing on duplicate keys if the pool is built again.
        if (!pooledCurrencies.ContainsKey("COIN"))
        {
            pooledCurrencies.Add("COIN", new List<GameObject>());
            usedCurrencies.Add("COIN", new List<GameObject>());
        }
        if (!pooledCurrencies.ContainsKey("GEM"))
        {
            pooledCurrencies.Add("GEM", new List<GameObject>());
            usedCurrencies.Add("GEM", new List<GameObject>());
        }
        if(!pooledCurrencies.ContainsKey("EXP"))
        {
            pooledCurrencies.Add("EXP", new List<GameObject>());
            usedCurrencies.Add("EXP", new List<GameObject>());
        }


        // Builds maxAmountOfCurrencies icons per key, 3 × maxAmountOfCurrencies in all, parked
        // inactive under Pool.
        for (int i = 0; i < maxAmountOfCurrencies; i++)
        {
            GameObject go;

            go = AssetHelper.InstantiateAsset<GameObject>(flyingCurrency, Pool, false);
            AssetHelper.InstantiateAsset(coinCurrency.asset_ui, go.transform, false);
            pooledCurrencies["COIN"].Add(go);
            go.SetActive(false);

            go = AssetHelper.InstantiateAsset<GameObject>(flyingCurrency, Pool, false);
            AssetHelper.InstantiateAsset(gemCurrency.asset_ui, go.transform, false);
            pooledCurrencies["GEM"].Add(go);
            go.SetActive(false);

            go = AssetHelper.InstantiateAsset<GameObject>(flyingCurrency, Pool, false);
            // EXP icons get their visual from InstantiateXPIcon, not from a currency definition.
            AssetHelper.InstantiateXPIcon(go.transform, false);
            pooledCurrencies["EXP"].Add(go);
            go.SetActive(false);
        }

    }
    #region general

    private void PlayerManager_OnChangePlayerExperience(long newExperience, long deltaExperience, int level, bool changedMyLevel, Vector3? worldPositionChangeOrigin = default(Vector3?))
    {
        // At most maxAmountOfCurrencies icons fly. Example: delta 25 with a max of 10 gives 10
        // icons carrying 2 points each, the last one also the remainder of 5; a negative delta
        // flies none.
        int cappedDelta = Mathf.Min((int)deltaExperience, maxAmountOfCurrencies);
        // Each icon gets the running experience value it starts from. Example: new 125, delta 25,
        // max 10 gives start values 100, 102, …, 118. The casts to int truncate the long values.
        int tempNewAmount = (int)newExperience - (int)deltaExperience;
        int expPerTick = cappedDelta != 0 ? (int)deltaExperience / cappedDelta : 0;

        for (int i = 0; i < cappedDelta; i++)
        {
            StartCoroutine(FlyingCurrencies(i, "EXP", tempNewAmount, i == cappedDelta - 1 ? expPerTick + (int)deltaExperience % cappedDelta : expPerTick, worldPositionChangeOrigin));
            tempNewAmount += expPerTick;
        }
    }

    private void PlayerManager_OnChangeInGameCurrency(string currencyName, int oldamount, int newAmount, bool newCurrency = false, Vector3? worldPositionChangeOrigin = default(Vector3?))
    {
        // Only gains fly; decreases produce no icons.
        if (newAmount > oldamount)
        {
            int cappedNewAmount = Mathf.Min(newAmount - oldamount, maxAmountOfCurrencies);

            for (int i = 0; i < cappedNewAmount; i++)
            {
                int totalDelta = newAmount - oldamount;
                // Each icon's value is a cumulative share, truncated. Example: old 100, new 125,
                // max 10 gives 2, 5, 7, 10, 12, 15, 17, 20, 22, 25. For currencies the arrival
                // event passes only the name, so this value is not forwarded.
                int newAmountForThisCurr = (int)((float)(i + 1) / (float)cappedNewAmount * (float)totalDelta);
                StartCoroutine(FlyingCurrencies(i, currencyName, oldamount, newAmountForThisCurr, worldPositionChangeOrigin));
            }
        }
    }

    private IEnumerator FlyingCurrencies(int count, string currencyName, int oldAmount, int earnedAmount,  Vector3? worldPositionChangeOrigin = default(Vector3?))
    {
        if(flyCurrencyTime > 0)
        {
            // Staggers launches by count / flyCurrencyTime / 100 seconds. Example: flyCurrencyTime
            // 1 and count 5 wait 0.05 s.
            float percentageOfTime = (float)count / flyCurrencyTime;
            yield return new WaitForSeconds(percentageOfTime / 100f);
        }

        GameObject go = this.GetGameObject(currencyName);

        // Null means this key's pool was empty because more icons were in flight than pooled, so
        // this icon is skipped.
        if (go == null)
        {
            yield break;
        }

        go.SetActive(true);

        go.transform.position = GetOriginPositionForFlyingCurrency(worldPositionChangeOrigin);

        Transform flyTo = OtherWaypoint;

        if (go != null)
        {
            if (currencyName == "GEM")
            {
                flyTo = GemWaypoint;
            }
            else if (currencyName == "COIN")
            {
                flyTo = CoinWaypoint;
            }
            else if (currencyName == "EXP")
            {
                flyTo = EXPWaypoint;
            }
            else
            {
                flyTo = OtherWaypoint;
            }
        }

        float rotations = Random.Range(1f, 3f);
        // On arrival the icon is recycled first, then the event fires. EXP passes its start value
        // and share; other currencies pass only their name.
        Jalvinix.Common.Utils.AddUniqueComponent<CurvyFlyingBehaviour>(go).SetDestination(flyTo, this.flyCurrencyTime, (() => {
            Recycle(go, currencyName);
            if (currencyName == "EXP")
            {
                Singleton<FlyingCurrenciesEventsManager>.Instance.TriggerExpReceivedEvent(oldAmount, earnedAmount);
            }
            else
            {
                Singleton<FlyingCurrenciesEventsManager>.Instance.TriggerCurrencyReceivedEvent(currencyName);
            }
        }), Ease.InOutSine, 0.0f);
    }

    private Vector3 GetOriginPositionForFlyingCurrency(Vector3? worldPositionChangeOrigin = default(Vector3?))
    {
        Vector3 originPosition = this.transform.position;
        if (worldPositionChangeOrigin.HasValue)
        {
            originPosition = worldPositionChangeOrigin.Value;
        }

        // A random offset of up to ±0.3 on x and y keeps icons from stacking on one point.
        originPosition.x += Random.Range(-0.3f, 0.3f);
        originPosition.y += Random.Range(-0.3f, 0.3f);

        return originPosition;
    }

    /// <summary>
    /// For an unknown key it builds a new pool, then retries once; the retry finds the key, so the
    /// recursion ends. For a known key whose list is empty it returns null.
    /// </summary>
    private GameObject GetGameObject(string currencyName)
    {
        if (pooledCurrencies.ContainsKey(currencyName))
        {
            if (pooledCurrencies[currencyName].Count > 0)
            {
                GameObject go = pooledCurrencies[currencyName][0];
                // Remove by value drops the first matching entry, which is the element at index 0.
                pooledCurrencies[currencyName].Remove(pooledCurrencies[currencyName][0]);
                usedCurrencies[currencyName].Add(go);
                return go;
            }
        }
        else
        {
            this.AddCurrencyOnTheFly(currencyName);
            return GetGameObject(currencyName);
        }

        return null;
    }

    private void Recycle(GameObject go, string currencyName)
    {
        usedCurrencies[currencyName].Remove(go);
        pooledCurrencies[currencyName].Add(go);
        // A recycled icon returns to Pool's position, inactive, ready for reuse.
        go.transform.position = Pool.position;
        go.SetActive(false);
    }

    private void AddCurrencyOnTheFly(string currencyName)
    {
        // Currencies other than COIN, GEM and EXP get their pool here the first time one flies,
        // built from the definition's asset_ui.
        Currency cur = Singleton<DAO>.Instance.data.Parameters.Currency.FirstOrDefault(x => x.id == currencyName);
        
        if (!pooledCurrencies.ContainsKey(currencyName))
        {
            pooledCurrencies.Add(currencyName, new List<GameObject>());
            usedCurrencies.Add(currencyName, new List<GameObject>());
        }

        for (int i = 0; i < maxAmountOfCurrencies; i++)
        {
            GameObject go;

            go = AssetHelper.InstantiateAsset<GameObject>(flyingCurrency, Pool, false);
            AssetHelper.InstantiateAsset(cur.asset_ui, go.transform, false);
            pooledCurrencies[currencyName].Add(go);
            go.SetActive(false);
        }
    }
    #endregion

    void OnDestroy()
    {
        // Both event handlers are removed together, and only when PlayerManager's instance is not
        // null.
        if (Singleton<PlayerManager>.Instance != null)
        {
            Singleton<PlayerManager>.Instance.OnChangeInGameCurrency -= PlayerManager_OnChangeInGameCurrency;
            Singleton<PlayerManager>.Instance.OnChangePlayerExperience -= PlayerManager_OnChangePlayerExperience;
        }
    }
}
