/*
 * Unity asset type holding the player level list, created via the editor's Create menu.
 */
using UnityEngine;

namespace PELSALIA.AoK.Generated.Balancing
{
    [CreateAssetMenu(fileName = "playerlevelsTypeSO", menuName = "Xsd2So/Create playerlevelsTypeSO", order = 1)]
    public class playerlevelsTypeSO : ScriptableObject
    {
        public listPlayerlevelType list;
    }
}
