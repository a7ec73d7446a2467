/*
 * Holds the data for one coop message row in the notice board scroller: its text, its creation
 * timestamp and its position in the received list. IsSameDataSet compares only text and timestamp.
 * Equals also requires the same ListIndex, so a message that only moved position counts as the
 * same data but not as equal.
 */
namespace PELSALIA.AoK
{
    public class CoopMessageCellVO : AEnhancedScrollerCellVO<CoopMessageCellVO>
    {
        public CoopMessageCellVO(string messageText, int creationTimestamp, int listIndex)
        {
            this.MessageText = messageText;
            this.CreationTimestamp = creationTimestamp;
            this.ListIndex = listIndex;
            // A newly built VO is flagged as updated; Copy does not touch this flag.
            this.WasUpdated = true;
        }

        public int ListIndex { get; private set; }

        public string MessageText { get; private set; }

        public int CreationTimestamp { get; private set; }

        public override string MiniDebugInfo
        {
            get
            {
                return nameof(CoopMessageCellVO);
            }
        }

        public override bool IsSameDataSet(CoopMessageCellVO otherVO)
        {
            return otherVO.MessageText == this.MessageText
                && otherVO.CreationTimestamp == this.CreationTimestamp;
        }

        public override bool Equals(CoopMessageCellVO otherVO)
        {
            return otherVO.MessageText == this.MessageText
                && otherVO.CreationTimestamp == this.CreationTimestamp
                && otherVO.ListIndex == this.ListIndex;
        }

        public override void Copy(CoopMessageCellVO otherVO)
        {
            this.MessageText = otherVO.MessageText;
            this.CreationTimestamp = otherVO.CreationTimestamp;
            this.ListIndex = otherVO.ListIndex;
        }
    }
}
