/*
 * A legacy UI Text that, at Start, replaces its text with the localized string for TextIds[index],
 * and builds a placeholder message when the lookup returns nothing.
 */
using System.Collections;
using Core.Localization;
using UnityEngine;

namespace PELSALIA.AoK
{
    [AddComponentMenu("UI/Localize Text")]
    public class LocalizeText : UnityEngine.UI.Text, ILocalizeText
    {
        private const string TextIdNotFound = "Text ID not found";
        public string[] TextIds { get; set; }

        [SerializeField, HideInInspector]
        private int index;

        protected override void Start()
        {
            base.Start();

            UpdateText();
        }

        public int Index => index;

        private Hashtable Hashtable { get; }

        private void UpdateText()
        {
            // Runs only in play mode and only when ids exist; index must lie within TextIds, or
            // the lookup throws IndexOutOfRangeException.
            if (Application.isPlaying && TextIds != null && TextIds.Length > 0)
            {
                var value = CheckFallbackText(Core.Localization.Localize.Text(this.TextIds[index], Hashtable));
                this.text = value;
            }
        }

        private string CheckFallbackText(string value)
        {
            // A null or empty translation becomes the present placeholder entries plus the
            // not-found marker: if Hashtable maps {amount} to 5, the result is "5 {amount} Text ID
            // not found".
            if (string.IsNullOrEmpty(value))
            {
                value = string.Empty;
                if(Hashtable != null)
                {
                    for (int i = 0, length = HashtableConsts.All.Length; i < length; i++)
                    {
                        var key = HashtableConsts.All[i];
                        if(Hashtable.ContainsKey(key))
                        {
                            value += Hashtable[key] + " " + key + " ";
                        }
                    }
                }
                value += LocalizeText.TextIdNotFound;
            }

            return value;
        }

        public Object Object => this;

        public new string Text
        {
            get => base.text;
            set => base.text = value;
        }

        /// <summary>
        /// Explicit implementation, so ILocalizeText callers reach the base Text font size.
        /// </summary>
        int ILocalizeText.fontSize
        {
            get => base.fontSize;
            set => base.fontSize = value;
        }
    }
}
