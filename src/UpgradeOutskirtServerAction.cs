/*
 * Upgrades one outskirt building by one level, raising the level in OutskirtsModel before the
 * server replies. SetUpRollbackActions prepares a cost rollback from the next stage's buffed
 * costs, which is matched against the cost list in the response. HandleResponse overwrites the
 * level if the server's stage differs, then stores any recipe, XP and modified buff the server
 * reports. A failed request triggers a full outskirt info refresh.
 */
using System.Collections.Generic;
using Core.Localization;
using PELSALIA.AoK.Generated.Balancing;
using PELSALIA.AoK.Generated.Protobuf;
using Google.Protobuf;

namespace PELSALIA.AoK
{
	public class UpgradeOutskirtServerAction : AServerAction<UpgradeOutskirtRequest, UpgradeOutskirtResponse>
	{
		public override int CommandId => 350;

		readonly long playerId;
		readonly OutskirtsType outskirtType;

		UpgradeOutskirtServerAction (OutskirtsType outskirtsType)
		{
			this.outskirtType = outskirtsType;
			this.playerId = PlayerService.MyPlayerId;
		}

		protected override IList<IRollbackServerAction> SetUpRollbackActions ()
		{
			int currentLevel = CurrentOutskirtLevel;
			var balancingData = BalancingDataService.GetBalancingData<outsideBuildingType> ((int)outskirtType);
			// Stages are indexed by level minus one, so indexing with the current level reads the
			// next stage. At level 2, for example, this reads index 2, which is the stage for
			// level 3.
			var stageData = balancingData.outsideBuildingStage[currentLevel];
			// The costs pass through BuffProvider, so active buffs can change the amounts.
			var costs = ResourceChangeVOUtils.ConvertToResources (BuffProvider.GetOutskirtCosts (balancingData.Id,	stageData.cost));
			return new IRollbackServerAction[]
			{
				new CostRollbackAction (costs, message => (message as UpgradeOutskirtResponse)?.Cost)
			};
		}

		/// <summary>
		/// playerId is set from the local player at construction, so this reads the player's own
		/// level.
		/// </summary>
		int CurrentOutskirtLevel => OutskirtsModel.GetLevel (PlayerService.MyPlayerId == playerId, outskirtType);

		protected override void PredictClient ()
		{
			int currentLevel = CurrentOutskirtLevel;
			OutskirtsModel.SetOutskirt (PlayerService.MyPlayerId == playerId, outskirtType, currentLevel + 1);
		}

		protected override void RollbackPrediction ()
		{
			// Steps back one level from whatever level the model holds at rollback time.
			OutskirtsModel.SetOutskirt (PlayerService.MyPlayerId == playerId, outskirtType, CurrentOutskirtLevel - 1);
		}

		public override void HandleLostRequest ()
		{
		}

		public override IMessage CreateRequestMessage ()
		{
			return new UpgradeOutskirtRequest ()
			{
				PlayerId = playerId,
				TypeId = (int)outskirtType,
			};
		}

		protected override void HandleResponse (UpgradeOutskirtResponse message)
		{
			//Update the building production state
			if (OutskirtsModel.GetLevel (PlayerService.MyPlayerId == playerId, (OutskirtsType)message.Upgrade.TypeId) != message.Upgrade.Stage)
			{
				GGLog.LogWarning ($"Upgrade Outskirt [{message.Upgrade.TypeId}] Level Prediction failed: new level client <--> server: {OutskirtsModel.GetLevel (PlayerService.MyPlayerId == playerId, (OutskirtsType)message.Upgrade.TypeId)} <--> {message.Upgrade.Stage}", LogMessageType.Network);
				OutskirtsModel.SetOutskirt (PlayerService.MyPlayerId == playerId, (OutskirtsType)message.Upgrade.TypeId, message.Upgrade.Stage);
			}

			// Recipe and XP are only stored when positive; a zero leaves the current values in
			// place.
			if (message.Upgrade.RecipeId > 0)
			{
				OutskirtsModel.SetOutskirtsProduction (PlayerService.MyPlayerId == playerId, (OutskirtsType)message.Upgrade.TypeId, message.Upgrade.RecipeId);
			}

			if (message.Upgrade.Xp > 0)
			{
				OutskirtsModel.SetOutskirtsXp (PlayerService.MyPlayerId == playerId, (OutskirtsType)message.Upgrade.TypeId, message.Upgrade.Xp);
			}

			if (message.ModifiedBuff != null)
			{
				var buffs = new List<BuffParam> ()
				{
					message.ModifiedBuff
				};
				BuffService.UpdateWithServerData (buffs, BuffService.UpdateBuffEnum.ShouldKeepOldBuffs);
			}

			// Upgrading the ManaWell also applies a nursery patch through OutskirtsService.
			if (outskirtType == OutskirtsType.ManaWell)
			{
				OutskirtsService.ApplyNurseryUpgradePatch ();
			}
		}

		protected override void HandleError (UpgradeOutskirtResponse message, StatusCode statusType)
		{
			OutskirtsInfoServerAction.Send ();
		}

		public static void Send (OutskirtsType outskirtsType)
		{
			NetworkService.Request (new UpgradeOutskirtServerAction (outskirtsType), false);
		}
	}
}
