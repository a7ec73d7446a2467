/*
 * Sends a request to finish a building's construction and shows the completed result at once.
 * PredictClient confirms the construction, plays the ready sound, and grants the current stage's
 * workers, happiness and XP with matching pellets. It records workers and happiness so
 * RollbackPrediction can show them negated. A successful response only passes on returned buffs,
 * while errors and lost requests ask the server for fresh farm and player data.
 */
using Google.Protobuf;
using PELSALIA.AoK.Generated.Protobuf;
using PELSALIA.AoK.Generated.Balancing;

namespace PELSALIA.AoK
{
    public class FinishConstructionServerAction : AServerAction<FinishConstructRequest, FinishConstructResponse>
    {
        private readonly long playerId;

        private readonly FarmsType farmType;

        private readonly int buildingId;

        private int predictedHappiness;

        private int predictedWorkers;

        public FinishConstructionServerAction()
        {
        }

        /// <summary>
        /// The success callback is handed to the base class; Send defaults it to null.
        /// </summary>
        private FinishConstructionServerAction(long playerId, FarmsType farmType, int buildingId,
            System.Action successCallback) : base(successCallback)
        {
            this.playerId = playerId;
            this.farmType = farmType;
            this.buildingId = buildingId;
        }

        public override int CommandId => 105;

        public override IMessage CreateRequestMessage() => new FinishConstructRequest
        {
            PlayerId = playerId,
            FarmId = (int) farmType,
            BuildingId = buildingId
        };

        protected override void PredictClient()
        {
            var isMyPlayer = playerId == PlayerService.MyPlayerId;
            BuildingService.ConfirmConstruction(isMyPlayer, farmType, buildingId);

            AudioService.PlayInteractionSound(InteractionSoundType.ConfirmConstructionReady);

            // Looked up after ConfirmConstruction, so the stage comes from the building's Level at
            // that point.
            var buildingData = BuildingService.GetBuilding(isMyPlayer, farmType, buildingId);
            var buildingType = BalancingDataService.GetBalancingData<buildingType>(buildingData.XmlId);
            var stageType = buildingType.GetStageType(buildingData.Level);
            // Workers are predicted only for stages that add them; a stage with 0 or negative
            // workers leaves predictedWorkers at 0.
            if (stageType.workers > 0)
            {
                predictedWorkers = stageType.workers;
                if (predictedWorkers > 0)
                {
                    FarmService.AddWorkers(isMyPlayer, farmType, predictedWorkers);
                }
                else
                {
                    FarmService.UseWorkers(isMyPlayer, farmType, predictedWorkers);
                }

                RewardPelletsService.DropPellet("WorkersIcn", predictedWorkers, buildingData);
            }

            if (stageType.happiness != 0)
            {
                predictedHappiness = stageType.happiness;
                RewardPelletsService.DropPellet("HappinessPositiveIcn", predictedHappiness, buildingData);
                FarmService.UpdateHappiness(isMyPlayer, farmType, predictedHappiness);
            }

            // XP always goes to the local player through AddMyPlayerXp, whatever playerId holds,
            // and it is not recorded for rollback.
            PlayerService.AddMyPlayerXp(stageType.xp.amount);
            RewardPelletsService.DropPellet("XpIcn", stageType.xp.amount, buildingData);
        }

        /// <summary>
        /// Only drops pellets with negated amounts, for example predictedHappiness 2 shows -2 with
        /// the negative icon; it makes no FarmService or PlayerService calls.
        /// </summary>
        protected override void RollbackPrediction()
        {
            if (predictedHappiness != 0)
            {
                RewardPelletsService.DropPellet(-predictedHappiness > 0 ? "HappinessPositiveIcn" : "HappinessNegativeIcn", -predictedHappiness);
            }

            if (predictedWorkers > 0)
            {
                RewardPelletsService.DropPellet("WorkersIcn", -predictedWorkers);
            }
        }

        protected override void HandleError(FinishConstructResponse message, StatusCode statusType)
        {
            FarmInfoServerAction.Send(playerId, farmType);
            PlayerInfoServerAction.Send(playerId);
        }

        protected override void HandleResponse(FinishConstructResponse message)
        {
            if (message.Buff.Count > 0)
            {
                // Runs only when the server returns at least one buff, passing them with the
                // ShouldKeepOldBuffs option.
                BuffService.UpdateWithServerData(message.Buff,
                    BuffService.UpdateBuffEnum.ShouldKeepOldBuffs);
            }
        }

        public override void HandleLostRequest()
        {
            FarmInfoServerAction.Send(playerId, farmType);
            PlayerInfoServerAction.Send(playerId);
        }

        public static void Send(long playerId, FarmsType farmType, int buildingId,
            System.Action successCallback = null)
        {
            NetworkService.Request(new FinishConstructionServerAction(playerId, farmType, buildingId, successCallback));
        }
    }
}
