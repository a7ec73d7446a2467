/*
 * Holds the display data for one package cell in an enhanced scroller list: collect status, level
 * requirement, resource amount and icon, package id and offer ownership. IsSameDataSet compares
 * all six values, Copy transfers all of them, and MiniDebugInfo prints a short summary.
 */
namespace PELSALIA.AoK
{
  public class GoldGrowthCollectPackageVO : AEnhancedScrollerCellVO<GoldGrowthCollectPackageVO>
  {
    public enum CollectedStatus
    {
      Collected,
      ReadyToCollect,
      UnavailableToCollect
    }

    public CollectedStatus Status { get; set; }

    public int RequiredLevel { get; set; }

    public long ResourceAmount { get; set; }

    public string ResourceIconName { get; set; }

    public int PackageId { get; set; }

    public bool DoesPlayerOwnOffer { get; set; }

    public override string MiniDebugInfo { get
    {
      // Placeholder {4} is PackageId, so the output reads like "[icon 3]:500, lvl 10 -
      // ReadyToCollect".
      return string.Format("[{0} {4}]:{1}, lvl {2} - {3}", ResourceIconName, ResourceAmount, RequiredLevel, Status, PackageId);
    }}

    public override bool IsSameDataSet(GoldGrowthCollectPackageVO otherVO)
    {
      return RequiredLevel == otherVO.RequiredLevel &&
             ResourceAmount == otherVO.ResourceAmount &&
             string.Equals(ResourceIconName, otherVO.ResourceIconName) &&
             Status == otherVO.Status &&
             PackageId == otherVO.PackageId &&
             DoesPlayerOwnOffer == otherVO.DoesPlayerOwnOffer;
    }

    public override bool Equals(GoldGrowthCollectPackageVO otherVO)
    {
      // Relies on the == operator rather than comparing fields; IsSameDataSet is the value
      // comparison.
      return this == otherVO;
    }

    public override void Copy(GoldGrowthCollectPackageVO otherVO)
    {
      RequiredLevel = otherVO.RequiredLevel;
      ResourceAmount = otherVO.ResourceAmount;
      ResourceIconName = otherVO.ResourceIconName;
      Status = otherVO.Status;
      PackageId = otherVO.PackageId;
      DoesPlayerOwnOffer = otherVO.DoesPlayerOwnOffer;
    }
  }
}
