/*
 * Unity asset type holding the outside building list, creatable from the editor's Create menu.
 */
using UnityEngine;

namespace PELSALIA.AoK.Generated.Balancing
{
    [CreateAssetMenu(fileName = "outskirtsTypeSO", menuName = "Xsd2So/Create outskirtsTypeSO", order = 1)]
    public class outskirtsTypeSO : ScriptableObject
    {
        public listTypeOutsideBuildings list;
    }
}
