/*
 * Turns an outskirt task's building id into an OutskirtsType and shows the matching place.
 * Academy, Market, Nursery and WheelOfFortune open their dialogs, while ManaWell moves the camera
 * to that outskirt in the scene. An id matching none of these does nothing.
 */
using PELSALIA.AoK.Generated;
using PELSALIA.AoK.Generated.Balancing;
using System.Collections.Generic;

namespace PELSALIA.AoK {

    public static class UseOutskirtExtension {

        public static void ShowMe(this UseOutskirtTask task) {
            if (task == null) {
                return;
            }

            // The id is cast without a range check, so a value outside the listed cases falls
            // through the switch silently.
            OutskirtsType outskirtsType = (OutskirtsType)task.OutsideBuildingId;
            switch (outskirtsType) {
                case OutskirtsType.Academy:
                    UIService.OpenDialog(new OpenDialogVO(ScreenIdentifierType.LibraryDialogIdentifier, new LibraryMenuProperties {

                    }));
                    break;
                case OutskirtsType.Market:
                    UIService.OpenDialog(new OpenDialogVO(ScreenIdentifierType.ContractsDialogIdentifier, new ContractDialogProperties {

                    }));
                    break;
                case OutskirtsType.ManaWell:
                    FocusOutskirt(outskirtsType);
                    break;
                case OutskirtsType.Nursery:
                    // Nursery opens the water tower dialog on its Products tab.
                    UIService.OpenDialog(new OpenDialogVO(ScreenIdentifierType.WaterTowerDialogIdentifier, new WaterTowerDialogProperties
                    {
                        PreselectedTab = WaterTowerDialogProperties.WaterTowerTab.Products
                    }));
                    break;
                case OutskirtsType.WheelOfFortune:
                    UIService.OpenDialog(new OpenDialogVO(ScreenIdentifierType.DoghouseMenuDialogIdentifier, new DoghouseDialogProperties {

                    }));
                    break;
            }
        }

        /// <summary>
        /// Reads the outskirt controllers registered with SceneInfoService and focuses the camera
        /// on the first one whose type matches. A missing list or no match leaves the camera
        /// unchanged.
        /// </summary>
        private static void FocusOutskirt(OutskirtsType outskirtsType) {
            List<OutskirtBuildingController> outskirts = SceneInfoService.Get<List<OutskirtBuildingController>>();
            if (outskirts != null) {
                for (int i = 0; i < outskirts.Count; i++) {
                    if (outskirts[i].OutskirtsType == outskirtsType) {
                        CameraService.MainCamera.Focus(outskirts[i].GetFocusPosition());
                        break;
                    }
                }
            }
        }
        
    }

}
