using System;
using System.Collections.Generic;

namespace PELSALIA.AoK
{
    /// <summary>
    /// The ranks offered for a coop member; the dialog reports the chosen role id or the cancel.
    /// </summary>
    public class CoopChangeRankDialogProperties : IUIProperties
    {
        public readonly List<RankDisplayData> Ranks;
        public readonly CoopMember Member;
        public readonly Action<CoopMember, int> RankSelected;
        public readonly Action Canceled;

        public CoopChangeRankDialogProperties(List<RankDisplayData> ranks, CoopMember member, Action<CoopMember, int> rankSelected, Action canceled)
        {
            Ranks = ranks;
            Member = member;
            RankSelected = rankSelected;
            Canceled = canceled;
        }
    }
}
