/*
 * Creates a notification bubble on demand and drives it from a counter. A positive count
 * instantiates the bubble prefab under the given parent, or under this object, the first time,
 * then shows the bubble and sets its text. Zero or a negative count hides an existing bubble. The
 * last count and parent are stored so that an enable can apply them again.
 */
using UnityEngine;

public class InGameNotificationBubbleProxy : MonoBehaviour
{
    [HideInInspector]
    public GameObject inGameNotificationBubbleGO;
    [HideInInspector]
    public InGameNotificationBubbleController bubbleController;

    [SerializeField] private bool reCheckOnEnable = true;

    private Transform theParent;
    private const string prefabPath = "Prefabs/UI/InGameNotificationBubble";
    private int previousCounter = -1;
    private int lastCounter = -1;

    private void OnEnable()
    {
        // Replays the stored count with force after the object is enabled again. This is skipped
        // until a call with a non-null parent has happened.
        if (reCheckOnEnable && lastCounter != -1 && theParent != null) {
            SetBubbleCounter(lastCounter, theParent, true);
        }
    }

    public void SetBubbleCounter(int newCounter, Transform parent = null, bool force = false)
    {
        if (newCounter > 0) {

            // A repeated count is ignored unless forced: 3 followed by 3 does nothing.
            if (newCounter == previousCounter && !force) {
                return;
            }

            var bubbleExisted = true;
            if (inGameNotificationBubbleGO == null) {
                inGameNotificationBubbleGO = AssetHelper.InstantiateAsset(prefabPath, parent == null ? transform : parent, false);
                bubbleExisted = false;
            }

            bubbleController = inGameNotificationBubbleGO.GetComponent<InGameNotificationBubbleController>();
            // Only a bubble that already existed is told to Show, because it may have been hidden
            // by an earlier zero count.
            if (bubbleExisted) {
                bubbleController.Show();
            }

            bubbleController.SetText(newCounter.ToString());
        } else {
            if (newCounter == previousCounter && !force) {
                return;
            }
            if (inGameNotificationBubbleGO != null) {
                bubbleController = inGameNotificationBubbleGO.GetComponent<InGameNotificationBubbleController>();
                bubbleController.Hide();
            }
        }

        previousCounter = newCounter;
        lastCounter = newCounter;
        theParent = parent;
    }
}
