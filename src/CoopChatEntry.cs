/*
 * Value object for one line in a recycled scroller list. IsSameDataSet matches entries by Id
 * alone. Equals compares the shown fields, and Copy overwrites every field from another entry.
 */
using System;

namespace PELSALIA.AoK
{
    /// <summary>
    /// One coop chat message as the chat list shows it. Id counts the messages received since the
    /// chat was last closed.
    /// </summary>
    public class CoopChatEntry : AEnhancedScrollerCellVO<CoopChatEntry>
    {
        public int Id;
        public long PlayerId;
        public string PlayerName;
        public string Text;
        public DateTime TimeStamp;
        public int Level;
        public bool IsOwnChat;
        public int ProfilePictureId;
        public string ProfilePictureAssetName;

        public override string MiniDebugInfo => nameof(CoopChatEntry) + " " + Id;

        public override bool IsSameDataSet(CoopChatEntry otherVO)
        {
            // Two entries with the same Id count as the same row even if their text differs;
            // Equals then decides whether that row's content changed.
            return otherVO.Id == Id;
        }

        public override bool Equals(CoopChatEntry otherVO)
        {
            // IsOwnChat and ProfilePictureAssetName are left out, so entries that differ only in
            // those count as equal, even though Copy does copy them.
            return otherVO.Id == Id
                   && otherVO.PlayerId == PlayerId
                   && otherVO.PlayerName == PlayerName
                   && otherVO.Text == Text
                   && otherVO.TimeStamp == TimeStamp
                   && otherVO.Level == Level
                   && otherVO.ProfilePictureId == ProfilePictureId;
        }

        public override void Copy(CoopChatEntry otherVO)
        {
            // Every field is copied, including the two that Equals ignores, so the target ends up
            // a full duplicate of otherVO.
            Id = otherVO.Id;
            PlayerId = otherVO.PlayerId;
            PlayerName = otherVO.PlayerName;
            Text = otherVO.Text;
            TimeStamp = otherVO.TimeStamp;
            Level = otherVO.Level;
            IsOwnChat = otherVO.IsOwnChat;
            ProfilePictureId = otherVO.ProfilePictureId;
            ProfilePictureAssetName = otherVO.ProfilePictureAssetName;
        }
    }
}
