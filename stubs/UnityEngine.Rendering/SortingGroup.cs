// Stand-in for the Unity engine (UnityEngine.Rendering): the sorting group holds its layer and order; nothing is drawn.
namespace UnityEngine.Rendering
{
    public class SortingGroup : Behaviour
    {
        public string sortingLayerName { get; set; } = "Default";
        public int sortingOrder { get; set; }
    }
}
