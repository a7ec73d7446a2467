/*
 * Tells the server that a building's upgrade is finished and applies the expected result locally
 * before the reply comes. The prediction confirms the upgrade, adds the workers and happiness
 * gained between the two stages, grants the next stage's XP and drops a reward pellet for each. A
 * rollback drops pellets with the negated values that were recorded during prediction. An error or
 * a lost request re-fetches farm and player data from the server, and a successful reply merges
 * any buffs it returns.
 */
using PELSALIA.AoK.Generated.Balancing;
using PELSALIA.AoK.Generated.Protobuf;

using Google.Protobuf;

using System;

namespace PELSALIA.AoK
{
    public class FinishUpgradeServerAction
        : AServerAction<FinishUpgradeRequest, FinishUpgradeResponse>
    {
        /// <summary>
        /// These fields identify the target. Each call works out whether the building is the local
        /// player's by comparing playerId with MyPlayerId.
        /// </summary>
        private readonly long playerId;
        private readonly FarmsType farmType;
        private readonly int buildingId;

        /// <summary>
        /// Written by PredictClient and read by RollbackPrediction. predictedWorkers stays 0 unless
        /// the upgrade adds workers.
        /// </summary>
        private int predictedHappiness;
        private int predictedWorkers;

        public FinishUpgradeServerAction()
        { }
        private FinishUpgradeServerAction(long playerId, FarmsType farmType, int buildingId, Action successCallback)
            : base(successCallback)
        {
            this.playerId = playerId;
            this.farmType = farmType;
            this.buildingId = buildingId;
        }

        public override int CommandId
        {
            get { return (int)ClientMessageType.FINISH_UPGRADE; }
        }

        public override IMessage CreateRequestMessage()
        {
            return new FinishUpgradeRequest
            {
                PlayerId = playerId,
                FarmId = (int)farmType,
                BuildingId = buildingId
            };
        }

        /// <summary>
        /// Both stages are resolved from building.Level before ConfirmUpgrade runs, so they reflect
        /// the level the building had when the action was sent.
        /// </summary>
        protected override void PredictClient()
        {
            var building = BuildingService.GetBuilding(playerId == PlayerService.MyPlayerId, farmType, buildingId);
            // Simulate building data first.
            var buildingBalancingData = BalancingDataService.GetBalancingData<buildingType>(building.XmlId);
            var currentStage = buildingBalancingData.GetStageType(building.Level);
            var nextStage = buildingBalancingData.GetStageType(building.Level + 1);

            BuildingService.ConfirmUpgrade(playerId == PlayerService.MyPlayerId, farmType, buildingId);
            AudioService.PlayInteractionSound(InteractionSoundType.ConfirmConstructionReady);

            // Only a gain is applied and recorded. For example, going from 2 to 5 workers adds 3,
            // while a loss or no change does nothing.
            var workers = nextStage.workers - currentStage.workers;
            if (workers > 0)
            {
                predictedWorkers = workers;
                FarmService.AddWorkers(playerId == PlayerService.MyPlayerId, farmType, predictedWorkers);
                RewardPelletsService.DropPellet("WorkersIcn", predictedWorkers, building);
            }

            // Happiness is applied in either direction and always recorded, so a rollback can
            // reverse its sign.
            predictedHappiness = nextStage.happiness - currentStage.happiness;
            if (predictedHappiness != 0)
            {
                FarmService.UpdateHappiness(playerId == PlayerService.MyPlayerId, farmType, predictedHappiness);

                RewardPelletsService.DropPellet("HappinessPositiveIcn", predictedHappiness, building);
            }

            // The next stage's full XP amount is granted, not a difference between the stages.
            PlayerService.AddMyPlayerXp(nextStage.xp.amount);

            // The building is fetched again after ConfirmUpgrade and given to the pellet.
            RewardPelletsService.DropPellet("XpIcn", nextStage.xp.amount, BuildingService.GetBuilding(playerId == PlayerService.MyPlayerId, farmType, buildingId));
        }

        protected override void RollbackPrediction()
        {
            if (predictedHappiness != 0)
            {
                // The icon follows the sign of the negated value. For example, a predicted +3
                // drops -3 with the negative icon, and a predicted -2 drops +2 with the positive
                // icon.
                RewardPelletsService.DropPellet(-predictedHappiness > 0 ? "HappinessPositiveIcn" : "HappinessNegativeIcn", -predictedHappiness);
            }
            if (predictedWorkers > 0) //Is only positive if the building upgraded gets more workers.
            {
                RewardPelletsService.DropPellet("WorkersIcn", -predictedWorkers);
            }
        }

        protected override void HandleError(FinishUpgradeResponse message, StatusCode statusType)
        {
            FarmInfoServerAction.Send(playerId, farmType);
            PlayerInfoServerAction.Send(playerId);
        }

        protected override void HandleResponse(FinishUpgradeResponse message)
        {
            // Buffs are merged only when the server sent any, and existing buffs are kept.
            if (message.Buff.Count > 0)
            {
                BuffService.UpdateWithServerData(message.Buff, BuffService.UpdateBuffEnum.ShouldKeepOldBuffs);
            }
        }

        public override void HandleLostRequest()
        {
            FarmInfoServerAction.Send(playerId, farmType);

            PlayerInfoServerAction.Send(playerId);
        }

        /// <summary>
        /// Wraps the action in a network request. The constructor is private, so this method is the
        /// way to create the action with its data.
        /// </summary>
        public static void Send(long playerId, FarmsType farmType, int buildingId, Action successCallback = null)
        {
            NetworkService.Request(new FinishUpgradeServerAction(playerId, farmType, buildingId, successCallback), false);
        }
    }
}
