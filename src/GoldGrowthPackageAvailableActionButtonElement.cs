/*
 * Action button for an available gold-growth package: a click queues the payment dialog with the
 * ActionButton click source, no resource type and the offer id taken from the balancing constants.
 * The button stays after the click.
 */
using Core.Localization;

using PELSALIA.AoK.Generated;
using PELSALIA.AoK.Generated.Balancing;

namespace PELSALIA.AoK
{
	public class GoldGrowthPackageAvailableActionButtonElement : AActionButtonElement
	{
		#region Constructors

		public GoldGrowthPackageAvailableActionButtonElement()
		{
		}

		#endregion
		#region IActionButtonElement

		public override ActionButtonType ActionType => ActionButtonType.GoldGrowthPackageAvailable;

		public override FarmsType FarmsType => FarmsType.None;

		public override bool RemoveOnClick => false;

		public override void OnClick()
		{
			FarmPaymentService.OpenPaymentDialog(
				ShopClickSource.ActionButton,
				true,
				DialogPriority.Enqueue,
				ResourcesType.None,
				BalancingDataService.Constants.growingGoldOfferId
			);
		}
		#endregion
	}
}
