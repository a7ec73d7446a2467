/*
 * App start state that sets up services in a fixed order and then moves to ConnectState. Enter
 * runs time and account setup directly, then chains the remaining steps with Promise.Sequence,
 * with tracking calls around several steps. If every step succeeds, the app goes to the connect
 * state. If any step rejects, the remaining steps and the transition are skipped, a warning is
 * logged and the lock dialog is shown. Enter's own promise resolves at once, so the state counts
 * as entered while initialization is still running. Core readiness is cached in a static flag, so
 * a later run of this state does not wait for it again.
 */
using System;
using UnityEngine;
using Object = UnityEngine.Object;

namespace PELSALIA.AoK
{
	public class InitState : AppStateService.AAppState
	{
		/// <summary>
		/// InitState may transition to itself, which lets initialization run again, and to
		/// ConnectState.
		/// </summary>
		private static readonly Type[] validTransitionStates = new Type[]
		{
			typeof(InitState),
			typeof(ConnectState)
		};

		public override Type[] ValidTransitionStates
		{
			get { return validTransitionStates; }
		}

		public override bool IsAccessibleFromAnyState
		{
			// Can't be reached from an arbitrary state; only states that list it can move here.
			get { return false; }
		}

		public override Promise Enter(AppStateService.AAppState previousState)
		{
			var result = new Promise();

			// These two calls run before the promise chain, so any exception they throw leaves
			// Enter without returning a promise.
			TimeService.Initialize();
			AccountService.GenerateUUIDIfNeeded();

			// The order matters: tracking calls come only after Tracking.Initialize, and network
			// commands are registered last, after NetworkService.Initialize.
			Promise.Sequence(
					LocaleService.Initialize,
					LocalizationService.InitMiniLocalization,
					SettingsService.Initialize,
					LockService.Initialize,
					ExtLogMessageService.Initialize,
					DeviceInfoService.Initialize,
					EnvironmentService.Initialize,
					InitializeCore,
					Tracking.Initialize,
					Tracking.SendDeviceInformation,
					() => Tracking.TrackLoadingProcess(LoadingProcessSteps.APP_START),
					TouchConsoleService.Initialize,
					FacebookService.Initialize,
					() => Tracking.TrackLoadingProcessStart(LoadingProcessSteps.NOTIFICATIONS),
					Notification.Initialize,
					() => Tracking.TrackLoadingProcessStart(LoadingProcessSteps.ASSETBUNDLES),
					InitializeAssetBundleService,
					() => Tracking.TrackLoadingProcessEnds(LoadingProcessSteps.ASSETBUNDLES),
					Configurations.Initialize,
					() => Tracking.TrackLoadingProcessEnds(LoadingProcessSteps.CONFIGURATIONS),
					() => Tracking.TrackLoadingProcessStart(LoadingProcessSteps.PRELOADSPRITES),
					SpriteService.Init,
					() => Tracking.TrackLoadingProcessEnds(LoadingProcessSteps.PRELOADSPRITES),
					() => Tracking.TrackLoadingProcessStart(LoadingProcessSteps.BALANCING),
					BalancingDataService.Initialize,
					() => Tracking.TrackLoadingProcessEnds(LoadingProcessSteps.BALANCING),
					AudioService.Initialize,
					() => Tracking.TrackLoadingProcessEnds(LoadingProcessSteps.AUDIO),
					() => Tracking.TrackLoadingProcessStart(LoadingProcessSteps.NETWORK_SERVICE),
					NetworkService.Initialize,
					() => Tracking.TrackLoadingProcessEnds(LoadingProcessSteps.NETWORK_SERVICE),
					() => Tracking.TrackLoadingProcessStart(LoadingProcessSteps.FEATURE_RESTRICTION),
					FeatureRestrictionService.Initialize,
					() => Tracking.TrackLoadingProcessEnds(LoadingProcessSteps.FEATURE_RESTRICTION),
					() => Tracking.TrackLoadingProcessStart(LoadingProcessSteps.LOCALIZATION),
					LocalizationService.InitLocalization,
					LocalizationService.PreloadFonts,
					() => Tracking.TrackLoadingProcessEnds(LoadingProcessSteps.LOCALIZATION),
					AdvertisementService.InitializeAdvertisementService,
					InitializeNetworkCommands
				)
				.Then(
					AppStateService.GoToConnectState,
					exception =>
					{
						// There is no retry here; the app stays on the lock dialog after any
						// failed step.
						GGLog.LogWarning(new StartupLogVO(6001, "Init state failed: " + exception), LogMessageType.StartUp);
						LockService.ShowLockDialog();
					}
				);

			// Resolves before the sequence completes, which keeps Enter independent of how long
			// initialization takes.
			result.Resolve();
			return result;
		}

		/// <summary>
		/// Turns the async initialization into a promise so the sequence can wait for it to finish.
		/// </summary>
		private static IPromise InitializeAssetBundleService()
		{
			var result = new Promise();
			LoadingService.SetCurrentState(InitializationStep.AssetBundels);
			InitializeAssetBundleService(result);
			return result;
		}

		/// <summary>
		/// Because the method is async void, the try/catch is the only route by which a failure
		/// reaches the sequence, through Reject.
		/// </summary>
		private static async void InitializeAssetBundleService(Promise toResolve)
		{
			LoadingService.SetCurrentState(InitializationStep.AssetBundels);
			try
			{
				var assetBundleConfig = Configurations.AsssetBundle;
				await AssetBundleService.Initialize(
					assetBundleConfig,
					UnityEventHook.StartCoroutine,
					GGLog.CreateAssetBundleLogSetup(LogMessageType.Assets));
				toResolve.Resolve();
			}
			catch (Exception e)
			{
				toResolve.Reject(e);
			}
		}

		/// <summary>
		/// Clears existing bindings before registering, so running InitState again does not
		/// register handlers twice.
		/// </summary>
		private static IPromise InitializeNetworkCommands()
		{
			LoadingService.SetCurrentState(InitializationStep.NetworkCommunication);
			NetworkService.ClearNetworkBindings();
			NetworkService.RegisterServerActionHandler<PlayerInfoServerAction>();
			NetworkService.RegisterServerActionHandler<ChoosePlayerNameServerAction>();
			NetworkService.RegisterServerActionHandler<InventoryInfoServerAction>();
			NetworkService.RegisterServerActionHandler<PendingInventoryInfoServerAction>();
			NetworkService.RegisterServerActionHandler<FarmInfoServerAction>();
			NetworkService.RegisterServerActionHandler<StartProductionServerAction>();
			NetworkService.RegisterServerActionHandler<CollectProductsServerAction>();
			NetworkService.RegisterServerActionHandler<ProductionInfoServerAction>();
			NetworkService.RegisterServerActionHandler<SkipProductionServerAction>();
			NetworkService.RegisterServerActionHandler<SellProductsServerAction>();
			NetworkService.RegisterServerActionHandler<BuyProductsServerAction>();
			NetworkService.RegisterServerActionHandler<StartConstructionWithResourcesServerAction>();
			NetworkService.RegisterServerActionHandler<StartConstructionWithGoldServerAction>();
			NetworkService.RegisterServerActionHandler<SkipConstructionServerAction>();
			NetworkService.RegisterServerActionHandler<FinishConstructionServerAction>();
			NetworkService.RegisterServerActionHandler<MoveBuildingServerAction>();
			// One handler type is registered under two numeric action ids, here and for
			// ExpandFarmServerAction below.
			NetworkService.RegisterServerActionHandler<StartUpgradeServerAction>(107);
			NetworkService.RegisterServerActionHandler<StartUpgradeServerAction>(106);
			NetworkService.RegisterServerActionHandler<SkipUpgradeServerAction>();
			NetworkService.RegisterServerActionHandler<FinishUpgradeServerAction>();
			NetworkService.RegisterServerActionHandler<DemolishServerAction>();
			NetworkService.RegisterServerActionHandler<QuestInfoServerAction>();
			NetworkService.RegisterServerActionHandler<QuestStartServerAction>();
			NetworkService.RegisterServerActionHandler<QuestUpdateServerAction>();
			NetworkService.RegisterServerActionHandler<QuestFinishServerAction>();
			NetworkService.RegisterServerActionHandler<ExpandFarmServerAction>(100);
			NetworkService.RegisterServerActionHandler<ExpandFarmServerAction>(101);
			NetworkService.RegisterServerActionHandler<DonateResourcesServerAction>();
			NetworkService.RegisterServerActionHandler<AddXpCheatServerAction>();
			NetworkService.RegisterServerActionHandler<AddResourceCheatServerAction>();
			NetworkService.RegisterServerActionHandler<FinishTransactionServerAction>();
			NetworkService.RegisterServerActionHandler<OpenTransactionListServerAction>();
			NetworkService.RegisterServerActionHandler<PaymentPackageListServerAction>();
			NetworkService.RegisterServerActionHandler<VerifyPaymentReceiptServerAction>();
			NetworkService.RegisterServerActionHandler<OfferCharacteristicsServerAction>();
			NetworkService.RegisterServerActionHandler<CoopInfoServerAction>();
			NetworkService.RegisterServerActionHandler<CoopHelpInfoServerAction>();
			NetworkService.RegisterServerActionHandler<LeaveCoopServerAction>();
			NetworkService.RegisterServerActionHandler<CoopInventoryInfoServerAction>();
			NetworkService.RegisterServerActionHandler<BuyCoopBuffServerAction>();
			NetworkService.RegisterServerActionHandler<BuyCoopImprovementServerAction>();
			NetworkService.RegisterServerActionHandler<CoopInviteInfoServerAction>();
			NetworkService.RegisterServerActionHandler<PlayerInviteInfoServerAction>();
			NetworkService.RegisterServerActionHandler<UpdateCoopLeagueEventServerAction>();
			NetworkService.RegisterServerActionHandler<UpdateLeagueEventServerAction>();
			NetworkService.RegisterServerActionHandler<CoopLeagueInfoServerAction>();
			NetworkService.RegisterServerActionHandler<CoopLeagueRankingServerAction>();
			NetworkService.RegisterServerActionHandler<PlayerLeagueInfoServerAction>();
			NetworkService.RegisterServerActionHandler<PlayerLeagueRankingServerAction>();
			NetworkService.RegisterServerActionHandler<CoopProjectInfoServerAction>();
			NetworkService.RegisterServerActionHandler<StopCoopProjectServerAction>();
			NetworkService.RegisterServerActionHandler<CoopProjectTypeInfoServerAction>();
			NetworkService.RegisterServerActionHandler<CoopMemberInfoServerAction>();
			NetworkService.RegisterServerActionHandler<GrantRewardServerAction>();
			NetworkService.RegisterServerActionHandler<BalloonInfoServerAction>();
			NetworkService.RegisterServerActionHandler<UpdateTraderEventServerAction>();
			NetworkService.RegisterServerActionHandler<SubscriptionChangeInfoServerAction>();

			// Registration is synchronous, so the returned promise is already resolved.
			var result = new Promise();
			result.Resolve();
			return result;
		}

		/// <summary>
		/// Each call returns a new promise, resolved at once if core readiness was seen before, and
		/// otherwise resolved by the Modularity ready callback.
		/// </summary>
		private static IPromise InitializeCore()
		{
			LoadingService.SetCurrentState(InitializationStep.Core);
			var result = new Promise();
			if (isCoreInitialized)
			{
				result.Resolve();
				return result;
			}

			Core.Modularity.AddOnReadyCallback(() => OnCoreInitialized(result));
			return result;
		}

		private static void OnCoreInitialized(Promise promise)
		{
			// Set before resolving, so any call to InitializeCore made after this point takes the
			// early exit.
			isCoreInitialized = true;
			promise.Resolve();
		}

		/// <summary>
		/// Exit does no cleanup and resolves immediately.
		/// </summary>
		public override Promise Exit(AppStateService.AAppState nextState)
		{
			var result = new Promise();
			result.Resolve();
			return result;
		}

		/// <summary>
		/// Static, so the flag is kept across InitState instances and repeated entries.
		/// </summary>
		private static bool isCoreInitialized;
	}
}
