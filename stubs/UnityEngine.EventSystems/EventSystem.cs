// Stand-in for the Unity engine (UnityEngine.EventSystems): the event system, pointer event data and handler interfaces.
// Nothing is drawn or ray-cast: what lies under the pointer is set by the host or a test.
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
    public abstract class UIBehaviour : MonoBehaviour
    {
    }

    public class EventSystem : UIBehaviour
    {
        private static List<EventSystem> systems = new List<EventSystem>();

        // Not Unity: whether the pointer is over a UI object, and the UI objects under it (front first).
        public static bool PointerOverGameObject;
        public static List<GameObject> ObjectsUnderPointer = new List<GameObject>();

        public static EventSystem current
        {
            get { return systems.Count > 0 ? systems[0] : null; }
        }

        protected void OnEnable()
        {
            systems.Add(this);
        }

        protected void OnDisable()
        {
            systems.Remove(this);
        }

        public bool IsPointerOverGameObject()
        {
            return PointerOverGameObject;
        }

        /// <summary>
        /// The event data, its position included, is ignored, and each result holds only its object
        /// in the order of ObjectsUnderPointer, while Unity sorts its hits by depth and distance.
        /// </summary>
        public void RaycastAll(PointerEventData eventData, List<RaycastResult> raycastResults)
        {
            raycastResults.Clear();
            foreach (GameObject go in ObjectsUnderPointer)
            {
                if (go != null)
                {
                    raycastResults.Add(new RaycastResult { gameObject = go });
                }
            }
        }
    }

    public abstract class AbstractEventData
    {
    }

    public class BaseEventData : AbstractEventData
    {
        /// <summary>
        /// The event system is dropped here, unlike Unity, which keeps it in the event data.
        /// </summary>
        public BaseEventData(EventSystem eventSystem)
        {
        }
    }

    public class PointerEventData : BaseEventData
    {
        public PointerEventData(EventSystem eventSystem) : base(eventSystem)
        {
        }

        public Vector2 position { get; set; }
    }

    public struct RaycastResult
    {
        public GameObject gameObject;
    }

    public interface IEventSystemHandler
    {
    }

    public interface IPointerDownHandler : IEventSystemHandler
    {
        void OnPointerDown(PointerEventData eventData);
    }

    public interface IPointerUpHandler : IEventSystemHandler
    {
        void OnPointerUp(PointerEventData eventData);
    }

    public interface IPointerEnterHandler : IEventSystemHandler
    {
        void OnPointerEnter(PointerEventData eventData);
    }

    public interface IPointerClickHandler : IEventSystemHandler
    {
        void OnPointerClick(PointerEventData eventData);
    }

    public interface IBeginDragHandler : IEventSystemHandler
    {
        void OnBeginDrag(PointerEventData eventData);
    }

    public interface IDragHandler : IEventSystemHandler
    {
        void OnDrag(PointerEventData eventData);
    }

    public interface IEndDragHandler : IEventSystemHandler
    {
        void OnEndDrag(PointerEventData eventData);
    }

    public interface IDropHandler : IEventSystemHandler
    {
        void OnDrop(PointerEventData eventData);
    }
}
