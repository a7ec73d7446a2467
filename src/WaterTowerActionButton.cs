/*
 * A main-farm action button that moves the camera focus to the water tower and stays after
 * clicking. If no water tower controller is found in the scene, the click does nothing.
 */
namespace PELSALIA.AoK
{
    public class WaterTowerActionButton : AActionButtonElement
    {
        public override ActionButtonType ActionType { get { return ActionButtonType.Watertower; } }
        public override PELSALIA.AoK.Generated.Balancing.FarmsType FarmsType { get { return PELSALIA.AoK.Generated.Balancing.FarmsType.MainFarm; } }
        public override bool RemoveOnClick { get { return false; } }
         
        public override void OnClick()
        {
            WaterTowerBuildingController building = SceneInfoService.Get<WaterTowerBuildingController>();
            if (building != null)
            {
                CameraService.MainCamera.Focus(building.transform.position);
            }
        }
    }
}
