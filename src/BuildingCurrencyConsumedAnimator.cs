/*
 * While enabled, listens for BuildingController.OnCurrencyConsumed and spawns one floating label
 * per consumed currency. Each label shows the currency's sprite and "-amount" and starts on the
 * canvas 1.5 world units above the building art. It then moves toward the building's y and fades,
 * with a staggered start, and is destroyed when its tweens end.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Linq;
using DG.Tweening;
using TMPro;
using UnityEngine.UI;

public class BuildingCurrencyConsumedAnimator : MonoBehaviour
{
    [SerializeField] private CurrencyConsumedBehaviour _prefab;
    [SerializeField] private RectTransform _canvasRect;

    public float animDuration = 2;
    public float delayBetweenCurriencies = 0.5f;
    
    private void OnEnable()
    {
        BuildingController.OnCurrencyConsumed += CreateAndAnimate;
    }

    private void OnDisable()
    {
        BuildingController.OnCurrencyConsumed -= CreateAndAnimate;
    }

    private void CreateAndAnimate(List<string> currencies, List<int> amounts, BuildingController building)
    {
        var buildingPos = building.buildingArt.transform.position;

        // currencies and amounts are parallel lists, and index i pairs a currency with its amount.
        for (int i = 0; i < currencies.Count; i++)
        {
            var currency = Singleton<DAO>.Instance.data.Parameters.Currency.FirstOrDefault(x => x.id == currencies[i]);
            // asset_ui is a Resources path to a prefab whose Image sprite is reused for the label.
            var currencyImage = Resources.Load<Image>(currency.asset_ui);
            
            var behaviour = _prefab.InstantiateAsset<CurrencyConsumedBehaviour>(transform, false);
            behaviour.Init( currencyImage.sprite, $"-{amounts[i]}");

            var aux = new Vector3(buildingPos.x, buildingPos.y + 1.5f, buildingPos.z);
            var viewPoint =  WorldToCanvasHelper.WorldToCanvasPosition(_canvasRect, Camera.main, aux);

            behaviour._rectTransform.anchoredPosition = (Vector2)viewPoint;
            // With a 0.5 second stagger, the third currency starts at 1.0 second.
            Animate(behaviour, delayBetweenCurriencies * i, buildingPos.y);
        }
        
    }

    private void Animate(CurrencyConsumedBehaviour behaviour, float delay, float endY)
    {
        behaviour._rectTransform.DOMoveY(endY,  animDuration).SetDelay(delay).SetEase(Ease.OutCirc);
        behaviour._canvasGroup.DOFade(0, animDuration).SetDelay(delay).SetEase(Ease.OutBack);
        // Destruction waits for the delay plus the duration, so the third label is removed at 3
        // seconds with the defaults.
        Destroy(behaviour.gameObject, delay + animDuration);
    }
}
