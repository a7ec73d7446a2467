/*
 * Loads the game's balancing tables from asset bundles at startup and exposes them through typed
 * lookups, along with a gold confirmation threshold the player can change. Initialize starts 29
 * asset loads at once. Each load's callback hands its list to BalancingDataModel, except the
 * constants asset, which is kept in Constants. Once every load has resolved, the threshold is read
 * from PlayerPrefs, falling back to a constants value, and the returned promise resolves. A
 * rejection handler on every load and on the combined wait forwards failures to that same promise.
 */
using PELSALIA.AoK.Generated.Balancing;
using UnityEngine;

namespace PELSALIA.AoK
{
    public static class BalancingDataService
    {
        /// <summary>
        /// Null until the ConstantsData asset resolves. The completion step in Initialize reads
        /// minGoldForConfirmation from it, so that load must stay in the combined wait.
        /// </summary>
        public static constantsTypeSO Constants;
        /// <summary>
        /// Gold threshold used for confirmation. It is set from PlayerPrefs at the end of
        /// Initialize and by SetGoldConfirmationValue, which also persists it.
        /// </summary>
        public static int GoldConfirmationValue;
        /// <summary>
        /// Shared by the read in Initialize and the write in SetGoldConfirmationValue. Renaming it
        /// makes earlier stored values unreachable, so players fall back to the constants default.
        /// </summary>
        private const string kGoldConfirmationPlayerPrefKey = "GoldConfirmationKey";

        /// <summary>
        /// Returns a promise that resolves once every balancing asset has been handed on and the
        /// gold threshold is set. It is rejected through the handler passed to each load. The loads
        /// run concurrently, so their callbacks may fire in any order, and BalancingDataModel
        /// receives each list separately.
        /// </summary>
        public static IPromise Initialize()
        {
            // Reports the balancing step to the loading flow before any asset request starts.
            LoadingService.SetCurrentState(InitializationStep.Balancing);

            // Created first so every rejection handler below can point at it.
            var resultPromise = new Promise();

            // The 'as' cast yields null for an asset of another type, so the .list access then
            // throws a NullReferenceException. The direct casts further down throw
            // InvalidCastException in that case instead.
            var buildingPromise = AssetBundleService.Get<ScriptableObject>("BuildingData")
                .Then(asset => BalancingDataModel.SetUnparsedBalancingData((asset as buildingsTypeSO).list.building), resultPromise.Reject);

            var farmPromise = AssetBundleService.Get<ScriptableObject>("FarmsData")
                .Then(asset => BalancingDataModel.SetUnparsedBalancingData((asset as farmsTypeSO).list.farm), resultPromise.Reject);

            var recipePromise = AssetBundleService.Get<ScriptableObject>("RecipesData")
                .Then(asset => BalancingDataModel.SetUnparsedBalancingData((asset as recipesTypeSO).list.recipe), resultPromise.Reject);

            var resourcePromise = AssetBundleService.Get<ScriptableObject>("ResourcesData")
                .Then(asset => BalancingDataModel.SetUnparsedBalancingData((asset as resourcesTypeSO).list.resource), resultPromise.Reject);

            var uiElementPromise = AssetBundleService.Get<ScriptableObject>("UiDefinitions")
                .Then(asset => BalancingDataModel.SetUnparsedBalancingData((asset as uiDefinitionsTypeSO).list.uiElement), resultPromise.Reject);

            var playerLevelPromise = AssetBundleService.Get<ScriptableObject>("PlayerLevelData")
                .Then(asset => BalancingDataModel.SetUnparsedBalancingData((asset as playerlevelsTypeSO).list.playerlevel), resultPromise.Reject);

            var questPromise = AssetBundleService.Get<ScriptableObject>("QuestData")
                .Then(asset => BalancingDataModel.SetUnparsedBalancingData((asset as questsTypeSO).list.quest), resultPromise.Reject);

            var expansionsPromise = AssetBundleService.Get<ScriptableObject>("ExpansionsData")
                .Then(asset => BalancingDataModel.SetUnparsedBalancingData((asset as expansionsTypeSO).list.expansionGroup), resultPromise.Reject);

            var farmEventPromise = AssetBundleService.Get<ScriptableObject>("FarmEventData")
                .Then(asset => BalancingDataModel.SetUnparsedBalancingData((asset as farmEventsTypeSO).list.farmEvent), resultPromise.Reject);

            var purchaseOfferGroupPromise = AssetBundleService.Get<ScriptableObject>("PurchaseOfferGroupData")
                .Then(asset => BalancingDataModel.SetUnparsedBalancingData((asset as purchaseOfferGroupsTypeSO).list.purchaseOfferGroup), resultPromise.Reject);

            var purchaseOfferShiftlevelPromise = AssetBundleService.Get<ScriptableObject>("PurchaseOfferShiftlevelData")
                .Then(asset => BalancingDataModel.SetUnparsedBalancingData((asset as purchaseOfferShiftlevelsTypeSO).list.purchaseOfferShiftlevel), resultPromise.Reject);

            var contractOrdersPromise = AssetBundleService.Get<ScriptableObject>("ContractOrdersData")
                .Then(asset => BalancingDataModel.SetUnparsedBalancingData((asset as contractOrdersTypeSO).list.contractOrder), resultPromise.Reject);

            var contractRewardsPromise = AssetBundleService.Get<ScriptableObject>("ContractRewardsData")
                .Then(asset => BalancingDataModel.SetUnparsedBalancingData((asset as contractRewardsTypeSO).list.contractReward), resultPromise.Reject);

            var coopSettingsPromise = AssetBundleService.Get<ScriptableObject>("CoopSettingsData")
                .Then(asset => BalancingDataModel.SetUnparsedBalancingData((asset as coopSettingsTypeSO).list.coopSetting), resultPromise.Reject);

            // Stores the asset itself instead of passing a list on, because the constants are read
            // as fields, such as minGoldForConfirmation below.
            var constantsPromise = AssetBundleService.Get<ScriptableObject>("ConstantsData")
                .Then(asset => Constants = asset as constantsTypeSO, resultPromise.Reject);

            var packagesPromise = AssetBundleService.Get<ScriptableObject>("PackagesData")
                .Then(asset => BalancingDataModel.SetUnparsedBalancingData((asset as packagesTypeSO).list.package), resultPromise.Reject);

            var libraryImprovementPromise = AssetBundleService.Get<ScriptableObject>("LibraryImprovementsData")
                .Then(asset => BalancingDataModel.SetUnparsedBalancingData((asset as libraryImprovementsTypeSO).list.libraryImprovement), resultPromise.Reject);

            var marketImprovementPromise = AssetBundleService.Get<ScriptableObject>("MarketImprovementsData")
                .Then(asset => BalancingDataModel.SetUnparsedBalancingData((asset as marketImprovementsTypeSO).list.marketImprovement), resultPromise.Reject);

            var outsideBuildingPromise = AssetBundleService.Get<ScriptableObject>("OutskirtsData")
                .Then(asset => BalancingDataModel.SetUnparsedBalancingData((asset as outskirtsTypeSO).list.outsideBuilding), resultPromise.Reject);

            var coopProjectPromise = AssetBundleService.Get<ScriptableObject>("CoopProjectData")
                .Then(asset => BalancingDataModel.SetUnparsedBalancingData((asset as coopProjectsTypeSO).list.coopProject), resultPromise.Reject);

            var cooplevelPromise = AssetBundleService.Get<ScriptableObject>("CooplevelData")
                .Then(asset => BalancingDataModel.SetUnparsedBalancingData((asset as cooplevelsTypeSO).list.cooplevel), resultPromise.Reject);

            var profilePicturePromise = AssetBundleService.Get<ScriptableObject>("ProfilePictureData")
                .Then(asset => BalancingDataModel.SetUnparsedBalancingData((asset as profilePicturesTypeSO).list.profilePicture), resultPromise.Reject);

            var randomPoolPromise = AssetBundleService.Get<ScriptableObject>("RandomPoolsData")
                .Then(asset => BalancingDataModel.SetUnparsedBalancingData((asset as randomPoolsTypeSO).list.randomPool), resultPromise.Reject);

            var buffsPromise = AssetBundleService.Get<ScriptableObject>("BuffsData")
                .Then(asset => BalancingDataModel.SetUnparsedBalancingData((asset as buffsTypeSO).list.buff), resultPromise.Reject);

            var balloonOfferContentPromise = AssetBundleService.Get<ScriptableObject>("BalloonOfferContents")
                .Then(asset => BalancingDataModel.SetUnparsedBalancingData((asset as balloonOfferContentsTypeSO).list.balloonOfferContent), resultPromise.Reject);

            var languageSettingPromise = AssetBundleService.Get<ScriptableObject>("LanguageSettings")
                .Then(asset => BalancingDataModel.SetUnparsedBalancingData(((languageSettingsTypeSO) asset).list.languageSetting), resultPromise.Reject);

            var characterPromise = AssetBundleService.Get<ScriptableObject>("CharactersData")
                .Then(asset => BalancingDataModel.SetUnparsedBalancingData(((charactersTypeSO) asset).list.character), resultPromise.Reject);

            var coopImprovementPromise = AssetBundleService.Get<ScriptableObject>("CoopImprovementsData")
                .Then(asset => BalancingDataModel.SetUnparsedBalancingData(((coopImprovementsTypeSO) asset).list.coopImprovement), resultPromise.Reject);

            var subscriptionTypePromise = AssetBundleService.Get<ScriptableObject>("SubscriptionTypes")
                .Then(asset => BalancingDataModel.SetUnparsedBalancingData(((subscriptionTypesTypeSO) asset).list.subscription), resultPromise.Reject);

            // Every load started above must appear here. A load left out would not be waited for,
            // and its data could be missing when Initialize resolves.
            var allPromises = new IPromise<ScriptableObject>[]
                              {
                                  buildingPromise,
                                  farmPromise,
                                  recipePromise,
                                  resourcePromise,
                                  uiElementPromise,
                                  playerLevelPromise,
                                  questPromise,
                                  expansionsPromise,
                                  farmEventPromise,
                                  purchaseOfferGroupPromise,
                                  purchaseOfferShiftlevelPromise,
                                  contractOrdersPromise,
                                  contractRewardsPromise,
                                  coopSettingsPromise,
                                  constantsPromise,
                                  packagesPromise,
                                  libraryImprovementPromise,
                                  marketImprovementPromise,
                                  outsideBuildingPromise,
                                  coopProjectPromise,
                                  cooplevelPromise,
                                  profilePicturePromise,
                                  randomPoolPromise,
                                  buffsPromise,
                                  balloonOfferContentPromise,
                                  languageSettingPromise,
                                  characterPromise,
                                  coopImprovementPromise,
                                  subscriptionTypePromise
                              };

            // Runs the final step only after all 29 loads resolve, which guarantees Constants is
            // assigned before it is read.
            Promise<ScriptableObject>.All(allPromises)
                .Then(list =>
                      {
                          // GetInt returns the stored value if the key exists, else the default.
                          // With nothing stored and minGoldForConfirmation at 100, the value is
                          // 100; after SetGoldConfirmationValue(250), later starts read 250.
                          GoldConfirmationValue = PlayerPrefs.GetInt(kGoldConfirmationPlayerPrefKey, Constants.minGoldForConfirmation);
                          // Resolved last, so callers waiting on Initialize see both the balancing
                          // data and the threshold in place.
                          resultPromise.Resolve();
                      }, resultPromise.Reject);

            return resultPromise;
        }

        /// <summary>
        /// Delegates to BalancingDataModel, whose data Initialize supplies, so call this after
        /// Initialize has resolved.
        /// </summary>
        public static T GetBalancingData<T>(int id) where T : IBalancingID
        {
            return BalancingDataModel.GetBalancingData<T>(id);
        }

        /// <summary>
        /// Returns the entries of type T held by BalancingDataModel, under the same timing rule as
        /// the lookup by id.
        /// </summary>
        public static T[] GetBalancingData<T>() where T : IBalancingID
        {
            return BalancingDataModel.GetBalancingData<T>();
        }

        /// <summary>
        /// Updates the in-memory value and persists it, so the next Initialize picks it up instead
        /// of the constants default.
        /// </summary>
        public static void SetGoldConfirmationValue(int newValue)
        {
            GoldConfirmationValue = newValue;
            PlayerPrefs.SetInt(kGoldConfirmationPlayerPrefKey, newValue);
            // Writes PlayerPrefs to storage now rather than leaving it to Unity's save on
            // application quit, so an abrupt exit does not lose the new value.
            PlayerPrefs.Save();
        }
    }
}
