// Stand-in for UnityEngine.Rendering.SortingGroup: the sorting layer and order are kept as values.
namespace UnityEngine.Rendering
{
    public class SortingGroup : Behaviour
    {
        public string sortingLayerName = "Default";
        public int sortingOrder;
    }
}
