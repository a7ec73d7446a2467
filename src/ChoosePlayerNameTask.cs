using PELSALIA.AoK.Generated.Balancing;
using PELSALIA.AoK.Generated.Protobuf;

namespace PELSALIA.AoK
{
    /// <summary>
    /// Quest task for choosing a player name. ShowMe opens the player name dialog without reading
    /// any field. Index sets the sort position through QuestTaskIndexComparer. QuestModel.SetQuest
    /// resets UpdateIndicatorState from Active to Inactive once the selected quest leaves Progress.
    /// </summary>
    public class ChoosePlayerNameTask : IQuestTask
    {
        public ChoosePlayerNameTask()
        {
        }

        /// <summary>Farms Type</summary>
        public PELSALIA.AoK.Generated.Balancing.FarmsType FarmType { get; set; }

        /// <summary>Id of parent Quest</summary>
        public int QuestId { get; set; }

        /// <summary>Index of task</summary>
        public int Index { get; set; }

        /// <summary>Current progress</summary>
        public int CurrentAmount { get; set; }

        /// <summary>Target progress</summary>
        public int TargetAmount { get; set; }

        /// <summary>Resource icon asset name</summary>
        public string ResourceSpriteName { get; set; }

        /// <summary>Description shown in Adventure Quest Dialog</summary>
        public string DescriptionText { get; set; }

        /// <summary>Show if task can be executed for destination</summary>
        public bool HasShowMe { get; set; }

        /// <summary>Shows glowing warning to acknowledge updates</summary>
        public QuestUpdateIndicatorState UpdateIndicatorState { get; set; }

        /// <summary>Skip Cost</summary>
        public int SkipCost { get; set; }
    }
}
