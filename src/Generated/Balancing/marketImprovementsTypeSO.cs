/*
 * Unity asset type holding the market improvement list, created from the editor's Create menu.
 */
using UnityEngine;

namespace PELSALIA.AoK.Generated.Balancing
{
    [CreateAssetMenu(fileName = "marketImprovementsTypeSO", menuName = "Xsd2So/Create marketImprovementsTypeSO", order = 1)]
    public class marketImprovementsTypeSO : ScriptableObject
    {
        public listTypeMarketImprovements list;
    }
}
