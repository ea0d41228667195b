// Stand-in for the Unity UI Extensions plug-in (UnityEngine.UI.Extensions): the outline effect holds its distance; nothing is drawn.
using UnityEngine;

namespace UnityEngine.UI.Extensions
{
    public class NicerOutline : BaseMeshEffect
    {
        public Vector2 effectDistance { get; set; } = new Vector2(1f, -1f);
    }
}
