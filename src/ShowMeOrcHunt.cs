/*
 * Moves the camera to a randomly chosen active orc hunt on the main farm when one exists. The
 * expansion's grid position is shifted by FocusOffset, converted to screen space, focused, and
 * zoomed in to the camera's MinSize.
 */
#region

using PELSALIA.AoK.Generated.Balancing;
using UnityEngine;

#endregion



namespace PELSALIA.AoK {
  
    public class ShowMeOrcHunt : IShowMeAction {

        /// <summary>
        /// Added to the expansion's grid corner before the screen conversion; an expansion at 10,20
        /// is focused at iso 15,25.
        /// </summary>
        private static readonly Vector2 FocusOffset = new Vector2(5, 5);

        public bool CanShowMe() {
            return OrcHuntService.HasActiveOrcHunt;
        }

        public void RunShowMe() {
            FocusAndZoomExpansion(OrcHuntService.GetRandomActiveOrcHunt);
        }

        /// <summary>
        /// Holds no state, so there is nothing to clear.
        /// </summary>
        public void Reset() {
        }

        private static void FocusAndZoomExpansion(int expansionId) {
            IntVector2 intVector2 = BuildingGroundModel.GetExpansionPosition(true, FarmsType.MainFarm, expansionId);

            Vector2 focusedExpansionPos = IsoTools.IsoWorld.Instance.IsoToScreen(new Vector3(intVector2.x + FocusOffset.x, intVector2.y + FocusOffset.y, 0));

            CameraService.MainCamera.Focus(focusedExpansionPos);
            CameraService.MainCamera.CreateInitialZoom(
                new MainCamera.ZoomingOptions {
                    OverrideInitialDelaySeconds = 0,
                    ShouldStartZoomFromCurrentZoomLevel = true,
                    OverrideFinalZoomLevel = CameraService.MainCamera.MinSize
                });
        }
    }
}
