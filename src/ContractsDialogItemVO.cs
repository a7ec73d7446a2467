/*
 * Holds the data for one contract row in the scroller: its rewards, buff amounts, requirements,
 * icons, timer and flags. IsSameDataSet matches rows by ContractId alone, while Equals compares
 * many fields to tell whether the row's content has changed. Copy moves those values from another
 * instance into this one.
 */
using System.Collections.Generic;
using System.Globalization;
using PELSALIA.AoK.Generated.Balancing;

namespace PELSALIA.AoK
{
    public class ContractsDialogItemVO : AEnhancedScrollerCellVO<ContractsDialogItemVO>
    {
        public int FarmId;
        public int ContractId;
        public int XpTotalReward;
        public int AXpTotalReward;
        public int MpTotalReward;
        public List<KeyValuePair<int, int>> ResourceTotalRewards;
        public int XpBuffAmount;
        public int AXpBuffAmount;
        public int MpBuffAmount;
        public List<KeyValuePair<int, int>> ResourceBuffAmounts;
        public costType[] Requirements;
        public string CharacterIcon;
        public string SmallCharacterIcon;
        public ProgressTime RemainingTimer;
        public bool Locked;

        public bool IsSelected;
        public bool IsCompleted;

        /// <summary>
        /// Falls back to 0 when no timer is attached.
        /// </summary>
        public float RemainingTime => RemainingTimer?.RemainingTime ?? 0F;

        /// <summary>
        /// Invariant culture keeps the debug id free of locale-specific digit grouping.
        /// </summary>
        public override string MiniDebugInfo => ContractId.ToString(CultureInfo.InvariantCulture);

        /// <summary>
        /// Two rows count as the same entry whenever their contract ids match, even if their
        /// rewards or flags differ.
        /// </summary>
        public override bool IsSameDataSet(ContractsDialogItemVO otherVO)
        {
            return otherVO.ContractId == ContractId;
        }

        /// <summary>
        /// The reward lists and RemainingTimer are compared by reference, so two equal-looking
        /// lists in different instances make this false. Because IsSelected is compared too, the
        /// same contract fails this check against a copy with a different selection state.
        /// </summary>
        public override bool Equals(ContractsDialogItemVO otherVO)
        {
            return otherVO.ContractId == ContractId
                && otherVO.XpTotalReward == XpTotalReward
                && otherVO.AXpTotalReward == AXpTotalReward
                && otherVO.AXpBuffAmount == AXpBuffAmount
                && otherVO.MpTotalReward == MpTotalReward
                && otherVO.ResourceTotalRewards == ResourceTotalRewards
                && otherVO.XpBuffAmount == XpBuffAmount
                && otherVO.MpBuffAmount == MpBuffAmount
                && otherVO.ResourceBuffAmounts == ResourceBuffAmounts
                && otherVO.SmallCharacterIcon == SmallCharacterIcon
                && otherVO.IsSelected == IsSelected
                && otherVO.IsCompleted == IsCompleted
                && otherVO.RemainingTimer == RemainingTimer
                && otherVO.Locked == Locked
                && otherVO.FarmId == FarmId;
        }

        /// <summary>
        /// The lists and the timer are assigned by reference, so both instances then share the same
        /// list and timer objects.
        /// </summary>
        public override void Copy(ContractsDialogItemVO otherVO)
        {
            ContractId = otherVO.ContractId;
            ResourceTotalRewards = otherVO.ResourceTotalRewards;
            MpTotalReward = otherVO.MpTotalReward;
            XpTotalReward = otherVO.XpTotalReward;
            AXpTotalReward = otherVO.AXpTotalReward;
            ResourceBuffAmounts = otherVO.ResourceBuffAmounts;
            MpBuffAmount = otherVO.MpBuffAmount;
            XpBuffAmount = otherVO.XpBuffAmount;
            AXpBuffAmount = otherVO.AXpBuffAmount;
            CharacterIcon = otherVO.CharacterIcon;
            SmallCharacterIcon = otherVO.SmallCharacterIcon;
            IsSelected = otherVO.IsSelected;
            IsCompleted = otherVO.IsCompleted;
            RemainingTimer = otherVO.RemainingTimer;
            Locked = otherVO.Locked;
            FarmId = otherVO.FarmId;
        }
    }
}
