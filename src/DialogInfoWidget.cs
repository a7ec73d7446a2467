/*
 * Holds optional references to an icon, divider, text and highlight image, and fills or toggles
 * each one, skipping any reference left unassigned.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace PELSALIA.AoK
{
    [Serializable]
    public class DialogInfoWidget
    {
        [SerializeField] Image icon;
        [SerializeField] Image devider;
        [SerializeField] TMPro.TMP_Text text;
        [SerializeField] Image highlight;

        public void SetText(string localizeText)
        {
            if (text != null)
            {
                text.text = localizeText;
            }
        }

        public void SetSprite(string assetName)
        {
            if(icon != null)
            {
                // The icon field is passed by ref, so SpriteService may replace the reference it
                // holds.
                SpriteService.ApplySprite(assetName, ref icon);
            }
        }

        /// <summary>
        /// Shows or hides the icon, divider and text together; the highlight keeps its state and
        /// changes only through ShowHighlighter.
        /// </summary>
        public void SetActive(bool isActive)
        {
            if(icon != null)
            {
                icon.gameObject.SetActive(isActive);
            }

            if(devider != null)
            {
                devider.gameObject.SetActive(isActive);
            }

            if(text != null)
            {
                text.gameObject.SetActive(isActive);
            }
        }

        public void ShowDevider(bool value)
        {
            if(devider != null)
            {
                devider.gameObject.SetActive(value);
            }
        }

        public void ShowHighlighter(bool value)
        {
            if (highlight != null)
            {
                highlight.gameObject.SetActive(value);
            }
        }
    }
}
