/*
 * Asset holding the character sprite that HappinessDialog displays.
 */
using UnityEngine;

namespace PELSALIA.AoK
{
    [CreateAssetMenu(menuName = "UI Definitions/Happiness Dialog")]
    public class HappinessDialogDefinition : ScriptableObject
    {
        public Sprite characterSprite;
    }
}
