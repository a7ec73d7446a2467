/*
 * Turns one pending-inventory transfer into an action button. The constructor maps the inventory
 * type to a button type, and OnClick looks the transfer up by id and acts on that type: ranking
 * items request league ranking from the server and wait for
 * LeagueService.RankingPropertiesChanged, gift-like items load an asset-bundle dialog config and
 * open the claim-reward dialog, and the rest open the league reward dialog at once. Both dialogs
 * get CollectCallback, which asks the server to consume the transfer and closes both reward
 * dialogs on success. The button is not removed on click, so a failed or dismissed claim can be
 * retried.
 */
using System;
using UnityEngine;
using Core.Localization;
using PELSALIA.AoK.Generated;
using PELSALIA.AoK.Generated.Balancing;
using PELSALIA.AoK.Generated.Protobuf;
using System.Collections.Generic;

namespace PELSALIA.AoK
{
	public class PendingInventoryActionButtonElement : AActionButtonElement
	{
		/// <summary>
		/// Threshold for the fallback rank: an item with at least this many reward entries is shown
		/// as rank 1, otherwise as rank 2.
		/// </summary>
		private const int kRewardAmountForWinner = 3;

		private readonly PendingInventoryType inventoryType;
		private readonly long transferId;

		/// <summary>
		/// Set once in the constructor; for an unmapped inventory type it keeps the enum's zero
		/// value after the warning is logged.
		/// </summary>
		private readonly ActionButtonType internalActionType;

		public PendingInventoryActionButtonElement(PendingInventoryType inventoryType, long transferId)
		{
			this.inventoryType = inventoryType;
			this.transferId = transferId;

			// Each group of six points types collapses to one reward button type, so the six tiers
			// share dialog texts.
			switch (inventoryType)
			{
				case PendingInventoryType.PlayerLeaguePoints1:
				case PendingInventoryType.PlayerLeaguePoints2:
				case PendingInventoryType.PlayerLeaguePoints3:
				case PendingInventoryType.PlayerLeaguePoints4:
				case PendingInventoryType.PlayerLeaguePoints5:
				case PendingInventoryType.PlayerLeaguePoints6:
					internalActionType = ActionButtonType.PI_PlayerLeagueReward;
					break;
				case PendingInventoryType.CoopLeaguePoints1:
				case PendingInventoryType.CoopLeaguePoints2:
				case PendingInventoryType.CoopLeaguePoints3:
				case PendingInventoryType.CoopLeaguePoints4:
				case PendingInventoryType.CoopLeaguePoints5:
				case PendingInventoryType.CoopLeaguePoints6:
					internalActionType = ActionButtonType.PI_CoopLeagueReward;
					break;
				case PendingInventoryType.CollectLeaguePoints1:
				case PendingInventoryType.CollectLeaguePoints2:
				case PendingInventoryType.CollectLeaguePoints3:
				case PendingInventoryType.CollectLeaguePoints4:
				case PendingInventoryType.CollectLeaguePoints5:
				case PendingInventoryType.CollectLeaguePoints6:
					internalActionType = ActionButtonType.PI_CollectLeagueReward;
					break;
				case PendingInventoryType.PlayerLeagueRanking:
					internalActionType = ActionButtonType.PI_PlayerLeagueRanking;
					break;
				case PendingInventoryType.CoopLeagueRanking:
					internalActionType = ActionButtonType.PI_CoopLeagueRanking;
					break;
				case PendingInventoryType.CollectLeagueRanking:
					internalActionType = ActionButtonType.PI_CollectLeagueRanking;
					break;
				case PendingInventoryType.System:
					internalActionType = ActionButtonType.PI_System;
					break;
				case PendingInventoryType.WelcomeBackPackage:
					internalActionType = ActionButtonType.PI_WelcomeBack;
					break;
				case PendingInventoryType.SkyLaunchGift:
					internalActionType = ActionButtonType.PI_SkyGift;
					break;
				case PendingInventoryType.CafeCelebrationGift:
					internalActionType = ActionButtonType.PI_CafeGift;
					break;
				case PendingInventoryType.SonyGift:
					internalActionType = ActionButtonType.PI_Sony;
					break;
				case PendingInventoryType.BirthdayGift:
					internalActionType = ActionButtonType.PI_BirthdayGift;
					break;
				case PendingInventoryType.PurchasePointEventPoints1:
				case PendingInventoryType.PurchasePointEventPoints2:
				case PendingInventoryType.PurchasePointEventPoints3:
				case PendingInventoryType.PurchasePointEventPoints4:
				case PendingInventoryType.PurchasePointEventPoints5:
				case PendingInventoryType.PurchasePointEventPoints6:
					internalActionType = ActionButtonType.PI_PurchasePointsReward;
					break;
				case PendingInventoryType.TraderEveentFulfilled:
					internalActionType = ActionButtonType.Trader;
					break;
				// An unknown type still builds a button; OnClick then takes its final branch,
				// which sends it to the league reward dialog.
				default:
					GGLog.LogWarning($"Unknown Pending Inventory Type: {inventoryType} transferId: {transferId}", LogMessageType.GamePlay);
					break;
			}
		}

		#region IActionButtonElement

		public override ActionButtonType ActionType => internalActionType;

		public override bool RemoveOnClick => false;

		public override FarmsType FarmsType => FarmsType.None;

		public override void OnClick()
		{
			// The transfer is looked up again at click time because it may already have been
			// consumed.
			PendingInventoryItem pendingItem = PendingInventoryService.GetPendingItem(transferId);

			if (pendingItem == null) {
				GGLog.LogWarning("Action button wants to deal with a non existing transfer item!", LogMessageType.GamePlay);
				return;
			}

			if (internalActionType == ActionButtonType.PI_PlayerLeagueRanking) {
				// The handler is subscribed before the request is sent so the ranking result
				// cannot arrive unobserved.
				LeagueService.RankingPropertiesChanged += OnRankingReceived;
				PlayerLeagueRankingServerAction.Send(pendingItem.SourceId);
				PlayerLeagueInfoServerAction.Send();
			}
			else if (internalActionType == ActionButtonType.PI_CoopLeagueRanking) {
				// Without a coop the ranking request is skipped and the fallback dialog built from
				// the reward count is shown directly.
				if(!CoopService.PlayerHasCoop()) {
					OnRankingRequestFailed();
					return;
				}

				LeagueService.RankingPropertiesChanged += OnRankingReceived;
				// The failure callback leads to the same fallback dialog as the missing-coop case.
				CoopLeagueRankingServerAction.Send(pendingItem.SourceId, OnRankingRequestFailed);
				CoopLeagueInfoServerAction.Send();
			}
			else if (internalActionType == ActionButtonType.PI_CollectLeagueRanking) { }
			else if(internalActionType == ActionButtonType.PI_WelcomeBack
				|| internalActionType == ActionButtonType.PI_Sony
				|| internalActionType == ActionButtonType.PI_CafeGift
				|| internalActionType == ActionButtonType.PI_SkyGift
				|| internalActionType == ActionButtonType.PI_BirthdayGift
				|| internalActionType == ActionButtonType.PI_PurchasePointsReward
				|| internalActionType == ActionButtonType.Trader) {
				ShowRewardDialog(pendingItem);
			}
			else {
				// Reached by PI_System, the three league points reward types and unmapped types;
				// rank and league id are 0 because those cases do not read them.
				ShowLeagueRewardDialog(pendingItem, 0, 0);
			}
		}

		/// <summary>
		/// OnClick calls this only for the gift-like types listed in its switch; any other type
		/// logs an error and shows nothing.
		/// </summary>
		private void ShowRewardDialog(PendingInventoryItem item)
		{
			switch (internalActionType)
			{
				case ActionButtonType.PI_BirthdayGift:
				case ActionButtonType.PI_PurchasePointsReward:
				case ActionButtonType.Trader:
				case ActionButtonType.PI_CafeGift:
				case ActionButtonType.PI_Sony:
				case ActionButtonType.PI_WelcomeBack:
				case ActionButtonType.PI_SkyGift:
					LoadDialogConfigFromActionType(internalActionType, item, ShowPendingInventoryDialog);
					break;
				default:
					GGLog.LogError($"Unknown internal ActionButtonType: {internalActionType}", LogMessageType.GamePlay);
					break;
			}
		}

		/// <summary>
		/// Asynchronous: the config asset name is composed from the button type, and
		/// showDialogAction runs only when the asset loads. A load failure is logged and no dialog
		/// opens.
		/// </summary>
		static void LoadDialogConfigFromActionType(ActionButtonType actionButtonType, PendingInventoryItem item, Action<ActionButtonDialogConfig, PendingInventoryItem> showDialogAction)
		{
			string actionButtonDialogConfigName = ActionButtonDialogConfig.GetComposedName(actionButtonType);

			AssetBundleService.Get<ActionButtonDialogConfig>(
				actionButtonDialogConfigName
			).Then((dialogConfig) => {
				showDialogAction(dialogConfig, item);
			},
			(exception) => {
				GGLog.LogError($"Could not load {actionButtonDialogConfigName}: {exception}", LogMessageType.Assets);
			});
		}

		/// <summary>
		/// The config supplies localization keys for title and message plus the character sprite;
		/// the rewards come from the item itself.
		/// </summary>
		private void ShowPendingInventoryDialog(ActionButtonDialogConfig actionDialogConfig, PendingInventoryItem item)
		{
			IList<IRewardVO> rewards = RewardVOFactory.AddRewardsFromItem(item);

			string spriteReference = actionDialogConfig.CharacterSpriteReference;

			string title = Localize.Text(actionDialogConfig.TitleText);
			string text = Localize.Text(actionDialogConfig.MessageText);

			ClaimRewardDialogProperties claimRewardProperties = new ClaimRewardDialogProperties(rewards, title, text, CollectCallback, spriteReference);
			UIService.OpenDialog(new OpenDialogVO(Generated.ScreenIdentifierType.ClaimRewardDialogIdentifier, claimRewardProperties));
		}

		private void OnRankingReceived(LeagueRankingContentProperties leagueRankingContentProperties)
		{
			// Unsubscribing first keeps later ranking updates from opening the dialog again.
			LeagueService.RankingPropertiesChanged -= OnRankingReceived;

			// The item is fetched again because it may have been consumed while the ranking
			// request was pending.
			PendingInventoryItem item = PendingInventoryService.GetPendingItem(transferId);
			if (item != null)
				ShowLeagueRewardDialog(item, leagueRankingContentProperties.MyRank, leagueRankingContentProperties.LeagueId);
		}

		private void OnRankingRequestFailed()
		{
			// League id 1 picks the first difficulty level. For example, 2 resources plus 1
			// package total 3 entries, giving rank 1; 2 entries give rank 2.
			PendingInventoryItem item = PendingInventoryService.GetPendingItem(transferId);
			if (item != null)
				ShowLeagueRewardDialog(item, (GetTotalRewardAmount(item) >= kRewardAmountForWinner) ? 1 : 2, 1);
		}

		/// <summary>
		/// Counts reward entries, not amounts; a null list counts as 0.
		/// </summary>
		private static int GetTotalRewardAmount(PendingInventoryItem item)
		{
			int totalRewardAmount = 0;

			if (item.Resources != null)
				totalRewardAmount += item.Resources.Count;

			if (item.Buildings != null)
				totalRewardAmount += item.Buildings.Count;

			if (item.Packages != null)
				totalRewardAmount += item.Packages.Count;

			return totalRewardAmount;
		}

		private void ShowLeagueRewardDialog(PendingInventoryItem item, int finalRank, int leagueId)
		{
			IList<IRewardVO> rewards = RewardVOFactory.AddRewardsFromItem(item);

			string title;
			string text;

			// Only PI_System turns the effects off.
			bool useFX = true;

			switch (internalActionType)
			{
				case ActionButtonType.PI_System:
					useFX = false;
					title = Localize.Text("compensationDialog_title");
					text = Localize.Text("compensationDialog_desc");
					break;
				case ActionButtonType.PI_PlayerLeagueReward:
					title = Localize.Text("congratulations");
					text = Localize.Text("tournamentReward_player_summedThresholds");
					break;
				case ActionButtonType.PI_CoopLeagueReward:
					title = Localize.Text("congratulations");
					text = Localize.Text("tournamentReward_coop_summedThresholds");
					break;
				case ActionButtonType.PI_CollectLeagueReward:
					title = Localize.Text("congratulations");
					text = Localize.Text("tournamentReward_collect_summedThresholds");
					break;
				case ActionButtonType.PI_PlayerLeagueRanking:
					title = Localize.Text("congratulations");

					var playerPromRewardData = BalancingDataService.GetBalancingData<farmEventType>((int)eventType.playerLeague);
					// leagueId is 1-based: leagueId 1 reads element 0, and 0 would index -1 and
					// throw, so the ranking cases need a real league id.
					var playerLeagueData = playerPromRewardData.difficultyLevel[leagueId - 1];
					text = null;
					// "youWon" is shown only when the rank equals the required rank of the first
					// ranking reward entry, e.g. requiredRank 1 and finalRank 1; any other rank
					// gets the summed-rankings text.
					if (playerLeagueData.rankingReward.Length > 0 && playerLeagueData.rankingReward[0].requiredRank == finalRank) {
						text = Localize.Text("youWon");
					}
					if (text == null)
						text = Localize.Text("tournamentReward_player_summedRankings");
					break;
				case ActionButtonType.PI_CoopLeagueRanking:
					title = Localize.Text("congratulations");

					var coopPromRewardData = BalancingDataService.GetBalancingData<farmEventType>((int)eventType.coopLeague);
					var coopLeagueData = coopPromRewardData.difficultyLevel[leagueId - 1];
					text = null;
					if (coopLeagueData.rankingReward.Length > 0 && coopLeagueData.rankingReward[0].requiredRank == finalRank) {
						text = Localize.Text("youWon");
					}
					if (text == null)
						text = Localize.Text("tournamentReward_coop_summedRankings");
					break;
				default:
					GGLog.LogError($"Unknown internal ActionButtonType: {internalActionType}", LogMessageType.GamePlay);
					// Returns without opening a dialog, so the item stays pending.
					return;
			}

			LeagueRewardDialogProperties leagueRewardProperties = new LeagueRewardDialogProperties(rewards, title, text, CollectCallback, useFX);
			UIService.OpenDialog(new OpenDialogVO(Generated.ScreenIdentifierType.LeagueRewardDialogIdentifier, leagueRewardProperties));
		}

		private void CollectCallback()
		{
			// No failure callback is given, so the dialogs close only after the server confirms.
			ConsumePendingInventoryItemServerAction.Send(OnSuccessfulConsumed, null, transferId);
		}

		private static void OnSuccessfulConsumed()
		{
			// Both dialogs are closed because the same callback serves the league reward and the
			// claim reward dialog.
			UIService.CloseDialog(Generated.ScreenIdentifierType.LeagueRewardDialogIdentifier);
			UIService.CloseDialog(Generated.ScreenIdentifierType.ClaimRewardDialogIdentifier);
		}

		public override bool IsBasedOnSameData(IActionButtonElement other)
		{
			// Two buttons match only with the same button type, inventory type and transfer id;
			// the cast runs only after the types match.
			return ActionType == other.ActionType && inventoryType == ((PendingInventoryActionButtonElement)other).inventoryType && transferId == ((PendingInventoryActionButtonElement)other).transferId;
		}
		#endregion
	}
}
