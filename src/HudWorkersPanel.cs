/*
 * Shows the number of free workers on the current farm. Show draws
 * FarmService.CurrentFarm.FreeWorkers and subscribes to WorkersUpdatedUpdated, and Hide
 * unsubscribes.
 */
namespace PELSALIA.AoK
{
    using UnityEngine;
    using UnityEngine.UI;

    using Core.Localization;

    using PELSALIA.AoK.Generated.Balancing;

    public class HudWorkersPanel : APanelView
    {
        [SerializeField] protected Text workersText;

        #region IBaseNotEditorView

        public override void Load()
        {
        }

        public override void Show()
        {
            FarmService.WorkersUpdatedUpdated += OnWorkersChanged;
            UpdateText(FarmService.CurrentFarm.FreeWorkers);
        }

        public override void Hide()
        {
            FarmService.WorkersUpdatedUpdated -= OnWorkersChanged;
        }

        public override void Unload()
        {
        }

        #endregion

        void OnWorkersChanged(FarmData farmData)
        {
            // Worker updates from farms other than the current one leave the text unchanged.
            if (FarmService.CurrentFarmType == farmData.FarmType)
            {
                UpdateText(farmData.FreeWorkers);
            }
        }

        void UpdateText(int freeWorkers)
        {
            workersText.text = Localize.Number(freeWorkers);
        }
    }
}
