/*
 * Unity asset holding a list of type names that are set in the editor, each picked through Odin's
 * SystemType attribute.
 */
using System;
using UnityEngine;

using PELSALIA.AoK.Generated.Balancing;
using SystemTypeAttribute = Sirenix.OdinInspector.SystemTypeAttribute;

namespace PELSALIA.AoK
{
    [Serializable]
    [CreateAssetMenu(menuName = "Configurations/ContextMenuConfiguration", fileName = "ContextMenuConfiguration")]
    public class ContextMenuConfig : ScriptableObject
    {
        [SystemType]
        [SerializeField]
        public string[] ComponentProxyTypeStrings;
    }
}
