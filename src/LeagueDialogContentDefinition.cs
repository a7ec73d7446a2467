/*
 * Asset holding the character sprite that LeagueDialogContent shows in Load.
 */
using UnityEngine;

namespace PELSALIA.AoK
{
    [CreateAssetMenu(menuName = "UI Definitions/League Dialog Content")]
    public class LeagueDialogContentDefinition : ScriptableObject
    {
        public Sprite characterSprite;
    }
}
