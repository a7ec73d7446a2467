/*
 * Each getter passes its own task array and an index selector to Find, which scans the array in
 * order. No task kind is consulted for another, so a lookup with the wrong getter yields null even
 * if another kind has that index.
 */
namespace PELSALIA.AoK.Generated.Balancing
{
    /// <summary>
    /// Finds a quest's task definition by the task index the server sends. Each lookup searches
    /// only its own task kind and gives null when that kind has no task with the index.
    /// </summary>
    public static class questTasksTypeExtensions
    {
        /// <summary>
        /// The search is linear and the first match wins, so when two tasks share an index the
        /// later one is never returned. A null array, as for a kind the quest lacks, gives null
        /// like an array with no match.
        /// </summary>
        private static T Find<T>(T[] tasks, int index, System.Func<T, int> indexOf) where T : class
        {
            if (tasks == null)
            {
                return null;
            }

            for (int i = 0; i < tasks.Length; i++)
            {
                if (indexOf(tasks[i]) == index)
                {
                    return tasks[i];
                }
            }

            return null;
        }

        /// <summary>
        /// Each getter reads the array from tasks before Find runs, so tasks itself must not be
        /// null.
        /// </summary>
        public static haveBuildingTaskType GetBuildingTaskType(this questTasksType tasks, int index) => Find(tasks.haveBuilding, index, t => t.index);
        public static collectResourceTaskType GetCollectResourceTaskType(this questTasksType tasks, int index) => Find(tasks.collectResource, index, t => t.index);
        public static sellResourceTaskType GetSellResourceTaskType(this questTasksType tasks, int index) => Find(tasks.sellResource, index, t => t.index);
        public static startProductionTaskType GetStartProductionTaskType(this questTasksType tasks, int index) => Find(tasks.startProduction, index, t => t.index);
        public static spendResourceTaskType GetSpendResourceTaskType(this questTasksType tasks, int index) => Find(tasks.spendResource, index, t => t.index);
        public static haveExpansionTaskType GetHaveExpansionTaskType(this questTasksType tasks, int index) => Find(tasks.haveExpansion, index, t => t.index);
        public static earnResourceTaskType GetEarnResourceTaskType(this questTasksType tasks, int index) => Find(tasks.earnResource, index, t => t.index);
        public static donateResourceTaskType GetDonateResourceTaskType(this questTasksType tasks, int index) => Find(tasks.donateResource, index, t => t.index);
        public static haveHappinessTaskType GetHaveHappinessTaskType(this questTasksType tasks, int index) => Find(tasks.haveHappiness, index, t => t.index);
        public static choosePlayerNameTaskType GetChoosePlayerNameTaskType(this questTasksType tasks, int index) => Find(tasks.choosePlayerName, index, t => t.index);
        /// <summary>
        /// This getter reads the fulfillContract array.
        /// </summary>
        public static fulfillContractsTaskType GetFulfillContractsTaskType(this questTasksType tasks, int index) => Find(tasks.fulfillContract, index, t => t.index);
        public static joinCoopTaskType GetJoinCoopTaskType(this questTasksType tasks, int index) => Find(tasks.joinCoop, index, t => t.index);
        public static useHumusTaskType GetUseHumusTaskType(this questTasksType tasks, int index) => Find(tasks.useHumus, index, t => t.index);
        public static makePaymentTaskType GetMakePaymentTaskType(this questTasksType tasks, int index) => Find(tasks.makePayment, index, t => t.index);
        public static buyImprovementTaskType GetBuyImprovementTaskType(this questTasksType tasks, int index) => Find(tasks.buyImprovement, index, t => t.index);
        public static useOutskirtTaskType GetUseOutskirtTaskType(this questTasksType tasks, int index) => Find(tasks.useOutskirt, index, t => t.index);
        public static inviteFriendsTaskType GetInviteFriendsTaskType(this questTasksType tasks, int index) => Find(tasks.inviteFriends, index, t => t.index);
        /// <summary>
        /// Example: if reachPlayerLevel holds tasks with index 0 and 2, asking for index 1 returns
        /// null and asking for 2 returns the second task.
        /// </summary>
        public static reachPlayerLevelTaskType GetReachPlayerLevelTaskType(this questTasksType tasks, int index) => Find(tasks.reachPlayerLevel, index, t => t.index);
    }
}
