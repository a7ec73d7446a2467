/*
 * Drives the doghouse building's attention indicator and opens the doghouse dialog on tap. While
 * enabled it listens for limited-action updates and doghouse readiness. It hides the indicator
 * once the doghouse action limit is reached and shows it otherwise. Disabling removes the
 * listeners and the indicator.
 */
namespace PELSALIA.AoK {
    using Generated;
    using Generated.Protobuf;
    using UnityEngine;

    public class DoghouseBuildingController : OutskirtBuildingController {
        public override Vector3 IndicatorPosition => transform.position + (Vector3) indicatorOffset;

        protected override void OnEnable() {
            base.OnEnable();
            PlayerService.LimitedActionDataUpdated += OnLimitedActionUpdate;
            DogService.DoghouseReady += OnDoghouseReady;
            SceneInfoService.Register(this);
            CheckIndicator();
        }

        protected override void CheckIndicator() {
            // When restricted, the current indicator state is left untouched rather than being
            // hidden.
            if (!restricted) {
                if (PlayerService.IsActionLimitReached(LimitedActionType.Doghouse)) {
                    IndicatorService.DeactivateIndicator(this);
                } else {
                    IndicatorService.ShowIndicatorForEvent(this);
                }
            }
        }

        protected override void OnDisable() {
            base.OnDisable();
            PlayerService.LimitedActionDataUpdated -= OnLimitedActionUpdate;
            DogService.DoghouseReady -= OnDoghouseReady;
            SceneInfoService.Remove<DoghouseBuildingController>();
            IndicatorService.DeactivateIndicator(this);
        }

        protected override void TapBehaviour() {
            UIService.OpenDialog(new OpenDialogVO(ScreenIdentifierType.DoghouseMenuDialogIdentifier,
                                                  new DoghouseDialogProperties(), DialogPriority.Foreground));
        }

        private void OnLimitedActionUpdate(LimitedActionType type) {
            if (type == LimitedActionType.Doghouse) {
                // Unlike CheckIndicator, a restricted building actively hides its indicator here.
                if (restricted || PlayerService.IsActionLimitReached(type)) {
                    IndicatorService.DeactivateIndicator(this);
                } else {
                    IndicatorService.ShowIndicatorForEvent(this);
                }
            }
        }

        /// <summary>
        /// Shows the indicator without checking the restriction or the action limit.
        /// </summary>
        private void OnDoghouseReady() {
            IndicatorService.ShowIndicatorForEvent(this);
        }

        /// <summary>
        /// Empty override: no level-based loading happens for this building.
        /// </summary>
        protected override void LoadBuilding(int level) { }
    }
}
