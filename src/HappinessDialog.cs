/*
 * Shows the current farm's happiness, the part that production buffs add, the change buffs make to
 * production cost, and positive or negative icons. While the dialog is shown it listens to
 * happiness and buff events. Each event recomputes everything from FarmService and BuffService,
 * and hiding the dialog removes both handlers.
 */
using Core.Localization;
using PELSALIA.AoK.Generated.Protobuf;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

namespace PELSALIA.AoK
{
    public class HappinessDialog : ADialogView
    {
        [SerializeField] private TMP_Text happinessValueText;
        [SerializeField] private TMP_Text productionCostValueText;
        [SerializeField] private Image[] positives;
        [SerializeField] private Image[] negatives;
        [SerializeField] private Image characterImages;

        /// <summary>
        /// Takes the character sprite from the definition asset assigned to this dialog.
        /// </summary>
        protected override void DialogLoad()
		{
            HappinessDialogDefinition definition = (HappinessDialogDefinition)this.Definition;
            characterImages.sprite = definition.characterSprite;
            characterImages.enabled = true;
        }

        protected override void DialogShow()
        {
            base.DialogShow();

            // These subscriptions are paired with the removals in DialogHide; without them the
            // closed dialog would keep recalculating.
            FarmService.HappinessUpdated += OnHappinessChanged;
            BuffService.BuffChanged += OnBuffChanged;

            Recalculate();
        }

        /// <summary>
        /// A change of any buff type triggers a full recalculation.
        /// </summary>
        private void OnBuffChanged(int typeId)
        {
            Recalculate();
        }

        private void Recalculate()
        {
            // Recalculating Happiness
            int happiness = FarmService.CurrentFarm.Happiness;
            GameBuff happinessGameBuff = BuffService.GetGameBuff(
                context: BuffContextType.Production,
                hierarchy: BuffHierarchyType.Farm,
                farmType: FarmService.CurrentFarmType,
                targetEffectType: BuffTargetType.Happiness,
                cachingOn: true
                );
            // The buff applied to 0 is added to the base. For example, a base of 80 with a buff
            // giving 15 yields a total of 95 and a buff part of 15.
            int happinessValue = happinessGameBuff.ApplyTo(0) + happiness;
            int happinessBuffValue = happinessValue - happiness;

            // Recalculating production cost

            GameBuff costGameBuff = BuffService.GetGameBuff(
                context: BuffContextType.Production,
                hierarchy: BuffHierarchyType.Farm,
                farmType: FarmService.CurrentFarmType,
                targetEffectType: BuffTargetType.Cost,
                cachingOn: true
                );
            // Applying the cost buff to 1 and subtracting 1 gives the fractional change. For
            // example, 1.1 becomes 0.1, which is shown as a percentage.
            double costValuePerCentage = costGameBuff.ApplyTo(1d) - 1d;

            UpdateHappiness(happiness, happinessBuffValue);
            UpdateProductionCost(costValuePerCentage);
            // The icons follow the total including buffs, not the base value.
            UpdateIcons(happinessValue);
        }

        protected override void DialogHide()
        {
            FarmService.HappinessUpdated -= OnHappinessChanged;
            BuffService.BuffChanged -= OnBuffChanged;
            base.DialogHide();
        }

        private void UpdateProductionCost(double buffValuePerCent)
        {
            // Only a positive change uses the value_nominal_add text; zero or a negative value
            // shows the bare percentage.
            productionCostValueText.text = buffValuePerCent > 0
                ? Localize.Text("value_nominal_add", Localize.Percentage(buffValuePerCent))
                : Localize.Percentage(buffValuePerCent);
        }

        private void UpdateIcons(int happiness)
        {
            // A total of 0 counts as positive.
            bool showPosIcon = happiness >= 0;
            bool showNegIcon = happiness < 0;

            for (int i = 0; i < positives.Length; i++)
            {
                Image image = positives[i];
                image.gameObject.SetActive(showPosIcon);
            }

            for (int i = 0; i < negatives.Length; i++)
            {
                Image image = negatives[i];
                image.gameObject.SetActive(showNegIcon);
            }
        }

        private void UpdateHappiness(int happiness, int buffValue)
        {
            // A positive buff is appended through the add text, a negative one as a plain number,
            // and a zero buff shows only the base.
            if(buffValue > 0)
            {
                happinessValueText.text = Localize.Number(happiness) + Localize.Text("value_nominal_add", Localize.Number(buffValue));
            }
            else if(buffValue < 0)
            {
                happinessValueText.text = Localize.Number(happiness) + Localize.Number(buffValue);
            }
            else
            {
                happinessValueText.text = Localize.Number(happiness);
            }
        }

        private void OnHappinessChanged(FarmData farmData)
        {
            // Ignores updates from farms other than the one currently shown.
            if(FarmService.CurrentFarmType == farmData.FarmType)
                Recalculate();
        }
    }
}
