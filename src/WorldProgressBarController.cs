/*
 * World-space progress bar built from background and filler SpriteRenderers, with an optional
 * TextMeshPro label. SetFilling shrinks the filler along one axis to a 0–1 fraction and moves it
 * so its left or bottom edge stays put. In the editor outside play mode, OnDrawGizmos outlines the
 * background and reapplies the inspector sizes, colours and filling for a live preview. At
 * runtime, SetFillSize must run before SetFilling, because the original sizes it scales from start
 * at 0.
 */
using TMPro;
using UnityEngine;

public class WorldProgressBarController : MonoBehaviour {
    [Header("Fill values")]
    [SerializeField]
    private SpriteRenderer spriteFiller;
    [SerializeField]
    private Color fillingColor;
    [SerializeField]
    private TextMeshPro textPro;

    [SerializeField]
    private FillingDirection fillingDirection;

    [Header("Background values")]
    [SerializeField]
    private SpriteRenderer spriteBg;
    [SerializeField]
    private Color backgroundColor;

    [Header("Editor values")]
    [SerializeField]
    private float bgWidth;
    [SerializeField]
    private float bgHeight;
    [SerializeField]
    private float fillWidth;
    [SerializeField]
    private float fillHeight;

    /// <summary>
    /// Only SetBgSize and SetFillSize set these. Until then they are 0, so SetFilling would give
    /// the filler zero width or height.
    /// </summary>
    private float originalBgWidth;
    private float originalBgHeight;
    private float originalFillWidth;
    private float originalFillHeight;

    private float currentFilling;

    [SerializeField]
    private float filling = 1f;

    private void OnDrawGizmos() {
        Gizmos.color = Color.yellow;

        var halfX = bgWidth * 0.5f;
        var halfY = bgHeight * 0.5f;

        // The outline is drawn at z = 1 whatever the object's depth is.
        var topLeft = new Vector3(transform.position.x - halfX, transform.position.y + halfY, 1f);
        var topRight = new Vector3(transform.position.x + halfX, transform.position.y + halfY, 1f);
        var botLeft = new Vector3(transform.position.x - halfX, transform.position.y - halfY, 1f);
        var botRight = new Vector3(transform.position.x + halfX, transform.position.y - halfY, 1f);

        Gizmos.DrawLine(topLeft, topRight);
        Gizmos.DrawLine(topRight, botRight);
        Gizmos.DrawLine(botRight, botLeft);
        Gizmos.DrawLine(botLeft, topLeft);

        if (!Application.isPlaying) {
            SetBgSize(bgWidth, bgHeight);
            SetBgColor(backgroundColor);
            SetFillSize(fillWidth, fillHeight);
            SetFilling(filling);
            SetFillerColor(fillingColor);
        }
    }

    public void SetFilling(float fillingPercentage) {
        // The fraction is stored clamped even when no filler sprite is assigned.
        currentFilling = Mathf.Clamp01(fillingPercentage);

        if (spriteFiller == null) {
            return;
        }

        // Example with fill width 4 and a centred filler pivot: at 0.5 the filler is 2 wide and
        // sits at x = 1 - 2 = -1. That gives a span of -2 to 0, so the left edge stays at -2. The
        // vertical branch keeps the bottom edge fixed in the same way.
        if (fillingDirection == FillingDirection.Horizontal) {
            var v = spriteFiller.size;
            v.x = originalFillWidth * currentFilling;
            spriteFiller.size = v;

            var halfX = fillWidth * 0.5f;
            var newPos = new Vector3(halfX * currentFilling - halfX, spriteFiller.transform.localPosition.y, spriteFiller.transform.localPosition.z);
            spriteFiller.transform.localPosition = newPos;
        } else {
            var v = spriteFiller.size;
            v.y = originalFillHeight * currentFilling;
            spriteFiller.size = v;

            var halfY = fillHeight * 0.5f;
            var newPos = new Vector3(spriteFiller.transform.localPosition.x, halfY * currentFilling - halfY, spriteFiller.transform.localPosition.z);
            spriteFiller.transform.localPosition = newPos;
        }
    }

    public void SetFillerColor(Color newColor) {
        if (spriteFiller != null) {
            spriteFiller.color = newColor;
        }
    }

    public void SetBgColor(Color newColor) {
        if (spriteBg != null) {
            spriteBg.color = newColor;
        }
    }

    public void SetBgSize(float x, float y) {
        // Keeps the inspector value and the base width used by SetFilling in step.
        bgWidth = originalBgWidth = x;
        bgHeight = originalBgHeight = y;

        if (spriteBg != null) {
            spriteBg.size = new Vector2(x, y);
        }
    }

    public void SetFillSize(float x, float y) {
        fillWidth = originalFillWidth = x;
        fillHeight = originalFillHeight = y;

        if (spriteFiller != null) {
            spriteFiller.size = new Vector2(x, y);
        }
    }

    public void SetBarText(string newText) {
        if (textPro != null) {
            textPro.text = newText;
        }
    }
}
