/*
 * Fills one row of the contribution list with a player's name, contribution points and reward.
 * Rows alternate between two background colours by index parity, and rows whose points are above
 * zero use a second, highlighted pair of colours. A null entry blanks all three texts but still
 * colours the row, so that the striping stays unbroken.
 */
using Core.Localization;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace PELSALIA.AoK
{

    public class CoopProjectContributiinCellView : AEnhancedScrollerCellView<CoopProjectContributionRecord>
    {
        [SerializeField]
        private TMP_Text PlayerNameTextfield = null;

        [SerializeField]
        private TMP_Text ContributionPointsTextfield = null;

        [SerializeField]
        private TMP_Text LoyalityPointsTextfield = null;

        [SerializeField]
        private Image backgroundImage = null;

        [SerializeField]
        private Color oddRowColor = default;

        [SerializeField]
        private Color evenRowColor = default;

        [SerializeField]
        private Color oddRowWithPointsColor = default;

        [SerializeField]
        private Color evenRowWithPointsColor = default;

        protected override void ApplyDataEntry(CoopProjectContributionRecord dataEntry, int index)
        {
            if(dataEntry != null)
            {
                PlayerNameTextfield.text = dataEntry.Playername;
                ContributionPointsTextfield.text = Localize.Number(dataEntry.Points);
                LoyalityPointsTextfield.text = Localize.Number(dataEntry.Reward);
                // Example: index 3 with 0 points is odd and has no points, so it gets oddRowColor.
                // Index 4 with 12 points gets evenRowWithPointsColor.
                if (dataEntry.Points > 0)
                    backgroundImage.color = index % 2 == 0 ? evenRowWithPointsColor : oddRowWithPointsColor;
                else
                    backgroundImage.color = index % 2 == 0 ? evenRowColor : oddRowColor;

            }
            else
            {
                PlayerNameTextfield.text = string.Empty;
                ContributionPointsTextfield.text = string.Empty;
                LoyalityPointsTextfield.text = string.Empty;
                // Empty rows get the plain colours only, since they have no points to highlight.
                backgroundImage.color = index % 2 == 0 ? evenRowColor : oddRowColor;
            }          
  
        }
    }
}
