/*
 * Holds the data for one product entry in a paged product chooser: icon, title, ID, amount, sort
 * order, lock state, localized production time and selection flag. The scroller base class uses
 * IsSameDataSet to match entries by ID, Equals for a stricter comparison, and Copy to overwrite an
 * existing entry in place.
 */
using PELSALIA.AoK.Generated.Balancing;

namespace PELSALIA.AoK
{
    public class ChooseProductCellData : AEnhancedScrollerCellVO<ChooseProductCellData>
    {
        /// <summary>
        /// Any value other than Unlocked makes the cell view draw the item as locked; the
        /// controller uses the exact value only to pick the tooltip text when a locked item is
        /// clicked.
        /// </summary>
        public enum LockReason
        {
            Unlocked,
            LockedByPlayerLevel,
            LockedByBuildingLevel
        }

        public ChooseProductCellData(string iconAssetName, string titleText, int id, int amount, int order, LockReason lockReason, string localizedProductionTime, bool isSelected = false)
        {
            this.IconAssetName = iconAssetName;
            this.TitleText = titleText;
            this.ID = id;
            this.Amount = amount;
            this.Order = order;
            this.IsSelected = isSelected;
            this.LockStatus = lockReason;
            this.LocalizedProductionTime = localizedProductionTime;
        }

        public string IconAssetName;
        public string TitleText;
        public int ID;
        public int Amount;
        public bool IsSelected;
        public string LocalizedProductionTime;

        /// <summary>
        /// Set only by the constructor and not transferred by Copy, so an entry that has been
        /// copied into keeps its own order.
        /// </summary>
        public readonly int Order;
        public LockReason LockStatus;

        public override string MiniDebugInfo
        {
            get
            {
                return ID.ToString();
            }
        }

        /// <summary>
        /// Matches by ID alone, so two instances with the same ID count as the same product even
        /// when their amount, title or selection differ.
        /// </summary>
        public override bool IsSameDataSet(ChooseProductCellData otherCellData)
        {
            if (otherCellData == null)
                return false;

            return otherCellData.ID == this.ID;
        }

        /// <summary>
        /// Requires both the == comparison of the two instances and a matching ID, which makes it
        /// stricter than IsSameDataSet.
        /// </summary>
        public override bool Equals(ChooseProductCellData otherCellData)
        {
            if (otherCellData == null)
                return false;

            return (this == otherCellData && this.ID == otherCellData.ID);
        }

        /// <summary>
        /// Overwrites every mutable field except Order; a null argument throws a
        /// NullReferenceException because there is no null check.
        /// </summary>
        public override void Copy(ChooseProductCellData otherCellData)
        {
            this.ID = otherCellData.ID;
            this.IconAssetName = otherCellData.IconAssetName;
            this.TitleText = otherCellData.TitleText;
            this.IsSelected = otherCellData.IsSelected;
            this.Amount = otherCellData.Amount;
            this.LockStatus = otherCellData.LockStatus;
            this.LocalizedProductionTime = otherCellData.LocalizedProductionTime;
        }
    }
}
