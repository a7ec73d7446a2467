/*
 * Asset holding the on and off materials and the normal and pressed sprites that both settings
 * tabs apply to their toggle buttons through ChangeButtonState.
 */
using UnityEngine;

namespace PELSALIA.AoK
{
    [CreateAssetMenu(menuName = "UI Definitions/SettingsDialog")]
    public class SettingsDialogDefinition : ScriptableObject
    {
        public Material settingOnMaterial;
        public Material settingOffMaterial;

        public Sprite activeButtonSprite;
        public Sprite activeButtonPressedSprite;
        public Sprite inactiveButtonSprite;
        public Sprite inactiveButtonPressedSprite;
    }
}
