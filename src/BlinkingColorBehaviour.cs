/*
 * Each enable builds a new endless two-step colour sequence from the Image's current colour, and
 * each disable kills it and puts that colour back.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Blinks its Image between its own colour and blinkColor while enabled.
/// </summary>
public class BlinkingColorBehaviour : MonoBehaviour
{
    [SerializeField] Image image;
    [SerializeField] Color blinkColor = Color.yellow;
    [SerializeField] float halfPeriod = 0.5f;

    Color originalColor;
    Sequence blink;

    void OnEnable()
    {
        if (image == null)
        {
            image = GetComponent<Image>();
        }
        // Read again at every enable, which is safe because OnDisable restores it first. With the
        // default halfPeriod of 0.5, one full blink takes 1 second.
        originalColor = image.color;
        blink = DOTween.Sequence();
        blink.Append(image.DOColor(blinkColor, halfPeriod));
        blink.Append(image.DOColor(originalColor, halfPeriod));
        blink.SetLoops(-1);
    }

    void OnDisable()
    {
        blink.Kill();
        image.color = originalColor;
    }
}
