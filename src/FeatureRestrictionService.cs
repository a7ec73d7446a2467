using System;

using System.Collections.Generic;





using PELSALIA.AoK.Generated.Balancing;

using PELSALIA.AoK.Generated;



namespace PELSALIA.AoK

{

    /// <summary>
    /// Static holder of per-feature unlock levels. A feature counts as restricted while the player
    /// level is below its level, or while it sits in the forced list.
    /// </summary>
    public static class FeatureRestrictionService

    {

        /// <summary>

        /// Only exists because I had to differentiate from the actual unlock level as the unlock is dependent on the player level.

        /// But the deactivation is dependent on the state of the feature itself and not on the player level, thus I cant

        /// use '0' to indicate that a feature is deactivated, because some features are unlocked at level '0'.

        /// </summary>

        public const int kFeatureDeactivatedLevel = 9999;



        /// <summary>

        /// A private dictionary holding all restrictions defined in the <see cref="RestrictedFeaturesConfiguration"/>.

        /// Initialized during <see cref="Initialize"/>.

        /// </summary>

        private static RestrictedFeaturesDictionary restrictedFeatures;



        /// <summary>

        /// A private dictionary holding all currently restricted features.

        /// <see cref="restrictedFeatures"/>, this dictionary gets updated as soon as the level up event is fired.

        /// As each time a level up event is fired each not yet unlocked feature is checked, considering that

        /// RESTRICTED_FEATURES has more than 50 entries this is deemed pretty expensive. This dictionary holds all

        /// restrictions in a <see cref="Dictionary{TKey,TValue}"/> where false equals unrestricted and true equals restricted.

        /// Initialized during <see cref="Initialize"/>.

        /// </summary>

        private static readonly Dictionary<RestrictedFeature, bool> currentlyRestrictedFeatures;



        /// <summary>

        /// A private list holding all <see cref="RestrictedFeature"/> that are forced to be restricted, i.e. hidden.

        /// </summary>

        private static List<RestrictedFeature> forcedRestrictedFeatures;



        /// <summary>

        /// An event listenable by subscribing, notifying subscribers that a specific feature has been restricted or unrestricted.

        /// </summary>

        public static event Action<RestrictedFeature, bool> FeatureRestrictionChanged;



        /// <summary>
        /// The static constructor runs on first use of the class. That means level-change events
        /// can arrive before Initialize has filled restrictedFeatures.
        /// </summary>
        static FeatureRestrictionService()

        {

            // Subscribing here without ever unsubscribing keeps the handler attached for the app's
            // lifetime.
            PlayerService.MyPlayerLevelChanged += PlayerLevelChanged;

            currentlyRestrictedFeatures = new Dictionary<RestrictedFeature, bool>();

        }



        /// <summary>
        /// The promise rejects if the configuration asset or its dictionary is missing. In that
        /// case the feature dictionaries stay unfilled.
        /// </summary>
        public static IPromise Initialize()

        {

            LoadingService.SetCurrentState(InitializationStep.Restrictions);

            return LoadConfiguration();

        }



        private static IPromise LoadConfiguration()

        {

            Promise loadPromise = new Promise();



            // The order inside the callback matters. InitializeDataStructures marks every
            // configured feature as restricted before balancing replaces the unlock levels.
            // Nothing is unlocked until the first level update.
            AssetBundleService.Get<RestrictedFeaturesConfiguration>("RestrictedFeaturesConfiguration").Then(obj =>

            {

                if (obj == null)

                {

                    loadPromise.Reject(new Exception("Loaded restriction asset is null!"));

                    return;

                }



                if (obj.RestrictedFeatures == null)

                {

                    loadPromise.Reject(new Exception("RestrictionFeature dictionary is null!"));

                    return;

                }



                // take reference

                restrictedFeatures = obj.RestrictedFeatures;

                // initialize

                InitializeDataStructures();

                // overwrite with balancing

                OverwriteByBalancing();



                loadPromise.Resolve();

            }, loadPromise.Reject);



            return loadPromise;

        }



        /// <summary>
        /// Only keys present in the configuration asset get a state. Any other feature reads as
        /// unrestricted in IsFeatureRestricted, because TryGetValue leaves the default false.
        /// </summary>
        private static void InitializeDataStructures()

        {

            // initialize the currentlyRestrictedFeatures with 'true' for each restriction

            foreach (KeyValuePair <RestrictedFeature, int> pair in restrictedFeatures)

            {

                currentlyRestrictedFeatures[pair.Key] = true;

            }



            // The forced list is replaced here, so calling this again drops any debug-forced
            // restrictions.
            forcedRestrictedFeatures = new List<RestrictedFeature>();

        }



        /// <summary>
        /// This writes straight into the dictionary owned by the loaded ScriptableObject, so the
        /// loaded asset instance now carries balancing values. The indexer also adds any of these
        /// features the asset lacks. Those added features get no entry in
        /// currentlyRestrictedFeatures until the next level change.
        /// </summary>
        private static void OverwriteByBalancing()

        {

            // Left side = Restrictedfeature, Right side = balancing

            restrictedFeatures[RestrictedFeature.Cooperative]          = BalancingDataService.Constants.coopUnlockLevel;

            restrictedFeatures[RestrictedFeature.Library]              = BalancingDataService.GetBalancingData<outsideBuildingType>((int) OutsideBuildingTypeId.Library).unlockLevel;

            restrictedFeatures[RestrictedFeature.ContractImprovements] = BalancingDataService.Constants.marketImprovementUnlockLevel;

            restrictedFeatures[RestrictedFeature.WaterTower]           = BalancingDataService.GetBalancingData<outsideBuildingType>((int) OutsideBuildingTypeId.Silo).unlockLevel;

            restrictedFeatures[RestrictedFeature.Nursery]              = BalancingDataService.GetBalancingData<outsideBuildingType>((int) OutsideBuildingTypeId.Nursery).unlockLevel;

            restrictedFeatures[RestrictedFeature.Doghouse]             = BalancingDataService.GetBalancingData<outsideBuildingType>((int) OutsideBuildingTypeId.Doghouse).unlockLevel;

            restrictedFeatures[RestrictedFeature.FarmMachines]         = BalancingDataService.Constants.farmMachineMinLevel;

            restrictedFeatures[RestrictedFeature.Balloon]              = BalancingDataService.Constants.balloonOfferUnlockLevel;

            restrictedFeatures[RestrictedFeature.ExternalBarn]         = BalancingDataService.GetBalancingData<outsideBuildingType>((int) OutsideBuildingTypeId.Barn).unlockLevel;

            restrictedFeatures[RestrictedFeature.Blog]                 = BalancingDataService.Constants.blogInfoUnlockLevel;

            restrictedFeatures[RestrictedFeature.DonateCoopGoldFunds]  = BalancingDataService.Constants.coopGoldFundsUnlockLevel;

            restrictedFeatures[RestrictedFeature.CoopVillage]          = BalancingDataService.Constants.coopVillageUnlockLevel;

            restrictedFeatures[RestrictedFeature.PurchasePointEvent]   = BalancingDataService.GetBalancingData<farmEventType>((int) FarmEventsType.PurchasePoints).requPlayerLevel;

            restrictedFeatures[RestrictedFeature.PlayerLeague]         = BalancingDataService.Constants.playerLeagueUnlockLevel;

            restrictedFeatures[RestrictedFeature.CoopLeague]           = BalancingDataService.Constants.coopLeagueUnlockLevel;

            restrictedFeatures[RestrictedFeature.CollectingLeague]     = BalancingDataService.Constants.collectingLeagueUnlockLevel;

            // These two values are used as unlock levels like the others. Setting either to
            // kFeatureDeactivatedLevel keeps the feature restricted at any reachable level.
            restrictedFeatures[RestrictedFeature.OrcHunt]                     = BalancingDataService.Constants.orcHuntRestrictedFeature;
            restrictedFeatures[RestrictedFeature.OrcHuntNotificationDisable] = BalancingDataService.Constants.orcHuntNotificationDisabled;
        }



        /// <summary>

        /// Updates the feature restriction based on the player level, in terms of locking features that are not launched yet

        /// for a certain level.

        /// </summary>

        /// <param name="playerData">The <see cref="PlayerData"/> that contains must the data holding the <see cref="PlayerData.Level"/></param>

        public static void UpdatePlayerData(PlayerData playerData)

        {

            // The call order matters here. Running this before Initialize has resolved would
            // iterate a null restrictedFeatures.
            PlayerLevelChanged(playerData.Level);

        }



        /// <summary>

        /// <para>Returns if a <see cref="RestrictedFeature"/> is restricted for the player depending on his level.</para>

        /// <para><c>I.e:</c> <c>Quests</c> are restricted under level 7, so they would return <c>true</c> if the player was e.g. on level 5.</para>

        /// </summary>

        /// <param name="feature">A <see cref="RestrictedFeature"/> to check against.</param>

        /// <returns><c>true</c> for restricted and <c>false</c> for not restricted.</returns>

        public static bool IsFeatureRestricted(RestrictedFeature feature)

        {

            // A missing key leaves restricted false. The forced list is checked on top, so forcing
            // can hide an unlocked feature but never reveal a locked one.
            currentlyRestrictedFeatures.TryGetValue(feature, out var restricted);



            return restricted || (forcedRestrictedFeatures != null && forcedRestrictedFeatures.Contains(feature));

        }



        /// <summary>

        /// Forcefully restrict or unrestrict a <see cref="RestrictedFeature"/> by type. This operation creates a list of not

        /// <see cref="IsFeatureRestricted(RestrictedFeature)"/> checkable restrictions.

        /// I.e: <c>feature = AvailableActionSlots</c> and <c>restrictFeature = true</c> - will make the actions popup not appearing.

        /// <para>Used for debugging</para>

        /// </summary>

        /// <param name="feature">The <see cref="RestrictedFeature"/> to forcefully restrict.</param>

        public static void ChangeForcedFeatureRestriction(RestrictedFeature feature, bool restrictFeature)

        {

            // This must run after Initialize, because before that forcedRestrictedFeatures is
            // null.
            var contained = forcedRestrictedFeatures.Contains(feature);

            var changed   = false;



            if (restrictFeature && !contained)

            {

                forcedRestrictedFeatures.Add(feature);

                changed = true;

            }

            else if (!restrictFeature && contained)

            {

                forcedRestrictedFeatures.Remove(feature);

                changed = true;

            }



            // The event fires only when the forced state changed on a feature that is known and
            // level-unlocked. While the level lock holds, the visible state does not change, so
            // listeners are not told.
            if (!changed || !currentlyRestrictedFeatures.TryGetValue(feature, out var restricted) || restricted)

            {

                return;

            }



            FeatureRestrictionChanged?.Invoke(feature, restrictFeature);

        }



        /// <summary>

        /// Checks if a feature is restricted to unlock from a defined level, so i.e: 7 for quests.

        /// </summary>

        /// <param name="newLevel">The level to check against.</param>

        private static void PlayerLevelChanged(int newLevel)

        {

            // Each feature is compared to the level. For example, with unlock level 7, level 7
            // unlocks the feature and level 5 restricts it. Events fire only on a state flip, so
            // repeating the same level is silent.
            foreach (KeyValuePair <RestrictedFeature, int> pair in restrictedFeatures)

            {

                // if we got a match and the restriction was previously active, deactivate it

                if (pair.Value <= newLevel)

                {

                    // if this feature is already unrestricted we skip it.

                    if (currentlyRestrictedFeatures.TryGetValue(pair.Key, out var currentRestrictionState) && !currentRestrictionState)

                    {

                        continue;

                    }



                    // if not, update our model

                    currentlyRestrictedFeatures[pair.Key] = false;



                    // notify the container which listens to it and can change some values

                    if (forcedRestrictedFeatures.Contains(pair.Key))

                    {

                        // The level state is still recorded, but no unlock event fires while a
                        // forced restriction keeps the feature hidden.
                        continue;

                    }



                    FeatureRestrictionChanged?.Invoke(pair.Key, false);

                }

                else

                {

                    // if this feature is already restricted we skip it.

                    if (currentlyRestrictedFeatures.TryGetValue(pair.Key, out var currentRestrictionState) && currentRestrictionState)

                    {

                        continue;

                    }



                    // A lower level can restore a restriction here, for example after reloading
                    // player data.
                    currentlyRestrictedFeatures[pair.Key] = true;

                    FeatureRestrictionChanged?.Invoke(pair.Key, true);

                }

            }

        }



        /// <summary>

        /// Returns the level of which the restriction gets unlocked.

        /// </summary>

        public static int GetRestrictionLevel(RestrictedFeature feature)

        {

            // An unknown feature returns 0, which reads the same as a feature that unlocks at
            // level 0.
            restrictedFeatures.TryGetValue(feature, out var restriction);

            return restriction;

        }

    }

}
