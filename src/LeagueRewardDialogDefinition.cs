/*
 * Asset supplying the character sprite LeagueRewardDialog shows on load.
 */
using UnityEngine;

namespace PELSALIA.AoK
{
    [CreateAssetMenu(menuName = "UI Definitions/League Reward Dialog")]
    public class LeagueRewardDialogDefinition : ScriptableObject
    {
        public Sprite characterSprite;
    }
}
