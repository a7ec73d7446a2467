/*
 * Shows an indicator icon on this object while the main farm's shortest progress timer is
 * complete, and hides it otherwise. The check runs on enable and again each time
 * FarmProgressInfoService reports a change to that timer. Tapping the indicator switches the app
 * to the main farm's iso game state. Disabling stops listening for changes and removes the
 * indicator.
 */
using PELSALIA.AoK.Generated.Balancing;
using UnityEngine;

namespace PELSALIA.AoK
{
    public class MainFarmProgressCompleteComponent : MonoBehaviour, IIndicatorObject
    {
        [SerializeField]
        private Vector2 indicatorOffset;

        [SerializeField]
        [AssetName]
        private string indicatorIconName;

        /// <summary>
        /// Only x and y are offset; z is taken from the transform.
        /// </summary>
        public Vector3 IndicatorPosition
        {
            get
            {
                var position = this.transform.position;
                position.x += this.indicatorOffset.x;
                position.y += this.indicatorOffset.y;
                return position;
            }
        }

        private void OnEnable()
        {
            FarmProgressInfoService.MainFarmShortestProgressTimeChanged += this.OnTimerChanged;

            // Evaluated right away, so the indicator matches the current timer before any change
            // event arrives.
            CheckIndicator();
        }

        public void OnDisable()
        {
            // The indicator is removed on disable, after unsubscribing.
            FarmProgressInfoService.MainFarmShortestProgressTimeChanged -= this.OnTimerChanged;

            IndicatorService.DeactivateIndicator(this);
        }

        public void OnIndicatorTapped()
        {
            AppStateService.GoToIsoGameState(FarmsType.MainFarm);
        }

        private void CheckIndicator()
        {
            ProgressTime progressTime;
            // When there is no timer, or the shortest timer is not complete, the indicator is
            // deactivated.
            if (FarmProgressInfoService.TryGetShortestMainFarmTime(out progressTime) && progressTime.IsComplete)
            {
                IndicatorService.ShowIndicatorWithIcon(this, this.indicatorIconName);
            }
            else
            {
                IndicatorService.DeactivateIndicator(this);
            }
        }

        private void OnTimerChanged()
        {
            CheckIndicator();
        }
    }
}
