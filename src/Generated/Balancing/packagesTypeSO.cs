/*
 * Unity asset type holding the package list, made from the editor's Create menu.
 */
using UnityEngine;

namespace PELSALIA.AoK.Generated.Balancing
{
    [CreateAssetMenu(fileName = "packagesTypeSO", menuName = "Xsd2So/Create packagesTypeSO", order = 1)]
    public class packagesTypeSO : ScriptableObject
    {
        public listPackageType list;
    }
}
