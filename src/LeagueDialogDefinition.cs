/*
 * Asset with left and right teaser character names for the player and coop cases; all four fields
 * carry the BigCharacterName attribute.
 */
using UnityEngine;

namespace PELSALIA.AoK
{
    [CreateAssetMenu(menuName = "UI Definitions/League Dialog")]
    public class LeagueDialogDefinition : ScriptableObject
    {
        [SerializeField, BigCharacterName] public string playerTeaserCharLeft;
        [SerializeField, BigCharacterName] public string playerTeaserCharRight;
        [SerializeField, BigCharacterName] public string coopTeaserCharLeft;
        [SerializeField, BigCharacterName] public string coopTeaserCharRight;
    }
}
