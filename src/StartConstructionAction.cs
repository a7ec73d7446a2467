/*
 * Waits until a building of the chosen type is added in the Constructing state, then sets the
 * Construction trigger on Tutorial; Exit stops listening.
 */
using PELSALIA.AoK.Generated;
using PELSALIA.AoK.Generated.Balancing;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace PELSALIA.AoK
{
    public class StartConstructionAction : ATutorialAction
    {
        [SerializeField, Tooltip("The building to compare if the construction is starting")]
        private BuildingsType building = BuildingsType.None;

        protected override void Enter()
        {
            BuildingService.BuildingAdded += OnBuildingAdded;
        }

        private void OnBuildingAdded(BuildingData buildingData)
        {
            // The enum's integer value is compared with XmlId, and buildings of another type or
            // added in any other state are ignored.
            if (buildingData.XmlId == (int) building && buildingData.BuildingState == BuildingState.Constructing)
            {
                Tutorial.SetTrigger(TutorialConstant.Construction);
            }
        }

        protected override void Exit()
        {
            BuildingService.BuildingAdded -= OnBuildingAdded;
        }
    }
}
