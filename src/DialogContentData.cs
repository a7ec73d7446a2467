/*
 * Serializable data for one dialog tab: the content prefab name, the localization key for the
 * title, and the title icon.
 */
using System;
using UnityEngine;

namespace PELSALIA.AoK
{
    [Serializable]
    public class DialogContentData
    {
        [SerializeField, DialogContentReference] public string ContentPrefabName;
        [SerializeField, LocalizedString] public string TitleText;
        [SerializeField] Sprite TitleIcon;
        string _TitleIconName;
        
        public string TitleIconName
        {
            get
            {
                // An explicitly set name wins. Otherwise the sprite's name is used, and an empty
                // string is returned when neither is present.
                return !String.IsNullOrEmpty(_TitleIconName) ? _TitleIconName : TitleIcon != null ? TitleIcon.name : String.Empty;
            }
            set
            {
                _TitleIconName = value;
            }
        }
    }
}
