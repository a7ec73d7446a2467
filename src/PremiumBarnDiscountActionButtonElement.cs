/*
 * Main-farm action button for a premium barn discount event. A click does nothing without an
 * active outskirt discount event; otherwise it opens a discount info dialog filled from that event
 * and stores the event id as the last seen one. The dialog's show-me callback focuses the camera
 * on the premium barn.
 */
using UnityEngine;

using PELSALIA.AoK.Generated.Balancing;
using PELSALIA.AoK.Generated;

using Core.Localization;

namespace PELSALIA.AoK
{
	public class PremiumBarnDiscountActionButtonElement : AActionButtonElement
	{
		public override ActionButtonType ActionType => ActionButtonType.ExternalBarnDiscount;

		public override FarmsType FarmsType => FarmsType.MainFarm;

		public override bool RemoveOnClick => true;

		public override void OnClick()
		{
			OutskirtDiscountEventData activeEvent;
			// With no active event the click neither opens a dialog nor stores a seen event id.
			if(!OutskirtDiscountService.TryGetActiveEvent(out activeEvent)) return;

			DiscountInfoDialogProperties properties = new DiscountInfoDialogProperties()
			{
				HeaderText = Core.Localization.Localize.Text("externalBarnDiscountDialog_title"),
				BodyText = Core.Localization.Localize.Text("externalBarnDiscountDialog_desc", Core.Localization.Localize.Number(activeEvent.Discount * 100, 0)),
				DiscountText = Core.Localization.Localize.Percentage(activeEvent.Discount, 0),
				ProgressTime = activeEvent.RemainingRunningTime,
				ShowMeClicked = OnShowMeButtonClicked,
				IconAssetName = "PrimeSaleIcn"
			};

			// The expansion discount dialog screen is reused, with barn-specific texts and icon.
			UIService.OpenDialog(
				new OpenDialogVO(ScreenIdentifierType.ExpansionDiscountInfoDialogIdentifier, properties, DialogPriority.Foreground)
			);

			// The id is stored only after the dialog has been requested.
			PlayerPrefs.SetInt("LastSeenPremiumBarnDiscountEventId", activeEvent.Id);
		}

		private static void OnShowMeButtonClicked()
		{
			var premiumBarn = SceneInfoService.Get<PremiumBarnBuildingController>();

			// The camera moves only when the barn exists and its outskirts type is HiddenStash.
			if (premiumBarn != null && premiumBarn.OutskirtsType == OutskirtsType.HiddenStash)
			{
				CameraService.MainCamera.Focus(premiumBarn.transform.position);
			}
		}
	}
}
