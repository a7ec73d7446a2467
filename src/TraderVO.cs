/*
 * Value object for one trader offer in the enhanced scroller. IsSameDataSet matches two offers on
 * Id alone, while Equals compares all ten properties to detect changed contents. Copy overwrites
 * all ten properties from another instance.
 */
namespace PELSALIA.AoK
{
	public class TraderVO : AEnhancedScrollerCellVO<TraderVO>
	{
		public int Id { get; set; }

		public int Discount { get; set; }

		public int NewPrice { get; set; }

		public int OldPrice { get; set; }

		public int Amount { get; set; }

		public bool IsPurchased { get; set; }

		public string CostIconName { get; set; }

		public string RewardIconName { get; set; }

		public string RewardDescText { get; set; }

		public int ResourceCostId { get; set; }

		/// <summary>
		/// The debug label is just the Id.
		/// </summary>
		public override string MiniDebugInfo { get { return Id.ToString(); } }

		public override bool IsSameDataSet(TraderVO otherVO)
		{
			if (otherVO == null)
			{
				return false;
			}

			return Id == otherVO.Id;
		}

		/// <summary>
		/// Two offers with the same Id but different prices count as the same data set yet are not
		/// equal, which is exactly the case the scroller controller updates.
		/// </summary>
		public override bool Equals(TraderVO otherVO)
		{
			if (otherVO == null)
			{
				return false;
			}

			return Id == otherVO.Id
			       && Discount == otherVO.Discount
			       && NewPrice == otherVO.NewPrice
			       && OldPrice == otherVO.OldPrice
			       && Amount == otherVO.Amount
			       && IsPurchased == otherVO.IsPurchased
			       && ResourceCostId == otherVO.ResourceCostId
			       && RewardDescText == otherVO.RewardDescText
			       && CostIconName == otherVO.CostIconName
			       && RewardIconName == otherVO.RewardIconName;
		}

		/// <summary>
		/// otherVO must not be null, because a null argument throws when its Id is read.
		/// </summary>
		public override void Copy(TraderVO otherVO)
		{
			Id = otherVO.Id;
			Discount = otherVO.Discount;
			NewPrice = otherVO.NewPrice;
			OldPrice = otherVO.OldPrice;
			Amount = otherVO.Amount;
			IsPurchased = otherVO.IsPurchased;
			ResourceCostId = otherVO.ResourceCostId;
			CostIconName = otherVO.CostIconName;
			RewardIconName = otherVO.RewardIconName;
			RewardDescText = otherVO.RewardDescText;
		}
	}
}
