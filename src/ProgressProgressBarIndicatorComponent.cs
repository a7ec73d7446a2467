/*
 * A progress bar indicator that registers with TimeService while its ProgressTime has time
 * remaining. SetProgress chooses the update rate from the total time and draws the first frame.
 * Each UpdateCall pushes the remaining time to the bar. The component unregisters once no time
 * remains or when it returns to the pool.
 */
using UnityEngine;

namespace PELSALIA.AoK
{
    public class ProgressProgressBarIndicatorComponent : AProgressIndicatorComponent, IUpdate
    {
        private const int kTimeThresholdToUseSecondUpdate = 600;

        [SerializeField]
        private Progressbar progressbar;

        private UpdateIntervall usedUpdateInvervall;
        private ProgressTime ProgressTime;

        public void UpdateCall()
        {
            if (InProgress)
            {
                progressbar.SetProgress(ProgressTime.RemainingTime);
            }
            else
            {
                // The removal uses the same interval the registration used.
                TimeService.RemoveUpdateCall(this, usedUpdateInvervall);
                ProgressTime = null;
            }
        }

        public void SetProgress(ProgressTime progressTime)
        {
            ProgressTime = progressTime;

            if (InProgress)
            {
                // For example, a 300 s total redraws every update, while a total of 600 s or more
                // redraws once per second.
                usedUpdateInvervall = progressTime.TotalTime < kTimeThresholdToUseSecondUpdate ? UpdateIntervall.EveryUpdate : UpdateIntervall.EverySecond;
                progressbar.SetProgress(progressTime.RemainingTime, progressTime.TotalTime);
                TimeService.AddUpdateCall(this, usedUpdateInvervall);
            }
        }

        public void SetProgressbarFillType(ProgressbarFillType fillType)
        {
            // Grow inverts the bar's value, and Empty hides the fill rectangle.
            progressbar.inverseValue = fillType == ProgressbarFillType.Grow;
            progressbar.fillRect.gameObject.SetActive(fillType != ProgressbarFillType.Empty);
        }

        private bool InProgress => progressbar != null && ProgressTime != null && ProgressTime.RemainingTime > 0;

        public override void OnReturnToPool()
        {
            base.OnReturnToPool();

            // ProgressTime is set to null after each removal, so a bar that UpdateCall has already
            // unregistered is not removed a second time.
            if (ProgressTime != null)
            {
                TimeService.RemoveUpdateCall(this, usedUpdateInvervall);
                ProgressTime = null;
            }
        }
    }
}
