/*
 * Runs the upgrade and info buttons of a building's context menu. Show attaches the button
 * listeners and the handler for building changes, and Hide removes them. The upgrade button,
 * together with its grey-out widget, is enabled only when the clicked object is a building whose
 * next level is available. This state is recomputed each time the clicked building changes.
 * Upgrade opens the upgrade dialog and closes the menu; Info opens the building info dialog in the
 * foreground.
 */
using System.Collections.Generic;
using PELSALIA.AoK.Generated;
using UnityEngine;
using UnityEngine.UI;

namespace PELSALIA.AoK
{
	public class ContextMenuUpgradeInfoComponent : AContextMenuComponent
	{
		[SerializeField] private Button upgradeButton;
		[SerializeField] private Button infoButton;
		[SerializeField] private InteractableWidget upgradeButtonGreyOutWidget;

		#region Init and Dispose

		public override void Init()
		{ }

		public override void Dispose()
		{ }

		#endregion

		#region Show and Hide
		public override void Show()
		{
			ContextMenuService.ClickedBuildingChanged += OnClickedBuildingChanged;
			SetButtonInteractivity();
			upgradeButton.onClick.AddListener(OnUpgradeClicked);
			infoButton.onClick.AddListener(OnInfoButtonClicked);
			base.Show();
		}

		public override void Hide()
		{
			ContextMenuService.ClickedBuildingChanged -= OnClickedBuildingChanged;
			upgradeButton.onClick.RemoveListener(OnUpgradeClicked);
			infoButton.onClick.RemoveListener(OnInfoButtonClicked);
			base.Hide();
		}
		#endregion

		public override string ToString() => "UpgradeInfoComponent";

		#region Events
		private void OnClickedBuildingChanged(IContextMenuObject contextMenuObject)
		{
			SetButtonInteractivity();
		}
		private void SetButtonInteractivity()
		{
			// A clicked object that is not a building object leaves both the button and the
			// grey-out widget disabled.
			var clickedBuilding = ContextMenuService.GetClickedBuilding();

			if (clickedBuilding is IContextMenuBuildingObject contextMenuBuilding && BuildingRequirementsCheckerService.IsNextLevelAvailable(contextMenuBuilding.BuildingData))
			{
				upgradeButtonGreyOutWidget.SetInteractable(true);
				upgradeButton.interactable = true;
			}
			else
			{
				upgradeButtonGreyOutWidget.SetInteractable(false);
				upgradeButton.interactable = false;
			}
		}

		private void OnUpgradeClicked()
		{
			var clickedBuilding = ContextMenuService.GetClickedBuilding();
			var contextMenuBuilding = clickedBuilding as IContextMenuBuildingObject;
			// The grey-out widget's state is checked again here, so a click is ignored unless
			// SetButtonInteractivity last enabled upgrading.
			if (contextMenuBuilding?.BuildingData == null || !upgradeButtonGreyOutWidget.IsInteractable)
			{
				return;
			}

			UIService.OpenDialog(new OpenDialogVO(ScreenIdentifierType.UpgradeDialogIdentifier, new UpgradeDialogProperties(contextMenuBuilding.BuildingData)));
			ContextMenuService.CloseContextMenu();
		}

		private static void OnInfoButtonClicked()
		{
			var clickedBuilding = ContextMenuService.GetClickedBuilding();
			var contextMenuBuilding = clickedBuilding as IContextMenuBuildingObject;
			if (contextMenuBuilding?.BuildingData == null)
			{
				return;
			}

			// The info dialog opens on the building's XmlId with only its current level
			// highlighted.
			UIService.OpenDialog(new OpenDialogVO(ScreenIdentifierType.BuildingInfoDialogIdentifier, new BuildingInfoProperties
			{
				BuildingId = contextMenuBuilding.BuildingData.XmlId,
				HighlightStages = new List<int> { contextMenuBuilding.BuildingData.Level }
			}, DialogPriority.Foreground));
		}
		#endregion
	}
}
