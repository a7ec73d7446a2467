/*
 * Unity asset type holding the quest list, created from the editor's Create menu.
 */
using UnityEngine;

namespace PELSALIA.AoK.Generated.Balancing
{
    [CreateAssetMenu(fileName = "questsTypeSO", menuName = "Xsd2So/Create questsTypeSO", order = 1)]
    public class questsTypeSO : ScriptableObject
    {
        public listTypeQuests list;
    }
}
