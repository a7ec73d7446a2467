/*
 * Farm state active while the context menu for a clicked building or outskirt object is open.
 * Enter hides indicators, stops camera input, takes the clicked object from ContextMenuService,
 * focuses the camera on it and selects it. Exit undoes each of these steps. The object is kept in
 * a field between the two calls so that Exit can deselect the same outskirt object.
 */
using System.Collections.Generic;
using System;
using Object = UnityEngine.Object;

namespace PELSALIA.AoK
{
	/// <summary>
	/// Is the menu context menu state.
	/// </summary>
	public class ContextMenuFarmState : FarmStateService.AFarmState
	{
		/// <summary>
		/// Shows the world-anchored main menu together with the top HUD panel.
		/// </summary>
		private static readonly PanelData[] usedPanels = new PanelData[]
		{
			new PanelData
			{
				PanelType = PanelLayerType.WorldAnchored,
				Properties = new ContextMenuProperties(),
				ScreenId = new ScreenIdentifier("ContextMenuMainPanel", "Default")
			},
			new PanelData
			{
				PanelType = PanelLayerType.Hud,
				Properties = null,
				ScreenId = new ScreenIdentifier("HudTopPanel", "Default")
			}
		};

		public override IEnumerable<PanelData> UsedPanels
		{
			get { return usedPanels; }
		}

		private IContextMenuObject contextMenuObject;

		public override Type[] ValidTransitionStates
		{
			get { return null; }
		}

		public override bool IsAccessibleFromAnyState
		{
			get { return true; }
		}

		protected override void RegisterBehaviours()
		{
		}

		protected override void UnregisterBehaviours()
		{
		}

		public override Promise Enter(FarmStateService.AFarmState previousState)
		{
			var result = base.Enter(previousState);

			IndicatorService.HideIndicators();

			CameraService.MainCamera.IsHandlingInput = false;

			// Enter expects a clicked object to exist, because the next line reads its
			// FocusPosition directly.
			contextMenuObject = ContextMenuService.GetClickedBuilding();
			CameraService.FocusPosition(contextMenuObject.FocusPosition);

			if (contextMenuObject is IContextMenuBuildingObject buildingObject)
			{
				BuildingService.SelectBuilding(buildingObject.BuildingData);
			}
			else if (contextMenuObject is IOutskirtContextMenuObject outskirtObject)
			{
				outskirtObject.Select();
			}

			// Resolved at once, so the transition finishes without waiting for the camera focus.
			result.Resolve();
			return result;
		}

		public override Promise Exit(FarmStateService.AFarmState nextState)
		{
			var result = base.Exit(nextState);

			CameraService.MainCamera.IsHandlingInput = true;
			IndicatorService.ShowIndicators();

			// The building selection is cleared on every exit, including when an outskirt object
			// was selected.
			BuildingService.SelectBuilding(null);

			if (contextMenuObject is IOutskirtContextMenuObject outskirtObject)
			{
				outskirtObject.DeSelect();
			}
			
			result.Resolve();
			return result;
		}

		public override bool HasLongTapBehavior
		{
			get { return true; }
		}
	}
}
