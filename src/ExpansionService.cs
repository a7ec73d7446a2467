/*
 * Gives the rest of the game access to each farm's expansion grid and to expansion discount
 * events. Grid queries and updates go to BuildingGroundModel, and its lock, unlock and overwrite
 * notifications are raised again as this class's own events. When a discount event starts, its
 * buff types become local buffs through BuffService, and one shared timer is set to the event's
 * end. When an event ends, those buffs are removed and the same timer is set to the next event's
 * start, where it asks the server for fresh event data. The static constructor sets up all
 * subscriptions, so they are in place from the first use of the class.
 */
using System;
using System.Collections.Generic;
using PELSALIA.AoK.Generated.Balancing;
using PELSALIA.AoK.Generated.Protobuf;

namespace PELSALIA.AoK
{
    public static class ExpansionService
    {
        /// <summary>
        /// Ids of the local buffs created for the running discount event, kept so they can be
        /// removed when the event ends or is replaced.
        /// </summary>
        private static readonly List<int> activeDiscountBuffIds;
        /// <summary>
        /// One timer has two roles: it fires at the active event's end, or, once an event has
        /// ended, at the next event's start. Its callback is swapped each time.
        /// </summary>
        private static readonly DefaultTimer discountEventEndTimer;
        /// <summary>
        /// Id of the event whose buffs are applied. ClearCachedData sets it to zero, so the next
        /// started event with a non-zero id counts as new.
        /// </summary>
        private static int lastActiveDiscountEvent;

        static ExpansionService()
        {
            activeDiscountBuffIds = new List<int>(1);
            discountEventEndTimer = new DefaultTimer("Expansion Event Timer", 0, null);

            // Register to local event callbacks for unlocked or locked expansions
            BuildingGroundModel.ExpansionLocked += (farmId, expansionId) => ExpansionLocked.Dispatch(farmId, expansionId);
            BuildingGroundModel.ExpansionUnlocked += (farmId, expansionId) => ExpansionUnlocked.Dispatch(farmId, expansionId);
            BuildingGroundModel.ExpansionsOverwritten += farmId => ExpansionsOverwritten.Dispatch(farmId);

            ExpansionDiscountEventModel.DiscountEventStarted += OnExpansionDiscountEventStarted;
            ExpansionDiscountEventModel.DiscountEventEnded += OnExpansionDiscountEventEnded;
            PlayerService.MyPlayerLevelChanged += OnMyPlayerLevelChanged;
        }

        public static event Action<FarmsType, int> ExpansionUnlocked;

        public static event Action<FarmsType, int> ExpansionLocked;

        public static event Action<FarmsType> ExpansionsOverwritten;

        public static event Action<ExpansionDiscountEventData> DiscountEventStarted;

        public static event Action DiscountEventEnded;

        /// <summary>
        /// Expansions are numbered row by row on the current farm's grid: with ExpansionX = 4, cell
        /// x = 1, y = 2 gives 2 * 4 + 1 = 9. The current farm is used whichever player the caller
        /// means.
        /// </summary>
        public static int GetExpansionId(int x, int y)
        {
            return y * FarmService.CurrentFarm.ExpansionX + x;
        }

        /// <summary>
        /// Same lookup as the overload below; this one takes the index first so that player and
        /// farm can keep their defaults.
        /// </summary>
        public static bool IsExpansionUnlocked(int index, bool isMyPlayer = true,
            FarmsType farmType = FarmsType.MainFarm)
        {
            return BuildingGroundModel.IsExpansionUnlocked(isMyPlayer, farmType, index);
        }

        public static bool IsExpansionUnlocked(bool isMyPlayer, FarmsType farmType, int index)
        {
            return BuildingGroundModel.IsExpansionUnlocked(isMyPlayer, farmType, index);
        }

        public static bool IsExpansionUnlockable(int index, bool isMyPlayer = true,
            FarmsType farmType = FarmsType.MainFarm)
        {
            return BuildingGroundModel.IsExpansionUnlockable(index, isMyPlayer, farmType);
        }

        public static IList<int> GetExpansionNeighbours(int index, bool isMyPlayer = true,
            FarmsType farmType = FarmsType.MainFarm)
        {
            return BuildingGroundModel.GetExpansionNeighbours(index, isMyPlayer, farmType);
        }

        public static int GetExpansionCount(bool isMyPlayer, FarmsType farmType)
        {
            return BuildingGroundModel.UnlockedExpansionsCount(isMyPlayer, farmType);
        }

        public static IntVector2 GetClosestPointInUnlockedExpansion(bool isMyPlayer, FarmsType farmType, int tileX,
            int tileY, int extentX, int extentY)
        {
            return BuildingGroundModel.GetClosestPointInUnlockedExpansion(isMyPlayer, farmType, tileX, tileY, extentX,
                extentY);
        }
        
        /// <summary>
        /// Queries the own player's data for the current farm's type, even while another player's
        /// farm is the current one.
        /// </summary>
        public static IntVector2 GetExpansionPosition(int expansionId)
        {
            return GetExpansionPosition(true, FarmService.CurrentFarm.FarmType, expansionId);
        }

        public static IntVector2 GetExpansionPosition(bool isMyPlayer, FarmsType farmType, int expansionId)
        {
            return BuildingGroundModel.GetExpansionPosition(isMyPlayer, farmType, expansionId);
        }

        public static bool[,] GenerateExpansionsMap(bool isMyPlayer, FarmsType farmType, int sizeX, int sizeY)
        {
            return BuildingGroundModel.GenerateExpansionsMap(isMyPlayer, farmType, sizeX, sizeY);
        }

        public static void SetNewUnlockedExpansions(bool isMyPlayer, FarmsType farmType, IList<int> expansionIds)
        {
            BuildingGroundModel.SetNewUnlockedExpansions(isMyPlayer, farmType, expansionIds);
        }

        public static List<int> GetUnlockableExpansions()
        {
            return BuildingGroundModel.GetUnlockableExpansions();
        }

        public static int GetNextUnlockableExpansion(bool isMyPlayer, FarmsType farmType)
        {
            return BuildingGroundModel.GetNextUnlockableExpansion(isMyPlayer, farmType);
        }

        public static bool HasUnlockableExpansions(bool isMyPlayer = true, FarmsType farmType = FarmsType.MainFarm)
        {
            return BuildingGroundModel.HasUnlockableExpansions(isMyPlayer, farmType);
        }

        public static ExpansionDiscountEventData GetActiveEventData()
        {
            return ExpansionDiscountEventModel.GetActiveEventData();
        }

        public static void SetDiscountEventData(ExpansionDiscountEventData[] eventData)
        {
            ExpansionDiscountEventModel.SetEvents(eventData);
        }

        /// <summary>
        /// Runs for every started event the model reports, including repeats of the same event. The
        /// timer is refreshed before the duplicate check, so a repeated event with a moved end time
        /// still ends on time.
        /// </summary>
        private static void OnExpansionDiscountEventStarted(ExpansionDiscountEventData eventData)
        {
            // Update timer states
            discountEventEndTimer.UpdateCallback(OnExpansionSaleEventEndTimer);
            discountEventEndTimer.UpdateEndTimeStamp(eventData.EndTimestamp);

            // if deserialization is repeated then no further action is necessary
            if (lastActiveDiscountEvent == eventData.EventId)
            {
                return;
            }

            // Check if player is high enough level because we receive current event also on not unlocked playerlevels
            if (eventData.UnlockLevel > PlayerModel.MyPlayer.Level)
            {
                // Below the unlock level the event is handled as ended: its buffs go and the timer
                // moves to the next event. lastActiveDiscountEvent is left unchanged, so after a
                // level-up re-sends the events, this same event passes the duplicate check and is
                // applied.
                OnExpansionDiscountEventEnded();
                return;
            }

            // Recorded so that later repeats of this event id stop at the duplicate check above.
            lastActiveDiscountEvent = eventData.EventId;

            // Remove currently active buffs
            foreach (int buffModelId in activeDiscountBuffIds)
            {
                // Buffs of a previous event are dropped first, so a direct switch from one event
                // to another leaves no old discount behind.
                BuffService.RemoveBuff(buffModelId);
            }

            activeDiscountBuffIds.Clear();

            // Create and set local buffs
            float currentTime = TimeUtil.RealTimeSinceStartup;
            // With no buff types no buffs are made, but DiscountEventStarted is still raised. Each
            // buff type gets the id -200000 minus its own id (type 5 becomes -200005) and a
            // lifetime of EndTimestamp minus the current time.
            if (eventData.buffTypes != null)
            foreach (buffType buffType in eventData.buffTypes)
            {
                // We need an invalid buff model id, so local event buff model id starts right after server balancing buff model ids
                BuffData buffData = new BuffData(-200000 - buffType.Id, (BuffContextType) buffType.context,
                    (BuffHierarchyType) buffType.hierarchy, buffType.hierarchyId, (BuffTargetType) buffType.target,
                    buffType.targetId, 0, eventData.EndTimestamp - currentTime);
                // A multiplication factor that is not specified falls back to 1, which leaves
                // values unscaled. The int cast truncates the remaining time, so 12.8 becomes 12.
                buffData.SetValues(buffType.factorMultiplicationSpecified ? buffType.factorMultiplication : 1,
                    buffType.factorAddition, buffType.addition, buffType.onTop,
                    (int) (eventData.EndTimestamp - currentTime), buffType.factorAdditionMultiplication, buffType.factorAdditionMultiplicationTarget);
                BuffService.SetNewBuff(buffData);
                // Stored under the id held by buffData, the one RemoveBuff needs later.
                activeDiscountBuffIds.Add(buffData.Id);
            }

            DiscountEventStarted.Dispatch(eventData);
        }

        /// <summary>
        /// Also called directly when the player's level is too low, not only by the model. The buff
        /// list is cleared, so a second call in a row finds nothing to remove. If there is no
        /// upcoming event, the timer keeps its previous callback and end time.
        /// </summary>
        private static void OnExpansionDiscountEventEnded()
        {
            // Remove all applied local buff effects
            foreach (int buffModelId in activeDiscountBuffIds)
            {
                BuffService.RemoveBuff(buffModelId);
            }

            activeDiscountBuffIds.Clear();

            // In this case there is currently no event bar active, only the place to start the next discount sale event, so we need to update timer data of event bar
            ExpansionDiscountEventData nextEvent = ExpansionDiscountEventModel.GetUpcomingEvent();
            if (nextEvent != null)
            {
                discountEventEndTimer.UpdateCallback(OnExpansionSaleEventStarTimer);
                discountEventEndTimer.UpdateEndTimeStamp(nextEvent.StartTimestamp);
            }

            DiscountEventEnded.Dispatch();
        }

        /// <summary>
        /// Fires at the active event's end. It fetches nothing and passes the stored events back
        /// through SetEvents, the same entry point a server update uses.
        /// </summary>
        private static void OnExpansionSaleEventEndTimer()
        {
            ExpansionDiscountEventData[] events = ExpansionDiscountEventModel.GetAllEvents();
            ExpansionDiscountEventModel.SetEvents(events);
        }

        /// <summary>
        /// Fires at the next event's start, as scheduled in OnExpansionDiscountEventEnded.
        /// </summary>
        private static void OnExpansionSaleEventStarTimer()
        {
            // Request new server data. This will return us the new active event
            FarmEventInfoServerAction.Send(PlayerModel.MyPlayerId, null, null);
        }

        /// <summary>
        /// newLevel is not read. Any level change re-sends all stored events, so that the
        /// unlock-level check in OnExpansionDiscountEventStarted can run again.
        /// </summary>
        private static void OnMyPlayerLevelChanged(int newLevel)
        {
            // refresh discount info in case the unlock level is reached
            ExpansionDiscountEventData[] allEvents = ExpansionDiscountEventModel.GetAllEvents();
            if (allEvents != null)
            {
                ExpansionDiscountEventModel.SetEvents(allEvents);
            }
        }
        
        /// <summary>
        /// Clear all static model caches for this service.
        /// </summary>
        public static void ClearCachedData()
        {
            // Called from FarmService.ClearAllFarmData, which clears the buff model on its own.
            // Resetting the id lets the same event be applied again once data is reloaded.
            lastActiveDiscountEvent = 0;
        }
        
        /// <summary>
        /// Returns false and a null out value when no event is active.
        /// </summary>
        public static bool TryGetActiveEvent(out ExpansionDiscountEventData activeEvent)
        {
            activeEvent = ExpansionDiscountEventModel.GetActiveEventData();
            return activeEvent != null;
        }
        
        /// <summary>
        /// Same pattern for the next scheduled event.
        /// </summary>
        public static bool TryGetScheduleEvent(out ExpansionDiscountEventData scheduleEvent)
        {
            scheduleEvent = ExpansionDiscountEventModel.GetUpcomingEvent();
            return scheduleEvent != null;
        }
    }
}
