// Stand-in for Unity's SortingGroup: holds the sorting layer and order of a group of renderers; nothing is drawn.
namespace UnityEngine.Rendering
{
    public sealed class SortingGroup : Behaviour
    {
        [SerializeField] private int m_SortingLayerID;
        [SerializeField] private int m_SortingOrder;

        public int sortingLayerID { get => m_SortingLayerID; set => m_SortingLayerID = value; }
        public string sortingLayerName { get => SortingLayer.IDToName(m_SortingLayerID); set => m_SortingLayerID = SortingLayer.NameToID(value); }
        public int sortingOrder { get => m_SortingOrder; set => m_SortingOrder = value; }
    }
}
