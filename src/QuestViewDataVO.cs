using PELSALIA.AoK.Generated.Protobuf;

namespace PELSALIA.AoK
{
    /// <summary>
    /// List entry for one quest; selection and sprite names are view state, the rest is read from
    /// QuestData.
    /// </summary>
    public class QuestViewDataVO : AEnhancedScrollerCellVO<QuestViewDataVO>, IQuestOverviewVO
    {
        /// <summary>
        /// Creates a new quest vo with the provided quest data.
        /// </summary>
        /// <param name="questData">The data to use for this quest view model.</param>
        public QuestViewDataVO(QuestData questData)
        {
            QuestData = questData;
        }

        public QuestData QuestData { get; private set; }

        public string LeftSpriteName { get; set; }
        public string RightSpriteName { get; set; }

        public bool Selected { get; set; }

        public bool IsEventQuest => QuestData.IsEventQuest;
        public bool IsTimedQuest => QuestData.IsTimedQuest;
        public QuestStateType State => QuestData.State;
        
        public int QuestId => QuestData.Id;

        public override string MiniDebugInfo => $"Quest: QuestId={QuestData.Id}, State={QuestData.State}, IsEventQuest={QuestData.IsEventQuest}";

        public override void Copy(QuestViewDataVO otherVO)
        {
            QuestData = otherVO.QuestData;
            LeftSpriteName = otherVO.LeftSpriteName;
            RightSpriteName = otherVO.RightSpriteName;
            Selected = otherVO.Selected;
        }

        /// <summary>
        /// Compares QuestData by reference; two entries for the same quest with different selection
        /// count as unequal so the row is redrawn.
        /// </summary>
        public override bool Equals(QuestViewDataVO otherVO)
        {
            if (QuestData != otherVO.QuestData)
            {
                return false;
            }
            if (LeftSpriteName != otherVO.LeftSpriteName)
            {
                return false;
            }
            if (RightSpriteName != otherVO.RightSpriteName)
            {
                return false;
            }
            return Selected == otherVO.Selected;
        }

        /// <summary>
        /// Same data set means the same quest object, whatever the view state.
        /// </summary>
        public override bool IsSameDataSet(QuestViewDataVO otherVO)
        {
            return QuestData == otherVO.QuestData;
        }
    }
}
