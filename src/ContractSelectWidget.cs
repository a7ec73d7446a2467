/*
 * Draws one contract entry in a selectable list: character icon, completion checkmark, two rewards
 * with optional bonus amounts, and a waiting or locked state in place of the normal background.
 * Selection toggles whichever border SetWaitingBackground last chose, so it has no visible effect
 * before that method runs. The icon and reward setters skip unassigned fields and switch their
 * elements back on, undoing the hiding done for the waiting state.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace PELSALIA.AoK
{
    [Serializable]
    public class ContractSelectWidget : ASelectItemWidget
    {
        #region Inspector
        [SerializeField] private Image characterIcon;
        [SerializeField] private GameObject checkmarkIconObject;
        [SerializeField] private Image firstRewardIcon;
        [SerializeField] private Image secondRewardIcon;
        [SerializeField] private GameObject borderObject;
        [SerializeField] private GameObject backgroundObject;
        [SerializeField] private TextMeshProUGUI firstRewardText;
        [SerializeField] private TextMeshProUGUI secondRewardText;
        [SerializeField] private GameObject waitingBackgroundBorderObject;
        [SerializeField] private Image waitingBackgroundImage;
        [SerializeField] private Image lockedBackgroundImage;
        #endregion

        /// <summary>
        /// Null until SetWaitingBackground runs; after that it is either the waiting border or the
        /// normal border, and selection toggles that one.
        /// </summary>
        private GameObject currentBorder;
        
        protected override void SetSelectedView()
        {
            if (currentBorder != null)
                currentBorder.SetActive(true);
        }

        protected override void SetUnselectedView()
        {
            if (currentBorder != null)
                currentBorder.SetActive(false);
        }
        
        public void SetCharacterIcon(string characterImage)
        {
            if (characterIcon != null)
            {
                SpriteService.ApplySprite(characterImage, ref characterIcon, true);
                characterIcon.gameObject.SetActive(true);
            }
        }

        public void SetCompleted(bool completed)
        {
            if (checkmarkIconObject != null)
                checkmarkIconObject.SetActive(completed);
        }

        /// <summary>
        /// amount already includes buffAmount; with a bonus the text is the base part followed by
        /// the localized value_nominal_add text for the bonus, e.g. amount 120 and buff 20 give
        /// Number(100) and then the add text built from Number(20).
        /// </summary>
        public void SetFirstReward(string rewardIcon, int amount, int buffAmount = 0)
        {            
            if (firstRewardIcon != null)
            {
                SpriteService.ApplySprite(rewardIcon, ref firstRewardIcon, true);
                firstRewardIcon.gameObject.SetActive(true);
            }

            if (firstRewardText != null)
            {
                if (buffAmount > 0)
                    firstRewardText.text = Core.Localization.Localize.Number(amount - buffAmount) + Core.Localization.Localize.Text("value_nominal_add", Core.Localization.Localize.Number(buffAmount));
                else
                    firstRewardText.text = Core.Localization.Localize.Number(amount);
                
                firstRewardText.gameObject.SetActive(true);
            }
        }

        /// <summary>
        /// Same layout and bonus split as SetFirstReward, applied to the second reward's icon and
        /// text.
        /// </summary>
        public void SetSecondReward(string rewardIcon, int amount, int buffAmount = 0)
        {
            if (secondRewardIcon != null)
            {
                SpriteService.ApplySprite(rewardIcon, ref secondRewardIcon, true);
                secondRewardIcon.gameObject.SetActive(true);                
            }

            if (secondRewardText != null)
            {
                if (buffAmount > 0)
                    secondRewardText.text = Core.Localization.Localize.Number(amount - buffAmount) + Core.Localization.Localize.Text("value_nominal_add", Core.Localization.Localize.Number(buffAmount));
                else
                    secondRewardText.text = Core.Localization.Localize.Number(amount);
                
                secondRewardText.gameObject.SetActive(true);
            }
        }
        
        /// <summary>
        /// Unlike the setters above, no field is null-checked here, so every referenced object must
        /// be assigned. With remaining time the entry's content is hidden and the waiting image
        /// shows, or the locked image if isLocked; without it the waiting and locked images go off
        /// and the normal background returns, but hidden content stays off until the setters run
        /// again.
        /// </summary>
        public void SetWaitingBackground(bool hasRemainingTime, bool isLocked = false)
        {
            if (hasRemainingTime)
            {
                checkmarkIconObject.SetActive(false);
                borderObject.SetActive(false);
                
                characterIcon.gameObject.SetActive(false);
                firstRewardIcon.gameObject.SetActive(false);
                firstRewardText.gameObject.SetActive(false);                                                        
                secondRewardIcon.gameObject.SetActive(false);
                secondRewardText.gameObject.SetActive(false);                
            }
            
            waitingBackgroundImage.Enable(hasRemainingTime && !isLocked);
            lockedBackgroundImage.Enable(hasRemainingTime && isLocked);
            backgroundObject.SetActive(!hasRemainingTime);
            
            // Choosing the border here means a later SetSelection lights the border that matches
            // the current background.
            currentBorder = hasRemainingTime ? waitingBackgroundBorderObject : borderObject;
        }

        public Vector3 GetTooltipPosition()
            => borderObject.transform.position;
        
        /// <summary>
        /// Gives the click area's anchored position relative to its anchors, not a world position
        /// like GetTooltipPosition.
        /// </summary>
        public Vector3 GetUnlockablePosition()
            => ((RectTransform)clickArea.transform).anchoredPosition;
    }
}
