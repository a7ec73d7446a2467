/*
 * Fills one scroller row for one threshold: a checkmark or an arrow depending on whether the
 * threshold is reached, a collected-of-needed points text, and one widget per reward. Widgets
 * created for earlier rows are reused.
 */
using System.Collections.Generic;
using Core.Localization;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace PELSALIA.AoK
{
    /// <summary>
    /// Shows the Purchase Point Event Data for one threshold/reward
    /// </summary>
    public class PurchasePointEventRewardItem : AEnhancedScrollerCellView<PurchasePointEventRewardItemVO>
    {
        [SerializeField] private Image checkmarkImage;
        
        [SerializeField] private Image arrowImage;

        [SerializeField] private TMP_Text currentPointsTextfield;

        [SerializeField] private GameObject rewardAttributesArea;
        
        [SerializeField] private RecipeIngredientComponent rewardAttributePrefab;
        
        private readonly List<RecipeIngredientComponent> rewardComponents = new List<RecipeIngredientComponent>();

        protected override void ApplyDataEntry(PurchasePointEventRewardItemVO dataEntry, int index)
        {
            //Points set?
            var pointsGoalReached = dataEntry.CollectedPoints >= dataEntry.NeededPoints;
            // Reaching the threshold exactly counts as reached: 500 of 500 shows the checkmark and
            // hides the arrow.
            checkmarkImage.gameObject.Enable(pointsGoalReached);
            arrowImage.gameObject.Enable(!pointsGoalReached);

            currentPointsTextfield.text = Localize.Text("value_proportional_value", Localize.Number(dataEntry.CollectedPoints), Localize.Number(dataEntry.NeededPoints));

            //Icons and Attribute changes
            var currentRewardIndex = 0;
            for (; currentRewardIndex < dataEntry.Rewards.Length; currentRewardIndex++)
            {
                var rewardVO = dataEntry.Rewards[currentRewardIndex];
                if (rewardComponents.Count <= currentRewardIndex)
                {
                    // A new widget is created only when this row has more rewards than widgets
                    // made so far, so the list only grows.
                    rewardComponents.Add(Instantiate(rewardAttributePrefab, rewardAttributesArea.transform));
                }

                // Reused components are set up again here and re-enabled in case one
                // was hidden for an earlier, shorter reward list.
                rewardComponents[currentRewardIndex].gameObject.Enable(true);
                rewardComponents[currentRewardIndex].AttributeWidget.Setup(rewardVO.PicName, rewardVO.Description, null, rewardVO.TooltipText);
            }

            // Widgets beyond this row's reward count are hidden, not destroyed. After a row with
            // three rewards, a row with one reward hides widgets 1 and 2.
            for (var i = currentRewardIndex; i < rewardComponents.Count; i++)
            {
                rewardComponents[i].gameObject.Enable(false);
            }
        }
    }
}
