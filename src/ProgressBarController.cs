/*
 * Drives a UI progress bar through a slider and/or a filled image, tweened with DOTween, plus a
 * "current/required" label. The two setters differ only in that the required-amount one replaces
 * the label with "Ready" once the goal is met. Both switch the image colour between the not-filled
 * and filled colours.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class ProgressBarController : MonoBehaviour {
    public Text barText;

    public Slider fillingSlider;
    public Image imageFiller;

    public void SetRequiredAmountBarType(int current, int required, Color colorNotFilled, Color colorFilled) {
        SetBarText(string.Format("{0}/{1}", current, required));
        // Multiplying by 1f forces float division, so 3 of 4 gives 0.75 rather than integer 0.
        SetSliderFilling((current * 1f) / (required * 1f));

        // Reaching or passing the goal, for example 5 of 4, shows a full bar and the filled
        // colour, and starts a second tween to 1.
        if (current >= required) {
            SetBarText("Ready");
            SetFillerColor(colorFilled);
            SetSliderFilling(1f);
        } else {
            SetFillerColor(colorNotFilled);
        }
    }

    public void SetAmountCapacityBarType(int current, int required, Color colorNotFilled, Color colorFilled) {
        SetBarText(string.Format("{0}/{1}", current, required));
        SetSliderFilling((current * 1f) / (required * 1f));

        if (current >= required) {
            SetFillerColor(colorFilled);
            SetSliderFilling(1f);
        } else {
            SetFillerColor(colorNotFilled);
        }
    }

    public void SetBarText(string initialText) {
        if (barText != null) {
            barText.text = initialText;
        }
    }

    public void SetSliderFilling(float fillingPercentage) {
        if (fillingSlider != null) {
            // The value is clamped to 0–1 and eases over 0.15 seconds with an elastic overshoot.
            // Either target may be absent.
            fillingSlider.DOValue(Mathf.Clamp01(fillingPercentage), 0.15f).SetEase(Ease.OutElastic);
        }

        if (imageFiller != null) {
            imageFiller.DOFillAmount(Mathf.Clamp01(fillingPercentage), 0.15f).SetEase(Ease.OutElastic);
        }
    }

    public void SetFillerColor(Color newColor) {
        if (imageFiller != null) {
            imageFiller.color = newColor;
        }
    }

    /// <summary>
    /// Requires a RectTransform on the same object.
    /// </summary>
    public void SetSize(float x, float y) {
        this.GetComponent<RectTransform>().sizeDelta = new Vector2(x, y);
    }
}
