using PELSALIA.AoK.Generated.Balancing;
using PELSALIA.AoK.Generated.Protobuf;

namespace PELSALIA.AoK
{
    /// <summary>
    /// Quest task for owning a building at a given stage. Index sets the sort position through
    /// QuestTaskIndexComparer. QuestModel.SetQuest resets UpdateIndicatorState from Active to
    /// Inactive once the selected quest leaves Progress.
    /// </summary>
    public class HaveBuildingTask : IQuestTask
    {
        public HaveBuildingTask()
        {
        }

        /// <summary>Farms Type</summary>
        public PELSALIA.AoK.Generated.Balancing.FarmsType FarmType { get; set; }

        /// <summary>Stage to achieve</summary>
        public int Stage { get; set; }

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

        /// <summary>Id of required building</summary>
        public int BuildingId { get; set; }

        /// <summary>Shop category of building</summary>
        public PELSALIA.AoK.Generated.Balancing.shopCategoryType Category { get; set; }

        /// <summary>
        /// False only when Category is None and BuildingId is positive. For example, None with id 5
        /// gives false, None with id 0 gives true, and any other category gives true.
        /// </summary>
        public bool hasCategory => !(Category == shopCategoryType.none && BuildingId > 0);
    }
}
