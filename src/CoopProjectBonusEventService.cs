using System;
using System.Collections.Generic;
using PELSALIA.AoK.Generated.Balancing;

namespace PELSALIA.AoK
{
    public static class CoopProjectBonusEventService
    {
        public static event Action CoopProjectBonusUpdated;

        static CoopProjectBonusEventService()
        {
            CoopProjectBonusEventModel.EventData.EventsUpdated += OnEventsUpdated;
        }

        public static void Initialize(IList<CoopProjectBonusEventData> data)
        {
            CoopProjectBonusEventModel.EventData.SetData(data, LogMessageType.CoopProjectBonus);
        }

        /// <summary>
        /// Gets first active event
        /// </summary>
        public static bool TryGetActiveEvent(out CoopProjectBonusEventData activeEvent)
        {
            return CoopProjectBonusEventModel.EventData.TryGetCurrentEvent(out activeEvent);
        }

        /// <summary>
        /// Gets first scheduled event.
        /// </summary>
        public static bool TryGetScheduleEvent(out CoopProjectBonusEventData scheduleEvent)
        {
            return CoopProjectBonusEventModel.EventData.TryGetUpcomingEvent(out scheduleEvent);
        }

        /// <summary>
        /// Tries to get the buff for the given project, if it is the one where a bonus is being provided
        /// </summary>
        /// <returns>True, if method successfully looked up data and event for this project is currently running</returns>
        public static bool TryGetCoopProjectBoost(int projectId, out buffType buffData)
        {
            // Returns false when no bonus is active or when the active bonus targets a different
            // project.
            return TryGetCoopProjectBoost(out CoopProjectBonusEventData _, out coopProjectType projectLevelData, out buffData)
                   && projectLevelData.Id == projectId;
        }

        /// <summary>
        /// Tries to get the buff that is currently being provided by the bonus event
        /// </summary>
        /// <returns>True, if method successfully looked up data and event is currently running</returns>
        public static bool TryGetCoopProjectBoost(out CoopProjectBonusEventData eventData, out coopProjectType projectLevelData, out buffType buffData)
        {
            if (TryGetActiveEvent(out eventData))
            {
                // The project data comes from the event's ProjectTypeId, and the buff from that
                // project's buffId.
                projectLevelData = BalancingDataService.GetBalancingData<coopProjectType>(eventData.ProjectTypeId);
                buffData = BalancingDataService.GetBalancingData<buffType>(projectLevelData.buffId);

                return true;
            }

            projectLevelData = null;
            buffData = null;
            return false;
        }

        /// <summary>
        /// Gets currently active event
        /// </summary>
        public static CoopProjectBonusEventData GetActiveEvent()
        {
            return CoopProjectBonusEventModel.EventData.GetCurrentEvent();
        }

        private static void OnEventsUpdated()
        {
            CoopProjectBonusUpdated.Dispatch();
        }
    }
}
