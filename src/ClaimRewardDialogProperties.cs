/*
 * Immutable input for ClaimRewardDialog: the rewards, title and body text, the action run on
 * collect, and the character image name, which falls back to a fixed default when the caller
 * passes none.
 */
using System;
using System.Collections.Generic;

namespace PELSALIA.AoK
{
    public class ClaimRewardDialogProperties : IUIProperties
    {
        /// <summary>
        /// Must hold at least one entry, because the dialog reads index 0 when there are fewer than
        /// two.
        /// </summary>
        public readonly IList<IRewardVO> Rewards;

        public readonly string TitleText;
        public readonly string BodyText;
        public readonly string CharacterImageName;

        public readonly Action CollectCallback;

        public ClaimRewardDialogProperties(IList<IRewardVO> rewards, string titleText, string bodyText, Action collectCallback, string characterImageName = "BigCharacter_Annabelle")
        {
            this.Rewards = rewards;
            this.TitleText = titleText;
            this.BodyText = bodyText;
            this.CharacterImageName = characterImageName;

            this.CollectCallback = collectCallback;
        }
    }
}
