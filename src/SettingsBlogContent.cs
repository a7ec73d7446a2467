using TMPro;
using UnityEngine;

namespace PELSALIA.AoK
{
    /// <summary>
    /// Settings tab showing the in-game blog page as IngameBlogService last fetched it.
    /// </summary>
    public class SettingsBlogContent : ADialogContent
    {
        [SerializeField] private TMP_Text blogTextfield;

        public override void Load()
        {
        }

        public override void Show()
        {
            blogTextfield.text = IngameBlogService.BlogText ?? string.Empty;
        }

        public override void Hide()
        {
        }

        public override void Unload()
        {
        }
    }
}
