using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Listens to currency received events
/// CurrencyChange event calls this script which should apply the appropriate animation to our UI elements
/// </summary>
public abstract class AbstractReceivedListener : MonoBehaviour {
    /// <summary>
    /// Subclasses pick the value by applier type: ratio for sliders, amount for tally numbers,
    /// customText for text changers.
    /// </summary>
    [SerializeField] protected List<AnimationApplierController> objectsToAnimate = new List<AnimationApplierController>();
    /// <summary>
    /// These values must be set before the receive event fires; the handlers only read them.
    /// </summary>
    protected int currentAmount;
    protected int totalAmount;
    protected string customText;

    public void SetCurrentAmount(int amount)
    {
        currentAmount = amount;
    }

    public void SetTotalAmount(int amount)
    {
        totalAmount = amount;
    }

    public void SetCustomText(string text)
    {
        customText = text;
    }
}
