/*
 * Shows the current farm's happiness as a number plus a group of positive or negative icons, and
 * keeps both current while the panel is visible. Show subscribes to FarmService.HappinessUpdated
 * and draws the stored value at once. Hide removes that handler, so Show and Hide must be called
 * in pairs to avoid adding the handler twice.
 */
namespace PELSALIA.AoK
{
    using UnityEngine;
    using UnityEngine.UI;

    using Core.Localization;

    public class HudHappinessPanel : APanelView
    {
        [SerializeField] private Text happinessText;

        [SerializeField] private Image[] positives;
        [SerializeField] private Image[] negatives;

        #region IBaseNotEditorView

        public override void Load()
        {
        }

        public override void Show()
        {
            FarmService.HappinessUpdated += OnHappinessChanged;

            int happiness = FarmModel.CurrentFarmData.Happiness;
            UpdateText(happiness);
            UpdateIcon(happiness);
        }

        public override void Hide()
        {
            FarmService.HappinessUpdated -= OnHappinessChanged;
        }

        public override void Unload()
        {
        }

        #endregion


        private void OnHappinessChanged(FarmData farmData)
        {
            // Updates for farms other than the one currently selected are ignored.
            if (FarmService.CurrentFarmType == farmData.FarmType)
            {
                UpdateText(farmData.Happiness);
                UpdateIcon(farmData.Happiness);
            }
        }

        private void UpdateText(int happiness)
        {
             happinessText.text = Localize.Number(happiness);
        }

        private void UpdateIcon(int happiness)
        {
            // Zero counts as positive, and the two flags are exact opposites, so only one icon
            // group is active at a time.
            bool isPositive = happiness >= 0;
            bool isNegative = happiness < 0;

            for (int i = 0; i < positives.Length; i++)
            {
                positives[i].gameObject.SetActive(isPositive);
            }

            for (int i = 0; i < negatives.Length; i++)
            {
                negatives[i].gameObject.SetActive(isNegative);
            }
        }
    }
}
