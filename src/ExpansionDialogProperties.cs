/*
 * Carries the id of the expansion to buy and the optional sale event that the dialog shows as a
 * discount badge.
 */
namespace PELSALIA.AoK
{
	/// <summary>
	/// Holds Data for ExpansionDialogView
	/// </summary>
	public class ExpansionDialogProperties : IUIProperties
	{
		public readonly int ExpansionId;
		/// <summary>
		/// Writable because the dialog swaps it when a discount event starts or ends; null means no
		/// discount.
		/// </summary>
		public ExpansionDiscountEventData ExpansionSaleEvent;

		public ExpansionDialogProperties(int expansionId, ExpansionDiscountEventData expansionSaleEvent)
		{
			this.ExpansionId = expansionId;
			this.ExpansionSaleEvent = expansionSaleEvent;
		}
	}
}
