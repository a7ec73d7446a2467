/*
 * Asset holding the sprite paths for the promote dialog's character art; collect leagues use the
 * player entries.
 */
using UnityEngine;

namespace PELSALIA.AoK
{
    [CreateAssetMenu(menuName = "UI Definitions/League Promote Dialog")]
    public class LeaguePromoteDialogDefinition : ScriptableObject
    {
        public string promotePlayerCharacterAsset;
        public string demotePlayerCharacterAsset;
        public string promoteCoopCharacterAsset;
        public string demoteCoopCharacterAsset;
    }
}
