/*
 * Runs the upgrade and info buttons of an outskirt's context menu. It also shows a discount
 * indicator while a matching discount event is active. Show attaches the listeners and the handler
 * for clicked-object changes, and Hide removes them and cancels the pending indicator timer.
 * Upgrade is enabled when the outskirt model reports a next level. Upgrading opens a general main
 * dialog with a single upgrade tab built from the serialized prefab name, icon and title. Info
 * opens a farm machine info dialog.
 */
using System;
using Core.Localization;
using PELSALIA.AoK.Generated;
using PELSALIA.AoK.Generated.Balancing;
using PELSALIA.AoK.Generated.Protobuf;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

namespace PELSALIA.AoK
{
	public class ContextMenuUpgradeOutskirtInfoComponent : AContextMenuComponent
	{
		[SerializeField] private Button upgradeButton;
		[SerializeField] private Button infoButton;
		[SerializeField] private InteractableWidget upgradeButtonGreyOutWidget;

		[Header("Upgrade Content")]
		[SerializeField] private string UpgradeContentPrefabName;
		[SerializeField] private Sprite UpgradeTabIcon;
		[SerializeField][LocalizedStringAttribute] private string UpgradeTitleText;

		[Header("Discount Indicator")]
		[SerializeField] private GameObject indicatorImage;
		private ITimer hideIndicatorTimer;

		/// <summary>
		/// This is null when nothing is clicked or the clicked object is not an outskirt; every
		/// caller checks for that.
		/// </summary>
		private static IOutskirtContextMenuObject ClickedOutskirtContextMenuObject
		{
			get
			{
				var clickedBuilding = ContextMenuService.GetClickedBuilding();
				return clickedBuilding as IOutskirtContextMenuObject;
			}
		}
		public override string ToString() => "ContextMenuUpgradeOutskirtInfoComponent";

		#region Init and Dispose

		public override void Init()
		{ }

		public override void Dispose()
		{ }

		#endregion

		#region Show and Hide

		public override void Show()
		{
			ContextMenuService.ClickedBuildingChanged += OnClickedOutskirtChanged;
			SetButtonInteractivity();
			upgradeButton.onClick.AddListener(OnUpgradeClicked);
			infoButton.onClick.AddListener(OnInfoButtonClicked);
			base.Show();
		}

		public override void Hide()
		{
			ContextMenuService.ClickedBuildingChanged -= OnClickedOutskirtChanged;
			upgradeButton.onClick.RemoveListener(OnUpgradeClicked);
			infoButton.onClick.RemoveListener(OnInfoButtonClicked);
			TimeService.CancelTimer(hideIndicatorTimer);
			base.Hide();
		}

		#endregion

		#region Events

		private void OnClickedOutskirtChanged(IContextMenuObject contextMenuObject)
		{
			SetButtonInteractivity();
		}
		private void SetButtonInteractivity()
		{
			var clickedOutskirt = ClickedOutskirtContextMenuObject;
			// The outskirt data comes from OutskirtsModel by type; the context menu object itself
			// only provides that type.
			if (clickedOutskirt != null && BuildingRequirementsCheckerService.IsNextLevelAvailable(OutskirtsModel.GetOutskirt(true, clickedOutskirt.OutskirtsType)))
			{
				upgradeButtonGreyOutWidget.SetInteractable(true);
				upgradeButton.interactable = true;
			}
			else
			{
				upgradeButtonGreyOutWidget.SetInteractable(false);
				upgradeButton.interactable = false;
			}

			SetIndicatorSwitch(clickedOutskirt);
		}

		private void SetIndicatorSwitch(IOutskirtContextMenuObject outskirtContextMenuObject)
		{
			OutskirtDiscountEventData eventData;
			OutskirtDiscountService.TryGetActiveEvent(out eventData);
			// The indicator is hidden first, so it stays visible only when this call decides to
			// show it.
			HideIndicatorSwitch();

			// The indicator is shown only for the HiddenStash outskirt, and only while an
			// ExternalBarnDiscount1 event is active.
			if(eventData != null && eventData.Type == FarmEventsType.ExternalBarnDiscount1 && outskirtContextMenuObject != null && outskirtContextMenuObject.OutskirtsType == OutskirtsType.HiddenStash)
			{
				ShowIndicatorSwitch();
				// The timer fires at the current real time since startup plus the event's
				// remaining time: 30 seconds left at 100 gives 130, when HideIndicatorSwitch runs.
				hideIndicatorTimer = new DefaultTimer("ExternalBarnDiscount end", eventData.RemainingRunningTime.RemainingTime + TimeUtil.RealTimeSinceStartup, HideIndicatorSwitch);
				TimeService.ScheduleTimer(hideIndicatorTimer);
			}
		}

		private void ShowIndicatorSwitch()
		{
			indicatorImage.SetActive(true);
		}

		private void HideIndicatorSwitch()
		{
			indicatorImage.SetActive(false);
		}

		private static void OnInfoButtonClicked()
		{
			var clickedOutskirt = ClickedOutskirtContextMenuObject;
			if (clickedOutskirt != null)
			{
				var farmMachineInfoDialogProperties = new FarmMachineInfoDialogProperties
				{
					OutskirtsType = clickedOutskirt.OutskirtsType,
					LevelOffset = clickedOutskirt.ShiftLevelDisplay,
					HasNextButton = clickedOutskirt.OutskirtsType != OutskirtsType.HiddenStash,
					HasPreviousButton = clickedOutskirt.OutskirtsType != OutskirtsType.HiddenStash,
				};
				UIService.OpenDialog(new OpenDialogVO(ScreenIdentifierType.FarmMachineInfoDialogIdentifier, farmMachineInfoDialogProperties, DialogPriority.Foreground));
			}
		}

		private void OnUpgradeClicked()
		{
			var clickedBuilding = ClickedOutskirtContextMenuObject;
			if (clickedBuilding != null)
			{
				var dialogProperties = new GeneralMainDialogProperties();
				var upgradeProperties = new UpgradeOutskirtBuildingDialogProperties
				{
					OutskirtType = clickedBuilding.OutskirtsType,
					CloseOnUpgradeScreenIdentifier = ScreenIdentifierType.GeneralMainDialogIdentifier,
					InfoButtonPressed = OnInfoButtonClicked,
					ShiftLevelDisplay = clickedBuilding.ShiftLevelDisplay
				};
				var tabsContent = new GeneralMainDialogProperties.TabContentProperties[]
				{
					new GeneralMainDialogProperties.TabContentProperties
					{
						ContentPrefabName = UpgradeContentPrefabName,
						Properties = upgradeProperties,
						TabIconName = UpgradeTabIcon.name,
						TabTitleText = UpgradeTitleText
					}
				};

				dialogProperties.TabsContentPropertieses = tabsContent;
				UIService.OpenDialog(new OpenDialogVO(ScreenIdentifierType.GeneralMainDialogIdentifier, dialogProperties, DialogPriority.Foreground));
			}
		}
		#endregion
	}
}
