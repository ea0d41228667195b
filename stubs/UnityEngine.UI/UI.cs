// Stand-in for the Unity engine's UI module (UnityEngine.UI): graphics, selectables and layout components that hold
// their values; nothing is drawn. Buttons and toggles react to a pointer click as in Unity.
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public abstract class Graphic : UIBehaviour
    {
        private Color m_Color = Color.white;
        private Material m_Material;

        public virtual Color color
        {
            get { return m_Color; }
            set { m_Color = value; }
        }

        public virtual Material material
        {
            get { return m_Material; }
            // A null material stays null here, while Unity returns the graphic's default material
            // instead.
            set { m_Material = value; }
        }
    }

    public abstract class MaskableGraphic : Graphic
    {
    }

    public class Image : MaskableGraphic
    {
        private float m_FillAmount = 1f;

        public Sprite sprite { get; set; }

        public float fillAmount
        {
            get { return m_FillAmount; }
            set { m_FillAmount = Mathf.Clamp01(value); }
        }
    }

    public class Text : MaskableGraphic
    {
        private string m_Text = string.Empty;

        public virtual string text
        {
            get { return m_Text; }
            set { m_Text = value ?? string.Empty; }
        }
    }

    public class Selectable : UIBehaviour
    {
        public bool interactable { get; set; } = true;

        protected bool CanBeClicked()
        {
            // Unity also requires every parent CanvasGroup to allow interaction, which is not
            // checked here.
            return interactable && isActiveAndEnabled;
        }
    }

    public class Button : Selectable, IPointerClickHandler
    {
        public class ButtonClickedEvent : UnityEvent
        {
        }

        private ButtonClickedEvent m_OnClick = new ButtonClickedEvent();

        public ButtonClickedEvent onClick
        {
            get { return m_OnClick; }
            set { m_OnClick = value; }
        }

        /// <summary>
        /// Any click counts here, while Unity's button reacts only to the left mouse button.
        /// </summary>
        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (CanBeClicked())
            {
                m_OnClick.Invoke();
            }
        }
    }

    public class Toggle : Selectable, IPointerClickHandler
    {
        public class ToggleEvent : UnityEvent<bool>
        {
        }

        private bool m_IsOn = true;

        public ToggleEvent onValueChanged = new ToggleEvent();

        public bool isOn
        {
            get { return m_IsOn; }
            set
            {
                if (m_IsOn == value)
                {
                    return;
                }
                m_IsOn = value;
                onValueChanged.Invoke(value);
            }
        }

        /// <summary>
        /// As with the button, any click counts here, while Unity's toggle reacts only to the left
        /// mouse button.
        /// </summary>
        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (CanBeClicked())
            {
                isOn = !isOn;
            }
        }
    }

    public class Slider : Selectable
    {
        private float m_Value;

        // The slider keeps Unity's default range, 0 to 1; src never changes it.
        public virtual float value
        {
            get { return m_Value; }
            set { m_Value = Mathf.Clamp01(value); }
        }
    }

    public abstract class LayoutGroup : UIBehaviour
    {
    }

    public class GridLayoutGroup : LayoutGroup
    {
    }

    public abstract class BaseMeshEffect : UIBehaviour
    {
    }

    public class Shadow : BaseMeshEffect
    {
        public Color effectColor { get; set; } = new Color(0f, 0f, 0f, 0.5f);
    }

    public class Outline : Shadow
    {
    }
}
