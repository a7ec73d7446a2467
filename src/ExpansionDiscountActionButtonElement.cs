/*
 * Action button for an expansion discount event. A click stores the event id as the last one seen,
 * then opens the discount info dialog filled from the active expansion discount event. That
 * dialog's show-me callback either runs the expansion show-me for the current farm or, when it
 * cannot, drops a completed-expansions tooltip.
 */
using PELSALIA.AoK.Generated.Balancing;
using PELSALIA.AoK.Generated;
using UnityEngine;

namespace PELSALIA.AoK
{
	public class ExpansionDiscountActionButtonElement : AActionButtonElement
	{
		public int EventId;

		#region IActionButtonElement

		public override ActionButtonType ActionType => ActionButtonType.ExpansionDiscount;

		public override FarmsType FarmsType => FarmsType.None;

		public override bool RemoveOnClick => true;

		public override void OnClick()
		{
			// EventId is a public field set by whoever creates the button; it is stored before the
			// event data is read.
			PlayerPrefs.SetInt("LastSeenExpansionSaleEventId", EventId);

			ExpansionDiscountEventData eventData = ExpansionService.GetActiveEventData();

			DiscountInfoDialogProperties properties = new DiscountInfoDialogProperties()
			{
				HeaderText = Core.Localization.Localize.Text("expansionDiscountDialog_title"),
				BodyText = Core.Localization.Localize.Text("expansionDiscountDialog_desc", Core.Localization.Localize.Number(eventData.shownDiscount * 100, 0)),
				DiscountText = Core.Localization.Localize.Percentage(eventData.shownDiscount, 0),
				ProgressTime = new ProgressTime(eventData.EndTimestamp - TimeUtil.RealTimeSinceStartup, eventData.EndTimestamp),
				ShowMeClicked = OnShowMeButtonClicked,
				IconAssetName = "ExpansionSaleIcn"
			};

			UIService.OpenDialog(
				new OpenDialogVO(ScreenIdentifierType.ExpansionDiscountInfoDialogIdentifier, properties, DialogPriority.Foreground));

		}

		private static void OnShowMeButtonClicked()
		{
			var currentFarmType = FarmService.CurrentFarmType;
			var showMeExpansion = new ShowMeExpansion(currentFarmType);

			if (showMeExpansion.CanShowMe())
				showMeExpansion.RunShowMe();
			else
			{
				// The tooltip is placed at the camera position flattened to z = 0 in world space.
				var labelPos = CameraService.MainCamera.CameraPosition;
				labelPos.z = 0;

				TooltipService.DropTooltip(Core.Localization.Localize.Text("floatingText_expansionsCompleted"), labelPos,
										   FarmSpaceType.Worldspace, 0);
			}
		}
		#endregion
	}
}
