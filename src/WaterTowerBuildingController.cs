namespace PELSALIA.AoK {
    using Generated;
    using Generated.Protobuf;
    using UnityEngine;

    /// <summary>
    /// Shows an indicator while water tower actions remain and hides it once the limit is reached.
    /// Tapping opens the water tower dialog.
    /// </summary>
    public class WaterTowerBuildingController : OutskirtBuildingController {
        public override Vector3 IndicatorPosition => transform.position + (Vector3) indicatorOffset;

        protected override void OnEnable() {
            base.OnEnable();
            WaterTowerService.WaterTowerReady += OnWaterTowerReady;
            SceneInfoService.Register(this);
            CheckIndicator();
        }

        protected override void OnDisable() {
            base.OnDisable();
            WaterTowerService.WaterTowerReady -= OnWaterTowerReady;
            SceneInfoService.Remove<WaterTowerBuildingController>();
            IndicatorService.DeactivateIndicator(this);
        }

        /// <summary>
        /// Restricted buildings are left as they are.
        /// </summary>
        protected override void CheckIndicator() {
            if (!restricted) {
                OnWaterTowerReady(!PlayerService.IsActionLimitReached(LimitedActionType.WaterTower));
            }
        }

        protected override void TapBehaviour() {
            UIService.OpenDialog(new OpenDialogVO(ScreenIdentifierType.WaterTowerDialogIdentifier,
                                                  new WaterTowerDialogProperties(), DialogPriority.Foreground));
        }

        private void OnWaterTowerReady(bool isReady) {
            if (isReady && !restricted) {
                IndicatorService.ShowIndicatorForEvent(this);
            } else {
                IndicatorService.DeactivateIndicator(this);
            }
        }
    }
}
