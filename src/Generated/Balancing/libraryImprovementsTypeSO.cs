/*
 * Unity asset type wrapping the library improvement list, creatable from the editor's Create menu.
 */
using UnityEngine;

namespace PELSALIA.AoK.Generated.Balancing
{
    [CreateAssetMenu(fileName = "libraryImprovementsTypeSO", menuName = "Xsd2So/Create libraryImprovementsTypeSO", order = 1)]
    public class libraryImprovementsTypeSO : ScriptableObject
    {
        public listTypeLibraryImprovements list;
    }
}
