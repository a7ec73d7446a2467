/*
 * Show-me action that points the camera at the next unlockable expansion of one farm type.
 * CanShowMe asks ExpansionService whether any exist. RunShowMe acts only when that farm is the
 * current one and ExpansionService returns an expansion id above -1.
 */
using Core.Localization;
using PELSALIA.AoK.Generated.Balancing;
using IsoTools;
using UnityEngine;

namespace PELSALIA.AoK {
public class ShowMeExpansion : IShowMeAction {
	private readonly FarmsType farmType;
	int expansionId;

    private static readonly Vector2 kFocusOffset = new Vector2(8, 8);

    public ShowMeExpansion(FarmsType farmType)
    {
	    this.farmType = farmType;
    }
	
	public bool CanShowMe()
	{
		return ExpansionService.HasUnlockableExpansions(true, farmType);
	}
	
	public void RunShowMe()
	{
		if (FarmService.CurrentFarmType == farmType)
	    {
		    ContinueAfterFarmTypeSwitch();
	    }
	}

	void ContinueAfterFarmTypeSwitch()
	{
		expansionId = ExpansionService.GetNextUnlockableExpansion(true, farmType);
		if(expansionId > -1)
		{
			FocusAndZoomExpansion();
		}
	}

	public void Reset()
	{
	}

	private void FocusAndZoomExpansion()
	{
		IntVector2 position = BuildingGroundModel.GetExpansionPosition(true, farmType, expansionId);
		// The expansion's ground position plus kFocusOffset is converted from iso to screen space
		// and used as the focus point. The camera then zooms from its current level to MinSize
		// with no delay.
		Vector3 focusPoint = (Vector3)IsoWorld.Instance.IsoToScreen(new Vector3(position.x + kFocusOffset.x, position.y + kFocusOffset.y, 0));
		
		CameraService.MainCamera.Focus(focusPoint);
		CameraService.MainCamera.CreateInitialZoom(new MainCamera.ZoomingOptions()
		{
			OverrideInitialDelaySeconds = 0.0f,
			ShouldStartZoomFromCurrentZoomLevel = true,
			OverrideFinalZoomLevel = CameraService.MainCamera.MinSize
		});
	}
}
}
