/*
 * Renders the rows of the co-op helpers list. CoopHelpersListController binds the scroller base to
 * CoopPointsRecord data, and each CoopHelpersCellView styles one record. Project records get a
 * highlighted background, overlays and a fixed localized label, while other records show the
 * helper name on alternating row colours.
 */
using Core.Localization;
using PELSALIA.AoK.Generated;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace PELSALIA.AoK
{
    public class CoopHelpersCellView : AEnhancedScrollerCellView<CoopPointsRecord>
    {
        [SerializeField] private TMP_Text nameTextfield;
        [SerializeField] private TMP_Text loyalityPointsTextfield;

        [SerializeField] private Image backgroundImage;
        [SerializeField] private Color evenLine;
        [SerializeField] private Color oddLine;
        [SerializeField] private Color specialLine;
        [SerializeField] private Sprite specialLineSprite;

        [SerializeField] private GameObject[] specialOverlays;

        /// <summary>
        /// Each branch sets the sprite, the colour and every overlay, so a view never keeps styling
        /// from a record of the other type.
        /// </summary>
        protected override void ApplyDataEntry(CoopPointsRecord dataEntry, int index)
        {
            if (dataEntry.CustomType == CoopPointsRecord.CustomPointsType.Projects)
            {
                backgroundImage.color = specialLine;
                backgroundImage.sprite = specialLineSprite;
                nameTextfield.text = Localize.Text("bestProjectContribution");
                for (int i = 0; i < specialOverlays.Length; i++)
                {
                    specialOverlays[i].SetActive(true);
                }
            }
            else
            {
                backgroundImage.sprite = null;
                // Parity comes from the record's ListIndex, not the index parameter; for example,
                // ListIndex 3 takes oddLine and 4 takes evenLine.
                backgroundImage.color = dataEntry.ListIndex % 2 == 1 ? oddLine : evenLine;
                nameTextfield.text = dataEntry.Name;
                for (int i = 0; i < specialOverlays.Length; i++)
                {
                    specialOverlays[i].SetActive(false);
                }
            }

            loyalityPointsTextfield.text = Localize.Number(dataEntry.Lp, 0);
        }
    }

    [System.Serializable]
    public class CoopHelpersListController : AEnhancedScrollerController<CoopHelpersCellView, CoopPointsRecord>
    {
        /// <summary>
        /// Called once from CoopHelpContent.Load and forwards to the base controller setup.
        /// </summary>
        public void Init()
        {
            base.Init();
        }

        /// <summary>
        /// Cells need nothing beyond their record, so this hook does nothing.
        /// </summary>
        protected override void SetAdditionalDataToView(CoopHelpersCellView cellView)
        {
        }
    }
}
