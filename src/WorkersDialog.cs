using Core.Localization;
using TMPro;
using UnityEngine;

namespace PELSALIA.AoK
{
    /// <summary>
    /// Shows the current farm's workers: free, busy and in total. Opened from the HUD's workers
    /// button.
    /// </summary>
    public class WorkersDialog : ADialogView
    {
        [SerializeField] private TMP_Text freeWorkersText;
        [SerializeField] private TMP_Text usedWorkersText;
        [SerializeField] private TMP_Text totalWorkersText;

        protected override void DialogShow()
        {
            base.DialogShow();
            // Paired with DialogHide so a hidden dialog stops updating.
            FarmService.WorkersUpdatedUpdated += OnWorkersChanged;
            UpdateWorkers(FarmService.CurrentFarm);
        }

        protected override void DialogHide()
        {
            FarmService.WorkersUpdatedUpdated -= OnWorkersChanged;
            base.DialogHide();
        }

        private void OnWorkersChanged(FarmData farmData)
        {
            // Worker events for farms other than the one shown are ignored.
            if (FarmService.CurrentFarmType == farmData.FarmType)
            {
                UpdateWorkers(farmData);
            }
        }

        private void UpdateWorkers(FarmData farmData)
        {
            freeWorkersText.text = Localize.Number(farmData.FreeWorkers);
            usedWorkersText.text = Localize.Number(farmData.UsedWorkers);
            totalWorkersText.text = Localize.Number(farmData.TotalWorkers);
        }
    }
}
