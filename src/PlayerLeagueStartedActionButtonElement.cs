/*
 * Main-farm action button for a started player league: a click focuses the main camera on the
 * scene's league building when it exists, and the button stays afterwards.
 */
using PELSALIA.AoK.Generated.Balancing;
using UnityEngine;

namespace PELSALIA.AoK
{
	public class PlayerLeagueStartedActionButtonElement : AActionButtonElement
	{
		public PlayerLeagueStartedActionButtonElement() { }

		public override FarmsType FarmsType => FarmsType.MainFarm;

		public override ActionButtonType ActionType => ActionButtonType.PlayerLeagueStart;

		public override bool RemoveOnClick => false;

		public override void OnClick() 
		{
			var leagueBuilding = SceneInfoService.Get<LeagueController>();
			if(leagueBuilding != null)
				CameraService.MainCamera.Focus(leagueBuilding.GetFocusPosition());
		}
	}
}
