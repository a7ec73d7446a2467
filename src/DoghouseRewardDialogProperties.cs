/*
 * Carries the data for one doghouse reward to the reward dialog.
 */
using System.Collections.Generic;

namespace PELSALIA.AoK
{
    public class DoghouseRewardDialogProperties : IUIProperties
    {
        /// <summary>
        /// Keys are resource type ids and values are amounts; the dialog reads only entry 0 for
        /// display.
        /// </summary>
        public List<KeyValuePair<int, long>> rewardList;

        public int PackageId;

        public bool isBonusReward;
    }
}
