using UnityEngine;
using UnityEngine.UI;

public class PayButtonController : MonoBehaviour
{
    [SerializeField] private Transform currencyTransform;
	[SerializeField] private Text value;
	[SerializeField] private Color ButtonColor;
	[SerializeField] private Image buttonImage;
	[SerializeField] private NotEnoughCoinsTextTinting tinting;



    // Use this for initialization
    public void Init (Currency c, int amountRequired) 
	{
		value.text =amountRequired.ToString();
        // Instantiate new Currency icon from the prefab and plug it in the transform
        AssetHelper.InstantiateAsset(c.asset_ui, currencyTransform);
		
		// The currency id must match a CurrenciesEnum name, ignoring case, or Enum.Parse throws.
		tinting.currency=(CurrenciesEnum)System.Enum.Parse(typeof(CurrenciesEnum), c.id, true);
		tinting.UpdateColor();
    }
}
