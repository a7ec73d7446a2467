/*
 * The TextMeshPro counterpart of LocalizeText. It keeps serialized TextIds and an index, and it
 * looks up the localized string for TextIds[index] when Start runs or the index changes. When the
 * lookup returns nothing, it falls back to a not-found message. It also exposes the base float
 * font size as an int.
 */
using System.Collections;
using Core.Localization;
using PELSALIA.AoK;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace PELSALIA.AoK
{
    [AddComponentMenu("UI/Localize Text Pro")]
    [ExecuteInEditMode]
    [DisallowMultipleComponent]
    [SelectionBase]
    public class LocalizedTextMeshProUGUI : TextMeshProUguiMobilefarm, ILocalizeText
    {
        private const string TextIdNotFound = "Text ID not found";

        public string[] TextIds
        {
            get => textIds;
            set => textIds = value;
        }

        [SerializeField, HideInInspector]
        private int index;

        [HideInInspector, SerializeField]
        private string[] textIds;

        protected override void Start()
        {
            base.Start();

            UpdateText();
        }

        public int Index
        {
            // Setting the index refreshes the displayed text at once.
            set
            {
                index = value;
                UpdateText();
            }
        }

        private Hashtable Hashtable { get; }

        public void UpdateText()
        {
            // ExecuteInEditMode makes Start run in the editor too; this isPlaying check leaves
            // edit-mode text untouched.
            if (Application.isPlaying && TextIds != null && TextIds.Length > 0)
            {
                var value = CheckFallbackText(Core.Localization.Localize.Text(this.TextIds[index], Hashtable));
                this.text = value;
            }
        }

        private string CheckFallbackText(string value)
        {
            // Same fallback as LocalizeText: present placeholder keys with their values, then the
            // not-found marker.
            if (string.IsNullOrEmpty(value))
            {
                value = string.Empty;
                if (Hashtable != null)
                {
                    for (int i = 0, length = HashtableConsts.All.Length; i < length; i++)
                    {
                        var key = HashtableConsts.All[i];
                        if (Hashtable.ContainsKey(key))
                        {
                            value += Hashtable[key] + " " + key + " ";
                        }
                    }
                }
                value += LocalizedTextMeshProUGUI.TextIdNotFound;
            }

            return value;
        }

        public Object Object => this;

        public new int fontSize
        {
            // The cast truncates, so a base size of 14.7 reads as 14; SetFloatFontSize keeps
            // fractional sizes.
            get => (int)base.fontSize;
            set => base.fontSize = value;
        }

        public void SetFloatFontSize(float value)
        {
            base.fontSize = value;
        }

        public string Text
        {
            get => base.text;
            set => base.text = value;
        }
    }
}
