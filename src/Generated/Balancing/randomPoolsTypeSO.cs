/*
 * Unity asset type holding the random pool list, created from the editor's Create menu.
 */
using UnityEngine;

namespace PELSALIA.AoK.Generated.Balancing
{
    [CreateAssetMenu(fileName = "randomPoolsTypeSO", menuName = "Xsd2So/Create randomPoolsTypeSO", order = 1)]
    public class randomPoolsTypeSO : ScriptableObject
    {
        public listRandomPoolsType list;
    }
}
