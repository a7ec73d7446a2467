/*
 * Holds a dialog's character sprite, title and message for one action button type. Validation
 * requires the asset name to equal the type name followed by "DialogConfig".
 */
using System;
using ElroRia.Moonshots.Shared;
using UnityEngine;

namespace PELSALIA.AoK
{
    [CreateAssetMenu(fileName = "ActionButtonTypeDialogConfig", menuName = "Configurations/ActionButtonDialogConfig")]
    public class ActionButtonDialogConfig : ScriptableObject, IValidateAssetCallbackReceiver
    {
        private const string kNamePosfix = "DialogConfig";

        [SerializeField] [Tooltip("Action button that will use the configuration")]
        private ActionButtonType actionButtonType;

        [SerializeField] private Sprite characterSprite;
        [SerializeField] [LocalizedString] private string titleText;
        [SerializeField] [LocalizedString] private string messageText;

        /// <summary>
        /// For a type X this gives "XDialogConfig", built from the enum's name.
        /// </summary>
        public static string GetComposedName(ActionButtonType actionButtonType)
        {
            return $"{actionButtonType}{kNamePosfix}";
        }

        public string CharacterSpriteReference => characterSprite.name;

        public string TitleText => titleText;
        public string MessageText => messageText;

        /// <summary>
        /// The comparison is ordinal, so it is case-sensitive. A renamed asset, or one whose
        /// actionButtonType changed without a rename, fails and reports the expected name.
        /// </summary>
        public bool IsAssetValid(out string errorEncountered)
        {
            if (!name.Equals(GetComposedName(actionButtonType), StringComparison.Ordinal))
            {
                errorEncountered = $"Config name should be {GetComposedName(actionButtonType)}";
                return false;
            }

            errorEncountered = null;
            return true;
        }
    }
}
