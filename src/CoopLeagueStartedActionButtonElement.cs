/*
 * Action entry for a newly started coop league event on the main farm. A click focuses the main
 * camera on the scene's LeagueController position when one is found, and the entry is then parked
 * rather than removed.
 */
using PELSALIA.AoK.Generated.Balancing;
using UnityEngine;

namespace PELSALIA.AoK {
    public class CoopLeagueStartedActionButtonElement : AActionButtonElement{
        public override FarmsType FarmsType {
            get { return FarmsType.MainFarm; }
        }

        public override ActionButtonType ActionType {
            get {
                return ActionButtonType.CoopLeagueStart;
            }
        }

        public override bool RemoveOnClick {
            get { return false; }
        }

        public override void OnClick() {

            LeagueController main = SceneInfoService.Get<LeagueController>();
            if (main != null) {
                CameraService.MainCamera.Focus(main.GetFocusPosition());
            }
        }
    }
}
