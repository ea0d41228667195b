// Stand-in for the TextMeshPro plug-in (TMPro): text components that hold their values; nothing is drawn.
using UnityEngine.UI;

namespace TMPro
{
    public enum TextAlignmentOptions
    {
        Center = 0x202
    }

    public abstract class TMP_Text : MaskableGraphic
    {
        public virtual string text { get; set; }
        public TextAlignmentOptions alignment { get; set; }
        public float fontSize { get; set; } = 36f;
    }

    public class TextMeshPro : TMP_Text
    {
    }

    public class TextMeshProUGUI : TMP_Text
    {
    }
}
