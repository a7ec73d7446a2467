/*
 * Main-farm action button that stays after a click and, when the scene holds a doghouse whose
 * outskirts type is WheelOfFortune, focuses the main camera on it; otherwise the click does
 * nothing.
 */
using UnityEngine;
using PELSALIA.AoK.Generated.Balancing;

namespace PELSALIA.AoK
{
	public class DogActionButtonElement : AActionButtonElement
	{
		#region AActionButtonElement Overrides

		public override FarmsType FarmsType => FarmsType.MainFarm;

		public override ActionButtonType ActionType => ActionButtonType.Dog;

		public override bool RemoveOnClick => false;

		public override void OnClick()
		{
			DoghouseBuildingController dog = SceneInfoService.Get<DoghouseBuildingController>();

			if (dog != null && dog.OutskirtsType == OutskirtsType.WheelOfFortune) {
				CameraService.MainCamera.Focus(dog.transform.position);
			}
		}
		#endregion
	}
}
