/*
 * Scroller cell value object for one tradable resource, holding amount, type, premium type,
 * descriptions, selection and buy/sell flags.
 */
using PELSALIA.AoK.Generated.Balancing;

namespace PELSALIA.AoK
{
  public class FarmManagementGoodVO : AEnhancedScrollerCellVO<FarmManagementGoodVO>, IResourceVO, ITradableVO
  {
    public bool IsSelected;

    public long Amount { get; set; }

    public ResourcesType ResourceType { get; set; }

    public string PremiumType { get; set; }

    public string Description1 { get; set; }

    public string Description2 { get; set; }

    public bool IsSellable { get; set; }

    public bool IsBuyable { get; set; }

    public override string MiniDebugInfo => ResourceType.ToString();

    /// <summary>
    /// Same entry whenever ResourceType matches, whatever the amount; there is no null check, so a
    /// null argument throws.
    /// </summary>
    public override bool IsSameDataSet(FarmManagementGoodVO otherVO)
    {
      return ResourceType == otherVO.ResourceType;
    }

    /// <summary>
    /// Only Amount, ResourceType and the two trade flags count; PremiumType, the descriptions and
    /// IsSelected are ignored.
    /// </summary>
    public override bool Equals(FarmManagementGoodVO otherVO)
    {
      return otherVO != null
             && Amount == otherVO.Amount
             && ResourceType == otherVO.ResourceType
             && IsSellable == otherVO.IsSellable
             && IsBuyable == otherVO.IsBuyable;
    }

    /// <summary>
    /// Also copies IsSelected, which Equals ignores, but leaves PremiumType and both descriptions
    /// unchanged.
    /// </summary>
    public override void Copy(FarmManagementGoodVO otherVO)
    {
      Amount = otherVO.Amount;
      ResourceType = otherVO.ResourceType;
      IsSellable = otherVO.IsSellable;
      IsBuyable = otherVO.IsBuyable;
      IsSelected = otherVO.IsSelected;
    }
  }
}
