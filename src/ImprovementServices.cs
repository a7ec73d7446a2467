/*
 * Carries a client-side prediction of worker use for a server action. ApplyPrediction takes
 * workers from a farm and shows a pellet, and RollbackPrediction gives them back with the opposite
 * sign. The server response changes nothing. A shared empty read-only list serves actions with no
 * rollback steps.
 */
using System.Collections.Generic;
using PELSALIA.AoK.Generated.Balancing;
using PELSALIA.AoK.Generated.Protobuf;
using Google.Protobuf;
using UnityEngine;

namespace PELSALIA.AoK
{
	public class UseWorkerRollbackAction : IRollbackServerAction
	{
		private readonly int predictedWorkersToUse;
		private readonly long playerId;
		private readonly FarmsType farmType;

		public UseWorkerRollbackAction(int predictedWorkersToUse, long playerId, FarmsType farmType, ApplyPredictionMethod applyPredictionMethod)
		{
			// With ApplyOnlyWhenConsumingWorkers a negative count, meaning workers are freed,
			// becomes 0, so neither apply nor rollback does anything; AlwaysApply keeps the sign.
			if (applyPredictionMethod == ApplyPredictionMethod.ApplyOnlyWhenConsumingWorkers && predictedWorkersToUse < 0)
			{
				this.predictedWorkersToUse = 0;
			}
			else
			{
				this.predictedWorkersToUse = predictedWorkersToUse;
			}

			this.playerId = playerId;
			this.farmType = farmType;
		}

		public enum ApplyPredictionMethod
		{
			ApplyOnlyWhenConsumingWorkers = 0,	// Use when the action only consumes workers.
			AlwaysApply = 1						// Use when the action can also free workers.
		}

		public void ApplyPrediction()
		{
			if (predictedWorkersToUse != 0)
			{
				// Example: 3 workers uses 3 and drops a pellet of -3; rollback then uses -3 and
				// drops +3, which restores the count.
				FarmService.UseWorkers(PlayerService.MyPlayerId == playerId, farmType, predictedWorkersToUse);
				RewardPelletsService.DropPellet("WorkersIcn", -predictedWorkersToUse);
			}
		}

		public void RollbackPrediction()
		{
			if (predictedWorkersToUse != 0)
			{
				FarmService.UseWorkers(PlayerService.MyPlayerId == playerId, farmType, -predictedWorkersToUse);
				RewardPelletsService.DropPellet("WorkersIcn", predictedWorkersToUse);
			}
		}

		public void OnHandleServerResponse(IMessage message)
		{
		}
	}

	public static class ServerActionUtils
	{
		public static readonly IList<IRollbackServerAction> EmptyRollbackServerActions =
			new System.Collections.ObjectModel.ReadOnlyCollection<IRollbackServerAction>(new List<IRollbackServerAction>(0));
	}
}
