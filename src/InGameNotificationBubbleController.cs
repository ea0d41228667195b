/*
 * Drives one notification bubble. It sets the count text and shows or hides the bubble, either
 * through a TadaAnimationBehaviour on the same object or, when none is attached, by restoring or
 * clearing the image colour. Setting iconColor tints the image and also overwrites bubbleColor.
 */
using Jalvinix.Common.Procedural;
using UnityEngine;
using UnityEngine.UI;

public class InGameNotificationBubbleController : MonoBehaviour {
    [SerializeField] private Text notificationText;
    [SerializeField] private Image bubbleImage;
    [SerializeField] private Color bubbleColor;

    private Color originalColor;
    private Color _iconColor;

    public Color iconColor
    {
        get { return _iconColor; }
        set {
            _iconColor = value;
            bubbleImage.color = _iconColor;
            bubbleColor = _iconColor;
        }
    }

    private TadaAnimationBehaviour animationBehavior;
    private ScaleAnimationBehaviour scaleAnimationBehavior;

    private void Awake()
    {
        animationBehavior = GetComponent<TadaAnimationBehaviour>();
        scaleAnimationBehavior = GetComponent<ScaleAnimationBehaviour>();
    }

    private void OnEnable()
    {
        // The serialized colour is captured on each enable so that Show can restore it after Hide
        // has cleared the image.
        originalColor = bubbleColor;
        if (bubbleImage != null) {
            iconColor = bubbleColor;
        }
    }

    public void SetText(string _text)
    {
        if (notificationText != null) {
            notificationText.text = _text;
        }
        if (scaleAnimationBehavior != null) {
            // Each text change also plays a scale pulse when a ScaleAnimationBehaviour is
            // attached.
            scaleAnimationBehavior.TriggerRandomScale(0.45f);
        }
    }

    public void Show()
    {
        if (animationBehavior != null) {
            animationBehavior.TriggerTadaAnimation(false);
        } else {
            iconColor = originalColor;
        }
    }

    public void Hide()
    {
        if (animationBehavior != null) {
            animationBehavior.TriggerTadaAnimation(true);
        } else {
            bubbleImage.color = Color.clear;
        }
    }
}
