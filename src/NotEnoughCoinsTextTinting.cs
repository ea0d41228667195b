/*
 * Tints a Text label with notEnoughColor when the player's amount of the chosen currency is below
 * the number shown in the label, and with originalColor otherwise. It recolors when enabled, when
 * requiredCoins is set and whenever PlayerManager reports a change in that currency.
 */
using UnityEngine;
using UnityEngine.UI;

public class NotEnoughCoinsTextTinting : MonoBehaviour
{

    private int _requiredCoins;

    public Text textToTint;

    public CurrenciesEnum currency;

    public Color notEnoughColor = new Color(254f / 255f, (float)52 / 255, 52f / 255);
    public Color originalColor = new Color(1f, 1f, 1f, 1f);

    /// <summary>
    /// Falls back to the Text on this object when none is assigned, and caches it in textToTint.
    /// </summary>
    private Text _textToTint
    {
        get
        {
            if (textToTint == null && gameObject != null)
            {
                textToTint = gameObject.GetComponent<Text>();
            }
            return textToTint;
        }
    }

    public int requiredCoins
    {
        get
        {
            return _requiredCoins;
        }

        set
        {
            _requiredCoins = value;
            UpdateColor();
        }
    }

    void OnEnable()
    {
        if (Singleton<InitializationManager>.Instance.IsReady())
        {
            // Removing the handler before adding it keeps a single subscription across repeated
            // enables. Nothing is subscribed if initialization is not ready at enable time.
            Singleton<PlayerManager>.Instance.OnChangeInGameCurrency -= _CurrencyChangedProxy;
            Singleton<PlayerManager>.Instance.OnChangeInGameCurrency += _CurrencyChangedProxy;
            UpdateColor();
        }
    }

    void OnDisable()
    {
        if (Singleton<InitializationManager>.Instance != null && Singleton<InitializationManager>.Instance.IsReady()
            && Singleton<PlayerManager>.Instance != null)
        {
            Singleton<PlayerManager>.Instance.OnChangeInGameCurrency -= _CurrencyChangedProxy;
        }
    }
    
    /// <summary>
    /// Updates the text color to signal if the price x product is ok or not
    /// </summary>
    public void UpdateColor()
    {
        if (_textToTint == null)
        {
            return;
        }

        int requiredCoins = int.MaxValue;
        // The amount compared is parsed from the label text, e.g. "250" needs 250 coins. Any
        // non-numeric text leaves the color as it is.
        if(!int.TryParse(textToTint.text, out requiredCoins))
        {
            // Text is no longer dealing with a parseable price
            return;
        }

        bool hasRequiredCoins = true;
        if (Singleton<PlayerManager>.Instance.GetInGameCurrencyAmount(currency.ToString()) < requiredCoins)
        {
            hasRequiredCoins = false;
        }

        if (!hasRequiredCoins)
        {
            _textToTint.color = notEnoughColor;
        }
        else
        {
            _textToTint.color = originalColor;
        }
    }

    void _CurrencyChangedProxy(string currencyName, int oldAmount, int newAmount, bool newCurrency = false, Vector3? worldPositionChangeOrigin = null)
    {
        // Only events whose name matches the enum value's ToString trigger a recolor.
        if (currencyName == currency.ToString())
        {
            UpdateColor();
        }
    }
}
