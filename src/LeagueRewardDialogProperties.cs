/*
 * Immutable input for LeagueRewardDialog, with every field set once in the constructor. Rewards
 * beyond the dialog's component count are not shown, CollectCallback may be null, and
 * HideRewardHeadline defaults to false, which keeps the headline visible.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace PELSALIA.AoK
{
    public class LeagueRewardDialogProperties : IUIProperties
    {
        public readonly IList<IRewardVO> Rewards;
        public readonly string TitleText;
        public readonly string BodyText;
        public readonly Action CollectCallback;
        public readonly bool HideRewardHeadline;

        public LeagueRewardDialogProperties(IList<IRewardVO> rewards, string titleText, string bodyText, Action collectCallback, bool hideRewardHeadline = false) {
            this.Rewards = rewards;
            this.TitleText = titleText;
            this.BodyText = bodyText;
            this.CollectCallback = collectCallback;
            this.HideRewardHeadline = hideRewardHeadline;
        }
    }
}
