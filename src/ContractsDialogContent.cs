/*
 * Builds the contracts dialog. Contracts for the main farm are turned into nine reusable slot
 * objects, passed to the scroll controller, and the selected contract is shown in a side widget.
 * Show subscribes to contract replacement, the side-widget buttons and per-frame updates, and Hide
 * removes these subscriptions. Data is rebuilt when properties update or when contracts are
 * replaced. Send, trash, skip and ad-skip each check currentContract before they issue a server
 * action, and canSend blocks a second fulfil request until that request succeeds or fails.
 * UpdateCall refreshes the timer and the skip cost once per second while a waiting contract is
 * selected.
 */
using System;
using System.Collections.Generic;
using Core.Localization;
using PELSALIA.AoK.Generated;
using PELSALIA.AoK.Generated.Balancing;
using PELSALIA.AoK.Generated.Protobuf;
using Sirenix.OdinInspector;
using UnityEngine;
using UnityEngine.Events;

namespace PELSALIA.AoK
{
	public class ContractsDialogContent : ADialogContent<ContractDialogProperties>, IUpdate
	{
		[SerializeField]
		ContractsDialogScrollController scrollController = default;
		[SerializeField]
		ContractsDialogContentSideWidget contractSideWidget = default;
		[SerializeField, LocalizedString]
		string deliveryInProgressTextId;
		
		/// <summary>
		/// Nine fixed slots that are reused across rebuilds. GenerateData indexes them by contract
		/// position, so it can hold at most nine contracts.
		/// </summary>
		readonly ContractsDialogItemVO[] currentData = new ContractsDialogItemVO[9];
		ContractsDialogItemVO currentContract;
		/// <summary>
		/// Accumulates frame time for the once-per-second tick in UpdateCall.
		/// </summary>
		float deltaTime;
		/// <summary>
		/// The last skip cost computed by UpdateCall. OnSkipDismiss checks it and SkipDismiss sends
		/// it.
		/// </summary>
		int skipCosts;

		string deliveryInProgressText;
		Vector3 sendingButtonPosition;
		
		/// <summary>
		/// Set to false while a fulfil request is in flight. OnSendSuccess, OnSendFailure and Show
		/// set it back to true.
		/// </summary>
		bool canSend;

		public override void Load()
		{
			scrollController.Init(OnContractSelected, OnUnlockButtonClicked);
			deliveryInProgressText = Localize.Text(deliveryInProgressTextId);
			sendingButtonPosition = contractSideWidget.GetSendButtonPosition();
		}
		
		void OnContractSelected(ContractsDialogItemVO contract)
		{
			UpdateSideWidget(contract);
			currentContract = contract;
			// Adding a full second makes the next UpdateCall tick at once. For example, 0.3
			// becomes 1.3 plus the frame time, which is above 1, so the timer and skip cost
			// refresh, and about 0.3 remains.
			deltaTime += 1f;
		}

		void OnUnlockButtonClicked()
		{
			// Only the MainMarket tab maps to a preselected improvement; every other tab passes
			// None.
			MarketImprovementsType preselectionImprovement = MarketImprovementsType.None;
			switch (oldProperties.PreselectionTab)
			{
				case MarketMenuCategoryType.MainMarket:
					preselectionImprovement = MarketImprovementsType.ContractSlotBonus;
					break;
			}

			// Reopens the same dialog, switched to the improvement tab.
			UIService.OpenDialog(new OpenDialogVO(ScreenIdentifierType.ContractsDialogIdentifier, new ContractDialogProperties()
			{
               PreselectionTab = MarketMenuCategoryType.MarketImprovement,
               PreselectionImprovement = preselectionImprovement
			}));
		}

		public override void Show()
		{
			MarketService.ContractsReplaced += OnContractsReplaced;

			contractSideWidget.AddSendButtonListener(OnSendContract);
			contractSideWidget.AddTrashButtonListener(OnTrashContract);
			contractSideWidget.AddSkipButtonListener(OnSkipDismiss);
			contractSideWidget.AddAdSkipButtonListener(OnAdSkip);

			contractSideWidget.Initialize();
			// Clears any send lock left from an earlier showing.
			canSend = true;
			UpdateButtonVisibility(true);

			TimeService.AddUpdateCall(this);
		}

		void UpdateButtonVisibility(bool value)
		{
			contractSideWidget.SetSendButtonVisibility(value);
			contractSideWidget.SetTrashButtonVisibility(value);
			contractSideWidget.SetSkipButtonsVisibility(value);
		}

		public override void Hide()
		{
			MarketService.ContractsReplaced -= OnContractsReplaced;
			
			contractSideWidget.RemoveSendButtonListener(OnSendContract);
			contractSideWidget.RemoveTrashButtonListener(OnTrashContract);
			contractSideWidget.RemoveSkipButtonListener(OnSkipDismiss);
			contractSideWidget.RemoveAdSkipButtonListener(OnAdSkip);
			
			UpdateButtonVisibility(false);

			TimeService.RemoveUpdateCall(this);
		}

		public override void Unload()
		{
		}

		void OnContractsReplaced()
		{
			SetupDialog();
		}

		void SetupDialog()
		{
			scrollController.Reset();
			
			// The farm type is always MainFarm, so every market call here targets the main farm.
			var farmType = CategoryToFarmType();
			GenerateData(farmType);
				
			UpdateSendButtonTimer(farmType);

			if (FeatureRestrictionService.IsFeatureRestricted(RestrictedFeature.ContractImprovements))
			{
				// -1 marks that no slot is unlockable. Otherwise the contract count is the index
				// of the first slot after the filled ones.
				scrollController.UnlockableIndex = -1;
			}
			else
			{
				scrollController.UnlockableIndex = MarketService.ContractCount(farmType);
			}
				
			scrollController.SetData(currentData);
				
			if (currentData[0] != null)
			{
				// With no current selection, the first slot is selected. Otherwise the same
				// contract is selected again by id after the rebuild.
				if (currentContract == null)
				{
					scrollController.SelectItem(0);
				}
				else
				{
					scrollController.SelectContractItem(currentContract.ContractId);
				}
			}
			else
			{
				contractSideWidget.HideSideWidget();
			}
		}
		
		static FarmsType CategoryToFarmType()
		{
			return FarmsType.MainFarm;
		}

		void GenerateData(FarmsType farmType)
		{
			var contractsDataList = MarketService.GetContracts((int)farmType);
			for (int i = 0; i < contractsDataList.Count; i++)
			{
				var contractDialogItemVo = currentData[i];
				// The slot object is created on first use and then refilled in place on later
				// rebuilds.
				if (contractDialogItemVo == null)
				{
					contractDialogItemVo = new ContractsDialogItemVO();
					currentData[i] = contractDialogItemVo;
				}
				contractDialogItemVo.WasUpdated = true;
				
				var contract = contractsDataList[i];
				// A contract with RewardId 0 is a waiting contract. It keeps its timer, and its
				// null Requirements make the cell draw the waiting background and the side widget
				// show the timer.
				if (contract.RewardId == 0)
				{
					contractDialogItemVo.ContractId = contract.Id;
					contractDialogItemVo.FarmId = contract.FarmId;
					contractDialogItemVo.IsSelected = false;
					contractDialogItemVo.RemainingTimer = contract.RemainingTime;
					contractDialogItemVo.IsCompleted = false;
					contractDialogItemVo.Locked = false;
					contractDialogItemVo.Requirements = null;
					continue;
				}
				
				var characterDefinition = BalancingDataService.GetBalancingData<characterType>(contract.CharacterId);
				var rewardData = BalancingDataService.GetBalancingData<contractRewardType>(contract.RewardId);
				
				int totalXp = 0;
				int totalAXp = 0;
				int totalMp = 0;
				var resourceRewards = new List<KeyValuePair<int, int>>(rewardData.reward.Length);
				int xpBuffAmount = 0;
				int axpBuffAmount = 0;
				int mpBuffAmount = 0;
				var resourceBuffAmounts = new List<KeyValuePair<int, int>>(rewardData.reward.Length);
				var length = rewardData.reward.Length;
				// The three XP-type buffs are fetched once per contract. Resource revenue buffs
				// are fetched per reward share, because they depend on the resource id.
				var aXpBuff = BuffService.GetGameBuff(BuffContextType.Contract, BuffHierarchyType.Farm, farmType, 0, 0, 0, BuffTargetType.AdventurerXp);
				var xpBuff = BuffService.GetGameBuff(BuffContextType.Contract, BuffHierarchyType.Farm, farmType, 0, 0, 0, BuffTargetType.Xp);							
				var marketXpBuff = BuffService.GetGameBuff(BuffContextType.Contract, BuffHierarchyType.Farm, farmType, 0, 0, 0, BuffTargetType.MarketXp);
				for (int j = 0; j < length; j++)
				{
					var rewardShare = rewardData.reward[j];
					// Rounds up. For example, a factor of 0.25 with 10 reward points gives 2.5,
					// which becomes 3.
					int baseReward = Mathf.CeilToInt((float)rewardShare.factor * contract.RewardPoints);
					// Positive ids are resources, -1 is XP, -2 is market XP and -3 is adventurer
					// XP. Any other id adds nothing. Each buff amount is the buffed result minus
					// the base reward.
					if (rewardShare.resourceId > 0)
					{
						var resourceBuff = BuffService.GetGameBuff(BuffContextType.Contract, BuffHierarchyType.Farm, farmType, 0, 0, 0, BuffTargetType.Revenue, rewardShare.resourceId);
						int result = resourceBuff.ApplyTo(baseReward);
						resourceRewards.Add(new KeyValuePair<int, int>(rewardShare.resourceId, result));
						resourceBuffAmounts.Add(new KeyValuePair<int, int>(rewardShare.resourceId, result - baseReward));
					}

					if (rewardShare.resourceId == -1)
					{
						var xpBuffResult = xpBuff.ApplyTo(baseReward);
						totalXp += xpBuffResult;
						xpBuffAmount += xpBuffResult - baseReward;
					}
					if (rewardShare.resourceId == -2)
					{
						var marketXpBuffResult = marketXpBuff.ApplyTo(baseReward);
						totalMp += marketXpBuffResult;
						mpBuffAmount += marketXpBuffResult - baseReward;
					}
					if (rewardShare.resourceId == -3)
					{
						var aXpBuffResult = aXpBuff.ApplyTo(baseReward);
						totalAXp += aXpBuffResult;
						axpBuffAmount += aXpBuffResult - baseReward;
					}
				}

				contractDialogItemVo.IsSelected = false;
				contractDialogItemVo.RemainingTimer = null;
				contractDialogItemVo.Locked = false;
				contractDialogItemVo.CharacterIcon = characterDefinition.profilePictureAsset;
				contractDialogItemVo.SmallCharacterIcon = characterDefinition.iconAsset;
				contractDialogItemVo.ContractId = contract.Id;
				contractDialogItemVo.FarmId = contract.FarmId;
				contractDialogItemVo.XpTotalReward = totalXp;
				contractDialogItemVo.AXpTotalReward = totalAXp;
				contractDialogItemVo.MpTotalReward = totalMp;
				contractDialogItemVo.ResourceTotalRewards = resourceRewards;
				contractDialogItemVo.XpBuffAmount = xpBuffAmount;
				contractDialogItemVo.AXpBuffAmount = axpBuffAmount;
				contractDialogItemVo.MpBuffAmount = mpBuffAmount;
				contractDialogItemVo.ResourceBuffAmounts = resourceBuffAmounts;
				contractDialogItemVo.Requirements = contractsDataList[i].ContractCosts;

				// Checks without opening a dialog. CheckCosts returns true only when the checker
				// result is null, so IsCompleted is true only in that case.
				var resourceResult = ResourceCheckerService.CheckResourceRequirements(new ResourceRequirementsParameters(contractsDataList[i].ContractCosts, PlayerInventoryService.InventoryProvider).WithDisplayDialog(ResourceCheckDialogDisplay.DoNotShowDialog));
				contractDialogItemVo.IsCompleted = CheckCosts(resourceResult, false);
				
				contractDialogItemVo.IsSelected = false;
			}

			// Slots after the last contract are marked locked. Their other fields keep whatever an
			// earlier rebuild wrote.
			for(int i = contractsDataList.Count; i < currentData.Length; i++)
			{
				var contractDialogItemVo = currentData[i];
				if (contractDialogItemVo == null)
				{
					contractDialogItemVo = new ContractsDialogItemVO();
					currentData[i] = contractDialogItemVo;
				}

				contractDialogItemVo.IsSelected = false;
				contractDialogItemVo.Locked = true;
				contractDialogItemVo.Requirements = null;
				contractDialogItemVo.WasUpdated = true;
			}
		}

		protected override void PropertiesUpdated(ContractDialogProperties newProperties)
		{
			CheckForDataRefresh();
		}

		void UpdateSideWidget(ContractsDialogItemVO selectedContract)
		{
			if (selectedContract.Locked)
			{
				contractSideWidget.HideSideWidget();
				return;
			}
			
			// Contracts that are waiting, or that have no requirements, show the timer and skip
			// buttons instead of rewards and requirements.
			if (selectedContract.RemainingTime > 0 || selectedContract.Requirements == null || selectedContract.Requirements.Length == 0)
			{
				contractSideWidget.ShouldShowTimerWidget(true);
				contractSideWidget.SetRemainingTime(selectedContract.RemainingTimer);
				// The ad skip is offered only while its action limit is not reached and a video is
				// ready to show.
				var advertIsActive = !PlayerService.IsActionLimitReached(LimitedActionType.ContractSkipAd) && AdvertisementService.IsVideoReadyToShow();
				contractSideWidget.UpdateSkipButtons(advertIsActive);
			}
			else
			{
				contractSideWidget.ShouldShowTimerWidget(false);
				contractSideWidget.SetCharacterIcon(selectedContract.CharacterIcon);
				contractSideWidget.SetRewards(selectedContract.XpTotalReward, selectedContract.AXpTotalReward, selectedContract.XpBuffAmount, selectedContract.MpTotalReward, selectedContract.MpBuffAmount, selectedContract.ResourceTotalRewards, selectedContract.ResourceBuffAmounts);
				contractSideWidget.SetRequirements(selectedContract.Requirements);
			}
		}

		void OnSendContract()
		{
			// While the send button is inactive, a tap only shows the delivery-in-progress
			// tooltip.
			if (contractSideWidget.IsSendButtonActive == false)
			{
				TooltipService.DropTooltip(deliveryInProgressText, sendingButtonPosition, FarmSpaceType.Screenspace);
				return;
			}
			
			// SendContract runs only through the checker's success callback.
			var resourceResult = ResourceCheckerService.CheckResourceRequirements(new ResourceRequirementsParameters(currentContract.Requirements, PlayerInventoryService.InventoryProvider).WithSuccessCallback(SendContract));
		}

		void SendContract()
		{
			// Ignores repeated success callbacks until the pending request has finished.
			if (canSend == false)
			{
				return;
			}
			canSend = false;
			FulfillContractServerAction.Send(currentContract.ContractId, currentContract.FarmId, OnSendSuccess, OnSendFailure);
		}

		void OnTrashContract()
		{
			// Only contracts that are not waiting can be dismissed.
			if (currentContract.RemainingTime > 0)
			{
				return;
			}
			DismissContractServerAction.Send(PlayerService.MyPlayerId, currentContract.FarmId, currentContract.ContractId);
			AudioService.PlayInteractionSound(InteractionSoundType.DismissContract);
		}

		void OnSkipDismiss()
		{
			// Only waiting contracts can be skipped.
			if(currentContract.RemainingTime <= 0)
			{
				return;
			}

			// The cost amount is the skipCosts value from the last UpdateCall tick.
			var cost = new costType()
			{
				resourceIdSpecified = true,
				amountSpecified = true,
				resourceId = 2,
				amount = skipCosts
			};

			var resourceResult = ResourceCheckerService.CheckResourceRequirements(new ResourceRequirementsParameters(cost, PlayerInventoryService.InventoryProvider).WithSuccessCallback(SkipDismiss));
		} 
		
		void OnAdSkip()
		{
			AdvertisementService.ShowRewardedVideo(OnAdvertisementSuccessful, OnAdvertisementFailed);
		}

		void OnAdvertisementFailed()
		{
			contractSideWidget.UpdateSkipButtons(AdvertisementService.IsVideoReadyToShow());
		}
		
		void OnAdvertisementSuccessful()
		{
			if(currentContract.RemainingTime <= 0)
			{
				return;
			}
			
			// The ad skip sends a cost of 0. After the server responds, the same contract is
			// selected again so the side widget refreshes.
			SkipDismissContractServerAction.Send(PlayerService.MyPlayerId, currentContract.FarmId, currentContract.ContractId, 0, ()=>
			{
				scrollController.SelectContractItem(currentContract.ContractId);
			});
		}

		void SkipDismiss()
		{
			SkipDismissContractServerAction.Send(PlayerService.MyPlayerId, currentContract.FarmId, currentContract.ContractId, skipCosts, ()=>
			{
				scrollController.SelectContractItem(currentContract.ContractId);
			});
			AudioService.PlayInteractionSound(InteractionSoundType.SpendGold);
		}

		void OnSendSuccess(int farmId)
		{
			canSend = true;
			
			// The farm type comes from the server's farm id and is passed to
			// MarketService.SendContract. The send timer, however, is always refreshed for the
			// main farm.
			var farmType = (FarmsType) farmId;
			
			AudioService.PlayInteractionSound(InteractionSoundType.FulfillContract);
			
			UpdateSendButtonTimer(CategoryToFarmType());

			MarketService.SendContract(farmType);
			
			// A successful fulfil closes the whole dialog.
			CloseDialog();
		}

	   void UpdateSendButtonTimer(FarmsType type)
	   {
		   var sendingTimeStamp = MarketService.GetTimeStamp(type);
		   contractSideWidget.DeactivateSendButtonWithTime(sendingTimeStamp);
	   }

		void OnSendFailure(StatusCode code)
		{
			// Only the send lock is released; the dialog stays as it was.
			canSend = true;
		}
		
		/// <summary>
		/// Returns true when the checker result is null. Otherwise it returns false and, when
		/// asked, opens the insufficient-funds dialog, whose buy action retries SendContract.
		/// </summary>
		bool CheckCosts(ResourceCheckerResult checkerResult, bool shouldShowDialog)
		{
			if (checkerResult != null)
			{
				if (shouldShowDialog)
				{
					UIService.OpenDialog(new OpenDialogVO(ScreenIdentifierType.InsufficientFundsDialogIdentifier, new InsufficientFundsDialogProperties()
					{
						CheckerResult = checkerResult,
						SuccessBuyAction = SendContract
					}, DialogPriority.Foreground));
				}

				return false;
			}

			return true;
		}

		static void CloseDialog()
		{
			UIService.CloseDialog(ScreenIdentifierType.ContractsDialogIdentifier);
		}
		
		public void UpdateCall()
		{
			// Runs only while a waiting contract is selected.
			if (currentContract == null || currentContract.RemainingTime <= 0)
			{
				return;
			}

			deltaTime += Time.deltaTime;
			if (deltaTime > 1)
			{
				// Subtracting 1 instead of resetting keeps the leftover fraction, so ticks stay
				// about one second apart.
				deltaTime -= 1f;
				
				contractSideWidget.UpdateTimer();
				var currentSkipCosts = MarketService.GetSkipCost(currentContract.RemainingTime);
				if (currentSkipCosts != skipCosts)
				{
					skipCosts = currentSkipCosts;
					contractSideWidget.UpdateSkipCost(skipCosts);
				}
			}
		}

		void CheckForDataRefresh()
		{
			// Clearing the selection makes SetupDialog select the first slot.
			currentContract = null;
			
			SetupDialog();
			
			GC.Collect();
		}
	}
}
