/*
 * Abstract base for scroller cell value objects: sorts instances into data sets, compares them and
 * copies fields in place.
 */
namespace PELSALIA.AoK
{
  public abstract class AEnhancedScrollerCellVO<D> where D : AEnhancedScrollerCellVO<D>
  {
    public bool WasUpdated = true;

    public abstract string MiniDebugInfo { get; }

    public abstract bool IsSameDataSet(D otherVO);

    public abstract bool Equals(D otherVO);

    public abstract void Copy(D otherVO);
  }
}
