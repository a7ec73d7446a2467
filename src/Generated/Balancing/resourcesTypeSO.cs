/*
 * Unity asset type holding the resource list, created from the editor's Create menu.
 */
using UnityEngine;

namespace PELSALIA.AoK.Generated.Balancing
{
    [CreateAssetMenu(fileName = "resourcesTypeSO", menuName = "Xsd2So/Create resourcesTypeSO", order = 1)]
    public class resourcesTypeSO : ScriptableObject
    {
        public listResourceType list;
    }
}
