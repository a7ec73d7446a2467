/*
 * Maps each action button type to an icon asset name through a serialized array. The order of
 * entries in that array also gives each type's priority.
 */
using System;
using PELSALIA.AoK.Generated.Balancing;
using UnityEngine;

namespace PELSALIA.AoK
{
    [CreateAssetMenu(menuName = "Configurations/ActionButtonDefinition",
        fileName = "ActionButtonDefinition")]
    public sealed class ActionButtonDefinition : ScriptableObject
    {
        /// <summary>
        /// Matches the name of the serialized array field below.
        /// </summary>
        public const string kActionButtonTypeToIconNamesField = "actionButtonTypeToIconNames";

        [SerializeField] private ActionButtonTypeToIconName[] actionButtonTypeToIconNames;

        /// <summary>
        /// Priority is the index of the first entry with this type, so entries earlier in the array
        /// rank first. A type with no entry gets the array length, e.g. 5 for a five-entry array,
        /// which places it after every listed type.
        /// </summary>
        public int GetPriority(ActionButtonType actionType)
        {
            for (var index = 0; index < actionButtonTypeToIconNames.Length; index++)
            {
                var actionButtonTypeToIconName = actionButtonTypeToIconNames[index];
                if (actionButtonTypeToIconName.ActionType == actionType) return index;
            }

            return actionButtonTypeToIconNames.Length;
        }

        /// <summary>
        /// Returns the icon name of the first entry matching the type. If no entry matches, it
        /// returns null, so callers of GetActionIcon may receive null.
        /// </summary>
        public string GetIconName(ActionButtonType actionType)
        {
            foreach (var actionButtonTypeToIconName in actionButtonTypeToIconNames)
            {
                if (actionButtonTypeToIconName.ActionType == actionType) return actionButtonTypeToIconName.IconButtonName;
            }

            return null;
        }

        [Serializable]
        public class ActionButtonTypeToIconName
        {
            /// <summary>
            /// These constants match the names of the serialized fields below.
            /// </summary>
            public const string kActionTypeField = "actionType";
            public const string kIconButtonNameField = "iconButtonName";

            [SerializeField] private ActionButtonType actionType;
            [SerializeField] [AssetName] private string iconButtonName;

            public ActionButtonType ActionType => actionType;
            public string IconButtonName => iconButtonName;
        }
    }
}
