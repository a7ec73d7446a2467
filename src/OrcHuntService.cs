/*
 * Runs the orc hunt feature: it decides when and where orcs appear on locked expansions and tracks
 * which expansions hold one. The static constructor waits for either entry into the home iso state
 * or an orc hunt limit update. Initialize then hooks expansion unlocks and app pause, resume and
 * quit, starts an endless timed spawn loop and catches up on spawns owed from the last session.
 * Each spawn or collection updates the shared OrcExpansionIds list and raises an event that the
 * scene controller turns into visuals.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using PELSALIA.AoK.Generated.Balancing;
using PELSALIA.AoK.Generated.Protobuf;
using UnityEngine;
using Random = System.Random;

namespace PELSALIA.AoK
{
    public static class OrcHuntService
    {
        public static event Action<int> OrcHuntSpawned;
        public static event Action<int> OrcHuntCollected;
        
        /// <summary>
        /// Expansion ids that currently hold an orc; an id is added only from candidates that
        /// exclude occupied expansions, so it appears once.
        /// </summary>
        private static readonly List<int> OrcExpansionIds = new List<int>();

        private static readonly Random Random;

        public static int GetSpawnDelay => BalancingDataService.Constants.orcHuntSpawnDelay;
        private static int GetSimultaneousMaximum => BalancingDataService.Constants.orcHuntSimultaneousMaximum;

        private static int GetCollectionRewardLevelMultiplier => BalancingDataService.Constants.orcHuntCollectionRewardLevelMultiplier;

        /// <summary>
        /// Scales with player level; a multiplier of 5 at level 12 gives 60 coins.
        /// </summary>
        public static int GetCollectionReward => GetCollectionRewardLevelMultiplier * PlayerService.GetPlayerData(true).Level;

        public static bool HasActiveOrcHunt => OrcExpansionIds.Count > 0;

        /// <summary>
        /// Returns -1 when none is active; Unity's integer Range excludes the count, so the index
        /// stays valid.
        /// </summary>
        public static int GetRandomActiveOrcHunt =>
            HasActiveOrcHunt 
                ? OrcExpansionIds[UnityEngine.Random.Range(0, OrcExpansionIds.Count)]
                : -1
        ;

        public static bool HasReachedActionLimit => PlayerService.IsActionLimitReached(LimitedActionType.OrcHunt);

        static OrcHuntService()
        {
            Random = new Random();

            PlayerService.LimitedActionDataUpdated += OnLimitedActionUpdate;
            AppStateService.AddListenerToEnterState(OnAppStateEnter);
        }

        private static void OnAppStateEnter(AppStateService.AAppState previousState, AppStateService.AAppState newState)
        {
            if (newState is HomeIsoGameState) Initialize();
        }

        private static void OnLimitedActionUpdate(LimitedActionType limitedActionType)
        {
            if (limitedActionType == LimitedActionType.OrcHunt) Initialize();
        }
        
        /// <summary>
        /// Removes both triggers first so the hooks and the spawn loop are set up only once.
        /// </summary>
        private static void Initialize()
        {
            AppStateService.RemoveListenerToEnterState(OnAppStateEnter);
            PlayerService.LimitedActionDataUpdated -= OnLimitedActionUpdate;
            
            ExpansionService.ExpansionUnlocked += OnExpansionUnlocked;
            
            UnityEventHook.Paused += OnPaused;
            UnityEventHook.Quitting += OnQuit;
            UnityEventHook.Resumed += OnResumed;
            
            StartSpawnCycles();
            SpawnFromPreviousSession();
        }

        public static bool IsExpansionOccupiedByOrcHunt(int expansionId)
        {
            return OrcExpansionIds.Contains(expansionId);
        }

        /// <summary>
        /// The local list and visuals change immediately; the coins themselves are added when
        /// CollectOrcHuntServerAction gets its reply.
        /// </summary>
        public static void Collect(int expansionId)
        {
            OrcExpansionIds.Remove(expansionId);
            OrcHuntCollected.Dispatch(expansionId);
            CollectOrcHuntServerAction.Send(null, null);
        }

        /// <summary>
        /// Skips CanSpawn, so callers other than TrySpawn bypass the maximum and limit checks; each
        /// spawn counts one use of the OrcHunt action limit.
        /// </summary>
        public static void Spawn()
        {
            var candidateIds = GetCandidateExpansionIds();

            if (candidateIds.Count <= 0)
            {
                return;
            }

            var randomIndex = Random.Next(candidateIds.Count);
            var expansionId = candidateIds[randomIndex];

            OrcExpansionIds.Add(expansionId);

            OrcHuntSpawned.Dispatch(expansionId);

            PlayerService.AddUsageOnActionLimit(LimitedActionType.OrcHunt);
        }

        private static async void StartSpawnCycles()
        {
            while (true)
            {
                // The delay is read from balancing data in seconds and re-read every cycle, so
                // balancing changes take effect on the next wait.
                await Task.Delay(GetSpawnDelay * 1000);
                TrySpawn();
            }
        }

        /// <summary>
        /// Tries to spawn an orc hunt, if all conditions are met.
        /// </summary>
        private static void TrySpawn()
        {
            if (!CanSpawn())
            {
                return;
            }

            Spawn();
        }

        private static bool CanSpawn()
        {
            return
                // Feature is available
                !FeatureRestrictionService.IsFeatureRestricted(RestrictedFeature.OrcHunt) &&
                // Less than maximum simultaneous ones are active
                OrcExpansionIds.Count < GetSimultaneousMaximum &&
                // Game limitation - if limit is reached
                !HasReachedActionLimit &&
                // Is there available place for orc
                ExpansionService.HasUnlockableExpansions(true, FarmsType.MainFarm)
            ;
        }

        /// <summary>
        /// Collects locked expansions bordering the unlockable frontier: for each unlockable
        /// expansion, its neighbours that are neither unlockable, unlocked nor occupied, without
        /// duplicates.
        /// </summary>
        private static IList<int> GetCandidateExpansionIds()
        {
            var unlockableExpansionIds = ExpansionService.GetUnlockableExpansions();
            var expansionIds = new List<int>();
            
            for (var i = 0; i < unlockableExpansionIds.Count; i++)
            {
                var neighbours = ExpansionService.GetExpansionNeighbours(unlockableExpansionIds[i], true, FarmsType.MainFarm);

                for (var j = 0; j < neighbours.Count; j++)
                {
                    if (CanUnlockableNeighbourBeCandidate(neighbours[j]) && !expansionIds.Contains(neighbours[j]))
                    {
                        expansionIds.Add(neighbours[j]);
                    }
                }
            }

            return expansionIds;
        }

        private static bool CanUnlockableNeighbourBeCandidate(int expansionId)
        {
            return
                // Is not unlockable
                !ExpansionService.IsExpansionUnlockable(expansionId, true, FarmsType.MainFarm) &&
                // Is not unlocked
                !ExpansionService.IsExpansionUnlocked(expansionId, true, FarmsType.MainFarm) &&
                // Is not occupied by another orc hunt
                !IsExpansionOccupiedByOrcHunt(expansionId)
            ;
        }

        private static void OnExpansionUnlocked(FarmsType farmType, int expansionId)
        {
            var neighbourIds = ExpansionService.GetExpansionNeighbours(expansionId, true, FarmsType.MainFarm);
            
            // Walks backwards because Collect removes entries from OrcExpansionIds during the
            // loop; any orc next to the freshly unlocked expansion is collected.
            for (var i = OrcExpansionIds.Count - 1; i >= 0; i--)
            {
                if (neighbourIds.Contains(OrcExpansionIds[i]))
                {
                    Collect(OrcExpansionIds[i]);
                }
            }
        }
        
        private static void OnResumed(float time)
        {
            SpawnFromPreviousSession();
        }

        private static void SpawnFromPreviousSession()
        {
            // With no saved time the default 0 makes the gain the whole timestamp, which the cap
            // below then limits.
            var gainedTime = SystemTime - long.Parse(PlayerPrefs.GetString("LastInGameTime", 0.ToString()));
            // Owed spawns are the elapsed time divided by the spawn delay plus the orcs active at
            // last quit, capped at the simultaneous maximum; for example, 300 over a delay of 60
            // is 5, plus 2 gives 7, capped at 3. Each TrySpawn is still gated by CanSpawn.
            var maximumToSpawn = (int)Mathf.Min(GetSimultaneousMaximum, gainedTime / GetSpawnDelay + PlayerPrefs.GetInt("LastInGameSessionOrcHuntCount", 0));
            
            for (var i = 0; i < maximumToSpawn; i++)
            {
                TrySpawn();
            }

            // Clears the saved count so the same orcs are not restored again on the next resume.
            PlayerPrefs.SetInt("LastInGameSessionOrcHuntCount", 0);
        }
        
        private static void OnPaused(float time)
        {
            SaveLastInGameTime();
        }

        private static void OnQuit()
        {
            // Saves the active count so the next session's catch-up recreates that many orcs.
            PlayerPrefs.SetInt("LastInGameSessionOrcHuntCount", OrcExpansionIds.Count);
            SaveLastInGameTime();
        }

        private static void SaveLastInGameTime()
        {
            PlayerPrefs.SetString("LastInGameTime", SystemTime.ToString());
            PlayerPrefs.Save();
        }
        
        private static long SystemTime => TimeUtil.TimeStamp(DateTime.Now);
    }
}
