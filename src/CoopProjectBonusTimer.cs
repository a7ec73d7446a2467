/*
 * Shows a footer with the remaining time and the factor of an active coop project boost, updating
 * once per second through TimeService while a boost exists. UpdateProgress either registers for
 * updates and shows the footer or hides it, depending on whether a boost is found. The tooltip
 * shows the boosted project's name. Setup runs Dispose first, so repeated calls leave one set of
 * tooltip handlers and at most one update registration.
 */
namespace PELSALIA.AoK
{
    using System;
    using PELSALIA.AoK.Generated.Balancing;
    using Sirenix.OdinInspector;
    using TMPro;
    using UnityEngine;

    [Serializable]
    public class CoopProjectBonusTimer : IUpdate
    {
        private const UpdateIntervall updateIntervall = UpdateIntervall.EverySecond;

        [Header("BonusTimeFooter")]
        [SerializeField]
        private GameObject bonusTimeContainer = default;

        [SerializeField]
        private TMP_Text bonusTimeText = default;

        [SerializeField]
        private TMP_Text bonusValueText = default;

        [SerializeField]
        private InfoButton tooltip = default;

        [SerializeField]
        [LocalizedString]
        private string bonusTextId = default;

        [SerializeField]
        [LocalizedString]
        private string tooltipTextId = default;

        private ProgressTime bonusTime;

        public void Setup()
        {
            this.Dispose();

            this.UpdateProgress();

            this.tooltip.Enter += this.OnTooltipEnter;
            this.tooltip.Exit += OnTooltipExit;
        }

        public void Dispose()
        {
            TimeService.RemoveUpdateCall(this, updateIntervall);
            this.bonusTime = null;

            this.tooltip.Enter -= this.OnTooltipEnter;
            this.tooltip.Exit -= OnTooltipExit;
        }

        public void UpdateProgress()
        {
            // Removes any earlier registration first, so the update is added at most once and
            // stops when no boost is found.
            TimeService.RemoveUpdateCall(this, updateIntervall);

            if (CoopProjectBonusEventService.TryGetCoopProjectBoost(out var eventData, out _, out var buffType))
            {
                TimeService.AddUpdateCall(this, updateIntervall);

                this.bonusTime = eventData.RemainingRunningTime;
                // The factor is shown as the addition plus one; for example, a factorAddition of
                // 0.25 displays 1.25.
                this.bonusValueText.text = Core.Localization.Localize.Text(this.bonusTextId, buffType.factorAddition + 1d);

                this.bonusTimeContainer.Enable(true);
            }
            else
            {
                this.bonusTimeContainer.Enable(false);
            }
        }

        public void UpdateCall()
        {
            // Once the time completes, the text keeps its last value.
            if (this.bonusTime != null && !this.bonusTime.IsComplete)
            {
                this.bonusTimeText.text = Core.Localization.Localize.Duration(this.bonusTime.RemainingTime);
            }
        }

        private void OnTooltipEnter()
        {
            // Looks the boost up again on hover, so an expired boost hides the box instead of
            // showing old text.
            if (CoopProjectBonusEventService.TryGetCoopProjectBoost(out _, out var projectType, out _))
            {
                TooltipService.ShowInfoBox(Core.Localization.Localize.Text(this.tooltipTextId, Core.Localization.Localize.Text(projectType.locakey)), this.bonusTimeContainer.transform.position, TooltipService.TopRightInfoBoxOffset, 500f);
            }
            else
            {
                TooltipService.HideInfoBox(1f);
            }
        }

        private static void OnTooltipExit()
        {
            TooltipService.HideInfoBox(1f);
        }
    }
}
