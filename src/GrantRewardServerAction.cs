/*
 * Server action for command 0x154 that sends an empty grant-reward request and applies the
 * response on the client. The response's source picks the path. Purchase offers refresh shift
 * level info and re-request offer characteristics if the level changed. Packages and bonuses may
 * open a doghouse or mystery chest dialog. Hydra and balloon rewards go into the inventory and
 * drop as reward pellets. ParseRewards turns each item list into GrantRewardVO entries, sets
 * sprite names, collects them and applies them to inventory, building storage or packages. On
 * error the inventory is requested again.
 */
using PELSALIA.AoK.Generated;
using System;
using System.Collections.Generic;
using Core;
using PELSALIA.AoK.Generated.Balancing;
using PELSALIA.AoK.Generated.Protobuf;
using Google.Protobuf;

namespace PELSALIA.AoK
{
	public class GrantRewardServerAction : AServerAction<GrantRewardRequest, GrantRewardResponse>
	{
		public override int CommandId { get { return (0x154); } }

		/// <summary>
		/// No prediction is made, so RollbackPrediction has nothing to undo.
		/// </summary>
		protected override void PredictClient()
		{
		}

		protected override void RollbackPrediction()
		{
		}

		public override void HandleLostRequest()
		{
		}

		public override IMessage CreateRequestMessage()
		{
			var message = new GrantRewardRequest();

			return message;
		}

		protected override void HandleResponse(GrantRewardResponse message)
		{
			// Sources not listed here fall through with no effect on the client.
			switch (message.SourceId)
			{
				case RewardSource.PurchaseOffer:
					HandlePurchaseOfferSource();
					break;
				case RewardSource.Package:
					HandlePackageSource(message);
					break;
				case RewardSource.Hydra:
				case RewardSource.Balloon:
					HandleGenericRewards(message);
					break;
				case RewardSource.Bonus:
					HandleBonusSource(message);
					break;
			}
		}

		private static void HandleGenericRewards(GrantRewardResponse message)
		{
			var rewards = new List<GrantRewardVO>();
			ParseRewards(message.BuildingRewards, rewards, GetBuildingSpriteName, InventoryMode.Building);
			ParseRewards(message.ConvertedSnippetsFromProfilePicture, rewards, GetResourceSpriteName, InventoryMode.Resource);
			// Package rewards only go into the package store and show no pellet, so no collection
			// or sprite function is passed.
			ParseRewards(message.PackageRewards, null, null, InventoryMode.Packages);
			ParseRewards(message.ProfilePictureRewards, rewards, GetProfilePictureSpriteName, InventoryMode.ProfilePicture);
			ParseRewards(message.ResourceRewards, rewards, GetResourceSpriteName, InventoryMode.Resource);

			foreach (var reward in rewards)
			{
				// Each collected reward drops one pellet showing its sprite and amount.
				RewardPelletsService.DropPellet(reward.PicName, reward.Amount, (string)null);
			}
		}

		private static void HandlePurchaseOfferSource()
		{
			// The level is captured before the refresh, so the callback can tell whether it
			// changed.
			var usedShiftLevel = FarmPaymentService.ShiftLevel;

			ShiftLevelInfoServerCommand.Send(() => OnShiftLevelInfoUpdated(usedShiftLevel));
		}

		private static void OnShiftLevelInfoUpdated(int usedShiftLevel)
		{
			// Offer characteristics are re-requested only when the refreshed shift level differs
			// from the captured one.
			if (FarmPaymentService.ShiftLevel != usedShiftLevel)
			{
				OfferCharacteristicsServerAction.Send(PlayerService.MyPlayerId);
			}
		}

		private static void HandleBonusSource(GrantRewardResponse message)
		{
			// Among bonus rewards, only package 34 opens the doghouse dialog; other bonus packages
			// do nothing here.
			if (message.PackageId == 34)
			{
				Dog(message, true);
			}
		}

		private static void HandlePackageSource(GrantRewardResponse message)
		{
			// Packages 34 and 50 open the doghouse dialog, any other positive id takes the mystery
			// chest path, and zero or negative ids do nothing.
			if (message.PackageId == 34|| message.PackageId==50)
			{
				Dog(message);
			}else if(message.PackageId>0)
			{
				MysteryChest(message);
			}
		}

		private static void Dog(GrantRewardResponse message,bool isBonus=false)
		{
			var resources = new List<KeyValuePair<int, long>>(message.ResourceRewards.Count);

			if (message.ResourceRewards != null && message.ResourceRewards.Count > 0)
			{
				// Resources reach the dialog as type id and amount pairs. Unlike ParseRewards,
				// this path does not touch the inventory.
				for (var i = 0; i < message.ResourceRewards.Count; i++)
				{
					ItemParam resource = message.ResourceRewards[i];
					resources.Add(new KeyValuePair<int, long>(resource.TypeId, resource.Amount));
				}
			}

			var properties = new DoghouseRewardDialogProperties
			{
				rewardList = resources,
				PackageId = message.PackageId,
				isBonusReward = isBonus
			};
			
			var dialogVo = new OpenDialogVO(ScreenIdentifierType.DogRewardDialogIdentifier, properties, DialogPriority.Foreground);
	        UIService.OpenDialog(dialogVo);
		}

		private static void MysteryChest(GrantRewardResponse message)
		{

			var data = BalancingDataService.GetBalancingData<packageType>(message.PackageId);

			// A package with no random reward pool shows no dialog, and because parsing comes
			// later, the inventory is also left unchanged.
			if (data.randomPoolReward == null || data.randomPoolReward.Length==0)
			{
				return;
			}
			
			var rewards = new List<GrantRewardVO>();
			var dupePictures= new List<GrantRewardVO>();


			// Duplicated profile pictures use Skip, so they are only listed as converted rewards.
			// The snippets they became are added to resources but are not listed.
			ParseRewards(message.DuplicatedProfilePictureRewards, dupePictures, GetProfilePictureSpriteName,InventoryMode.Skip);
			ParseRewards(message.ConvertedSnippetsFromProfilePicture, null, GetResourceSpriteName,InventoryMode.Resource);
			ParseRewards(message.ProfilePictureRewards, rewards, GetProfilePictureSpriteName, InventoryMode.ProfilePicture);
			ParseRewards(message.ResourceRewards, rewards, GetResourceSpriteName, InventoryMode.Resource);
			
			var properties = new MysteryChestRewardProperties
			{
				Rewards = rewards,
				ConvertedRewards=dupePictures,
				PackageId = message.PackageId,
				PackageAmount = message.PackageAmount
			};
			
			var dialogVo = new OpenDialogVO(ScreenIdentifierType.MysteryChestRewardDialogIdentifier, properties, DialogPriority.Foreground);
	        UIService.OpenDialog(dialogVo);
		}

		/// <summary>
		/// The values are distinct bits, but ParseRewards compares the mode against single cases,
		/// so each call applies exactly one mode.
		/// </summary>
		private enum InventoryMode
		{
			Skip        = 1 << 0,
			Resource    = 1 << 1,
			ProfilePicture = 1 << 2,
			Building    = 1 << 3,
			Packages    = 1 << 4
		}

		/// <summary>
		/// For each item, builds a GrantRewardVO, sets its sprite name when a converter is given,
		/// and adds it to the collection when one is given. It then applies the item according to
		/// the mode. A null or empty list does nothing.
		/// </summary>
		private static void ParseRewards(IReadOnlyList<ItemParam> itemParams, ICollection<GrantRewardVO> rewardCollection, Func<GrantRewardVO, string> picNameConvertFunc, InventoryMode inventoryAddingMode)
		{
			if (itemParams == null || itemParams.Count == 0)
			{
				return;
			}

			for (var i = 0; i < itemParams.Count; i++)
			{
				var itemParam = itemParams[i];
				var rewardVO = new GrantRewardVO
				{
					TypeId = itemParam.TypeId,
					Amount = itemParam.Amount,
					StageId = itemParam.StageId
				};

				if (picNameConvertFunc != null)
				{
					rewardVO.PicName = picNameConvertFunc(rewardVO);
				}

				if (rewardCollection != null)
				{
					rewardCollection.Add(rewardVO);
				}
				
				switch (inventoryAddingMode)
				{
					case InventoryMode.Resource:
						// An amount of zero or above increases the resource; a negative amount is
						// passed to DecreaseValue unchanged.
						if (rewardVO.Amount >= 0)
						{
							PlayerInventoryService.IncreaseValue((ResourcesType)rewardVO.TypeId, rewardVO.Amount);
						}
						else
						{
							PlayerInventoryService.DecreaseValue((ResourcesType)rewardVO.TypeId,rewardVO.Amount);
						}
						break;
					case InventoryMode.ProfilePicture:
						PlayerInventoryService.SetProfilePicture(new ProfilePictureAmountVO(rewardVO.TypeId, rewardVO.Amount));
						break;
					case InventoryMode.Building:
						BuildingStorageService.AddBuildingToStorage(rewardVO.TypeId, rewardVO.StageId, rewardVO.Amount);
						break;
					case InventoryMode.Packages:
						// Package types missing from balancing data are skipped, and the long
						// amount is cast to int for AddPackage.
						var packageData = BalancingDataService.GetBalancingData<packageType>(rewardVO.TypeId);

						if (packageData != null)
						{
							PackageService.AddPackage(packageData, (int) rewardVO.Amount);
						}
						break;
				}
			}
		}

		private static string GetResourceSpriteName(GrantRewardVO reward)
		{
			return ((ResourcesType)reward.TypeId).GetSpriteName();
		}

		private static string GetBuildingSpriteName(GrantRewardVO reward)
		{
			return Configurations.FarmAssetConfiguration.GetBuildingPreviewSprite(reward.TypeId, reward.StageId);
		}

		private static string GetProfilePictureSpriteName(GrantRewardVO reward)
		{
			return PlayerInventoryService.GetProfilePictureAssetName(reward.TypeId);
		}

		protected override void HandleError(GrantRewardResponse message, StatusCode statusType)
		{
			// Any error triggers a fresh inventory request, so the local inventory can be brought
			// back in line with the server's.
			InventoryInfoServerAction.Send(PlayerService.MyPlayerId);
		}
	}
}
