/*
 * Displays the active trader event: its packages in a scroll list, a countdown, and progress
 * toward a final reward that becomes claimable once every package is bought. Button listeners live
 * from load to unload. The per-second update and the TraderEventsUpdated handler live only from
 * show to hide. Each update rebuilds the view from TraderEventService, and the dialog closes
 * itself when no event is active.
 */
namespace PELSALIA.AoK
{
	using Core.Localization;
	using TMPro;
	using UnityEngine;
	using UnityEngine.UI;

	public class TraderEventDialog : ADialogView, IUpdate
	{
		[SerializeField]
		private TMP_Text titleText;

		[SerializeField]
		private TMP_Text descriptionText;

		[LocalizedString]
		[SerializeField]
		private string titleTextId;

		[LocalizedString]
		[SerializeField]
		private string descriptionTextId;

		[SerializeField]
		private TMP_Text timerText;

		[SerializeField]
		private TraderScrollController scrollController;

		[Header("Final Reward")]
		[SerializeField]
		private Progressbar progressbar;

		[SerializeField]
		private TMP_Text progressText;

		[SerializeField]
		private Button rewardClaimButton;

		[SerializeField]
		private TraderSelectWidget finalReward;

		private ProgressTime timer;

		protected override void DialogLoad()
		{
			base.DialogLoad();
			// The scroll list calls OnPackageBuyClicked with the clicked package's TraderVO.
			this.scrollController.Init(this.OnPackageBuyClicked);
			this.rewardClaimButton.onClick.AddListener(OnFinalRewardButtonClicked);
			this.finalReward.AddTooltipButtonListeners();
		}

		protected override void DialogUnload()
		{
			base.DialogUnload();
			this.rewardClaimButton.onClick.RemoveListener(OnFinalRewardButtonClicked);
			this.finalReward.RemoveTooltipButtonListeners();
		}

		protected override void DialogShow()
		{
			base.DialogShow();
			this.SetupDialog();
			// These are registered only while the dialog is visible, and DialogHide removes both.
			TimeService.AddUpdateCall(this, UpdateIntervall.EverySecond);
			TraderEventService.TraderEventsUpdated += this.OnTraderEventUpdated;
		}

		protected override void DialogHide()
		{
			base.DialogHide();
			TimeService.RemoveUpdateCall(this, UpdateIntervall.EverySecond);
			TraderEventService.TraderEventsUpdated -= this.OnTraderEventUpdated;
		}

		private void SetupDialog()
		{
			if (!TraderEventService.TryGetActiveEvent(out var traderEvent))
			{
				this.CloseDialog();
				return;
			}

			this.titleText.text = Localize.Text(this.titleTextId);
			this.descriptionText.text = Localize.Text(this.descriptionTextId);
			this.timer = traderEvent.RemainingRunningTime;

			if (traderEvent.Packages != null)
			{
				this.scrollController.UpdateData(GenerateData(traderEvent.Packages));
				this.SetupFinalReward(traderEvent.Packages);
			}
			else
			{
				this.scrollController.ClearData();
			}

			this.contentWidget.ShowCurrentContent();
		}

		/// <summary>
		/// Counts bought packages to fill the progress bar and text, then sets the claim state.
		/// Example: with 3 of 5 bought, it shows 3/5, keeps the bar visible and hides the claim
		/// button. With 5 of 5, it hides the bar and shows the claim button unless the final
		/// package is marked purchased. An empty list counts as complete, since 0 &gt;= 0.
		/// </summary>
		private void SetupFinalReward(System.Collections.Generic.IList<TraderEventPackage> packages)
		{
			var amountPackages = packages.Count;
			var packagesCounter = 0;
			for (int i = 0; i < amountPackages; i++)
			{
				if (packages[i].isPurchased)
				{
					++packagesCounter;
				}
			}

			var finalRewardPackage = TraderEventService.GetFinalRewardPackage();
			this.finalReward.SetAmountText(Localize.Number(finalRewardPackage.amount));
			this.finalReward.SetTooltipText(finalRewardPackage.rewardResource.LocalizedDescription());
			this.finalReward.SetRewardImage(finalRewardPackage.rewardResource.GetSpriteName());
			this.progressbar.SetProgress(packagesCounter, amountPackages);
			this.progressText.text = Localize.Text("value_proportional_value", packagesCounter, amountPackages);

			if (packagesCounter >= amountPackages)
			{
				if (finalRewardPackage.isPurchased)
				{
					this.rewardClaimButton.gameObject.SetActive(false);
					this.finalReward.SetBuyable(false);
				}
				else
				{
					this.rewardClaimButton.gameObject.SetActive(true);
					this.finalReward.SetBuyable(true);
				}
				this.progressbar.gameObject.SetActive(false);
			}
			else
			{
				this.rewardClaimButton.gameObject.SetActive(false);
				this.finalReward.SetBuyable(true);
				this.progressbar.gameObject.SetActive(true);
			}
		}

		/// <summary>
		/// Keeps package order, so each cell's index matches its package. ResourceCostId stores the
		/// cost type as an int for the later resource check.
		/// </summary>
		private static TraderVO[] GenerateData(System.Collections.Generic.IList<TraderEventPackage> packages)
		{
			var result = new TraderVO[packages.Count];
			for (var i = 0; i < result.Length; i++)
			{
				var package = packages[i];
				result[i] = new TraderVO
				{
					Id = package.id,
					Discount = package.discount,
					NewPrice = package.newPrice,
					OldPrice = package.oldPrice,
					Amount = package.amount,
					IsPurchased = package.isPurchased,
					RewardIconName = package.rewardResource.GetSpriteName(),
					RewardDescText = package.rewardResource.LocalizedDescription(),
					CostIconName = package.costResource.GetSpriteName(),
					ResourceCostId = (int) package.costResource
				};
			}

			return result;
		}

		private void OnTraderEventUpdated()
		{
			this.SetupDialog();
		}

		private void OnPackageBuyClicked(TraderVO traderVO)
		{
			// Checks again for an active event, because the event may have ended while the dialog
			// was open.
			if (!TraderEventService.TryGetActiveEvent(out var traderEvent))
			{
				this.CloseDialog();
				return;
			}

			var packageId = traderVO.Id;
			var eventId = traderEvent.Id;
			var resourceCost = new Generated.Balancing.costType
			{
				amount = traderVO.NewPrice,
				amountSpecified = true,
				resourceId = traderVO.ResourceCostId,
				resourceIdSpecified = true
			};

			// Checks the displayed NewPrice against the inventory first. Only on success is the
			// buy sent, with TraderInfoServerAction.Send passed as the last argument. The ids are
			// copied into locals so the callback uses this click's values.
			var parameters = new ResourceRequirementsParameters(resourceCost, PlayerInventoryService.InventoryProvider)
				.WithSuccessCallback(() => BuyPackageServerAction.Send(packageId, 1, eventId, TraderInfoServerAction.Send));
			ResourceCheckerService.CheckResourceRequirements(parameters);
		}

		public void UpdateCall()
		{
			if (this.timerText.text != null && this.timer != null)
			{
				this.timerText.text = Localize.Duration(this.timer.RemainingTime);
			}
		}

		private static void OnFinalRewardButtonClicked()
		{
			// Consumes the first pending TraderEveentFulfilled item, or does nothing if none is
			// pending. TraderEventService reacts to such pending-item changes by dispatching
			// TraderEventsUpdated, which redraws this dialog.
			var pendingItems = PendingInventoryService.GetPendingItemsByType(PendingInventoryType.TraderEveentFulfilled);
			if (pendingItems.Count > 0)
			{
				ConsumePendingInventoryItemServerAction.Send(null, "TraderDialog", pendingItems[0].TransferId);
			}
		}
	}
}
