/*
 * Holds the parts of one consumed-currency label. Awake caches the RectTransform and CanvasGroup
 * that the animator tweens, and Init sets the icon and amount text.
 */
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class CurrencyConsumedBehaviour : MonoBehaviour
{
    public RectTransform _rectTransform;
    public CanvasGroup _canvasGroup;

    [SerializeField] private Image _currencyImage;
    [SerializeField] private TextMeshProUGUI _amount;

    private void Awake()
    {
        // Awake overwrites any value assigned in the inspector.
        _rectTransform = GetComponent<RectTransform>();
        _canvasGroup = GetComponent<CanvasGroup>();
    }

    public void Init(Sprite sprite, string amount)
    {
        _currencyImage.sprite = sprite;
        _amount.text = amount;
    }
}
