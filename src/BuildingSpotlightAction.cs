/*
 * Tutorial step that greys out the screen except for a spotlight framed around one building. It
 * finds the building on the current farm by id and level and projects the corners of its grid
 * footprint to screen pixels. It turns those corners into stretch-all offsets on the configured
 * SpotLightWidget and hands that widget, with the overlay colour, to the tutorial service. If no
 * such building exists, nothing is shown.
 */
using IsoTools;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace PELSALIA.AoK
{
	public class BuildingSpotlightAction : ATutorialAction
	{
		[SerializeField]
		[Tooltip("The color of the overlay (grey out screen)")]
		private Color color;

		[SerializeField]
		[Tooltip("The Spotlights to show, but position and anchor will be overriden!")]
		private SpotLightWidget spotlight;

		[SerializeField]
		private int xmlId;

		[SerializeField]
		[Tooltip("Restricts spotlight to a building with given level, leave it empty or something below 1 to not specify a level.")]
		private int level;

		[SerializeField]
		[Tooltip("Spotlight position offset in grid space.")]
		private Vector2 gridOffset;

		[SerializeField]
		[Tooltip("Expanding the final size of a spotlight in each direction in pixels")]
		private Vector2 sizeExpand;

		protected override void Enter()
		{
			BuildingData building = BuildingService.GetBuilding(FarmService.CurrentFarm.IsMyPlayer, FarmService.CurrentFarmType, xmlId, level);
			if (building == null)
			{
				return;
			}

			// The footprint walk starts at the building's grid origin plus gridOffset and adds the
			// extents one corner at a time. For example, origin (4,6) with unrotated extents 2x3
			// gives left (4,6), bottom (4,9), right (6,9) and top (6,6).
			Vector3 isoPosition = new Vector3
				(
					building.GridPosition.x + gridOffset.x,
					building.GridPosition.y + gridOffset.y
				);

			// A rotated building swaps its X and Y extents so the footprint matches its
			// orientation on the grid.
			int buildingSizeX = building.IsRotated ? building.YExtent : building.XExtent;
			int buildingSizeY = building.IsRotated ? building.XExtent : building.YExtent;

			Vector3 positionLeft = CameraService.MainCamera.WorldToScreenPoint(IsoWorld.Instance.IsoToScreen(isoPosition));
			
			isoPosition.y += buildingSizeY;

			Vector3 positionBottom = CameraService.MainCamera.WorldToScreenPoint(IsoWorld.Instance.IsoToScreen(isoPosition));
			
			isoPosition.x += buildingSizeX;

			Vector3 positionRight = CameraService.MainCamera.WorldToScreenPoint(IsoWorld.Instance.IsoToScreen(isoPosition));

			isoPosition.y -= buildingSizeY;
			
			Vector3 positionTop = CameraService.MainCamera.WorldToScreenPoint(IsoWorld.Instance.IsoToScreen(isoPosition));

			SpotlightController spotlightController = SceneInfoService.Get<SpotlightController>();
			BuildingController buildingController = SceneInfoService.Get<BuildingController>();
			// Screen positions are in pixels while widget offsets are in canvas units, so each
			// distance below is divided by the canvas scale factor.
			Vector2 canvasSize = spotlightController.ParentCanvas.pixelRect.size;
			float scale = spotlightController.ParentCanvas.scaleFactor;
			spotlight.Anchor = AnchorPresets.StretchAll;
			// With stretch-all anchors, MinOffset is the distance from the left and bottom canvas
			// edges and MaxOffset is the negative distance from the right and top edges.
			// sizeExpand pushes each side outward. Example: canvas width 1000, scale 2, bottom.x
			// 300, top.x 700 and expand 10 give min x 145 and max x -145.
			spotlight.MinOffset = new Vector2((positionBottom.x - sizeExpand.x) / scale
												    , (positionLeft.y - sizeExpand.y) / scale);
			spotlight.MaxOffset = new Vector2(-((canvasSize.x - positionTop.x - sizeExpand.x) / scale)
												    , -((canvasSize.y - positionRight.y - sizeExpand.y) / scale));

			IsoBuildingComponent isoBuilding;
			// Target is assigned only when the building controller, the iso building and its
			// component are all found; otherwise the widget keeps its previous Target.
			if (buildingController != null && buildingController.TryGetIsoBuilding(building.BuildingId, out isoBuilding) && isoBuilding.BuildingComponent != null)
			{
				spotlight.Target = isoBuilding.BuildingComponent.transform;
			}
			
			// The serialized widget is changed in place and passed as the only mask.
			TutorialService.UpdateSpotlight(new SpotlightPanelProperties
			                                {
			                                	Color = color,
			                                	Masks = new[] { spotlight }
			                                });
		}

		protected override void Exit()
		{
		}
	}
}
