/*
 * Sends a produce-and-collect request for an outskirt recipe and applies its outcome on the client
 * before the server answers. PredictClient reads the recipe's costs and products from balancing
 * data, drops reward pellets and adjusts the inventory. RollbackPrediction reverses exactly those
 * amounts. When the response arrives, HandleResponse compares each server amount with the
 * prediction and applies only the difference, then records production and grants player XP. Errors
 * and lost requests both trigger a full outskirt info refresh.
 */
using System;
using System.Collections.Generic;
using PELSALIA.AoK.Generated.Balancing;
using PELSALIA.AoK.Generated.Protobuf;
using Google.Protobuf;

namespace PELSALIA.AoK
{
	public class OutskirtProduceAndCollectServerAction : AServerAction<ProduceAndCollectOutskirtRequest, ProduceAndCollectOutskirtResponse>
	{
		public override int CommandId { get; } = 355;

		readonly OutskirtsType outskirtType;
		readonly int recipeId;
		readonly string screenId;
		/// <summary>
		/// Filled by HandleDefault and read by RollbackPrediction and HandleResponse, so the
		/// prediction has to run before either of them.
		/// </summary>
		ResourceChangeVO[] predictionCosts;
		ResourceChangeVO[] predictionRewards;

		OutskirtProduceAndCollectServerAction (OutskirtsType outskirtType, int recipeId, string screenId, System.Action successCallback, System.Action<StatusCode> failureCallback): base (successCallback, failureCallback)
		{
			this.outskirtType = outskirtType;
			this.recipeId = recipeId;
			this.screenId = screenId;
		}

		protected override void PredictClient ()
		{
			HandleDefault ();
		}

		void HandleDefault ()
		{
			recipeType recipeData = BalancingDataService.GetBalancingData<recipeType> (recipeId);

			int costCount = recipeData.cost.Length;
			predictionCosts = new ResourceChangeVO[costCount];
			for (int i = 0; i < costCount; i++)
			{
				costType recipeCost = recipeData.cost[i];
				predictionCosts[i] = new ResourceChangeVO ((ResourcesType)recipeCost.resourceId, recipeCost.amount);
			}

			int rewardCount = recipeData.product.Length;
			predictionRewards = new ResourceChangeVO[rewardCount];
			for (int i = 0; i < rewardCount; i++)
			{
				productType reward = recipeData.product[i];

				ResourcesType resourcesType = (ResourcesType)reward.resourceId;
				string spriteName = resourcesType.GetSpriteName ();
				predictionRewards[i] = new ResourceChangeVO (resourcesType, reward.amount);
				// Pellets are dropped for each reward during prediction, so they are shown even if
				// the server later rejects the action.
				RewardPelletsService.DropPellet (spriteName, reward.amount, screenId, false, false);
			}

			// Rewards are added before costs are taken.
			PlayerInventoryService.IncreaseValueRange (predictionRewards);
			PlayerInventoryService.DecreaseValueRange (predictionCosts);
		}

		protected override void RollbackPrediction ()
		{
			// Applies the opposite of each predicted change: costs are given back and rewards are
			// removed.
			PlayerInventoryService.IncreaseValueRange (predictionCosts);
			PlayerInventoryService.DecreaseValueRange (predictionRewards);
		}

		public override void HandleLostRequest ()
		{
			OutskirtsInfoServerAction.Send ();
			// Fresh outskirt state is requested first, then the caller is told that the action
			// failed.
			FailureCallback.Dispatch (StatusCode.InvalidAction);
		}

		public override IMessage CreateRequestMessage ()
		{
			return new ProduceAndCollectOutskirtRequest ()
			{
				PlayerId = PlayerService.MyPlayerId,
				TypeId = (int)outskirtType,
				RecipeId = recipeId
			};
		}

		protected override void HandleResponse (ProduceAndCollectOutskirtResponse message)
		{
			//Verify all the prediction data as it was before.
			//The rewards and costs were just predicted client-side.
			for (int i = 0; i < message.Cost.Count; i++)
			{
				ItemParam resource = message.Cost[i];
				ResourcesType type = (ResourcesType)resource.TypeId;
				if (!VerifyPrediction (predictionCosts, type, resource.Amount, out long difference))
				{
					if (difference > 0)
					{
						PlayerInventoryService.DecreaseValue (type, difference);
					}
					else if (difference < 0)
					{
						PlayerInventoryService.IncreaseValue (type, difference);
					}
				}
			}

			// For products, a positive difference means the server granted more than was
			// predicted, so the extra amount is added.
			for (int i = 0; i < message.Product.Count; i++)
			{
				ItemParam resource = message.Product[i];
				ResourcesType type = (ResourcesType)resource.TypeId;
				if (!VerifyPrediction (predictionRewards, type, resource.Amount, out long difference))
				{
					if (difference > 0)
					{
						PlayerInventoryService.IncreaseValue (type, (long)difference);
					}
					else if (difference < 0)
					{
						PlayerInventoryService.DecreaseValue (type, difference);
					}
				}
			}

			//Update the building production state
			OutskirtsModel.SetOutskirtsProduction (true, (OutskirtsType)message.Outskirt.TypeId, message.Outskirt.RecipeId);
			// XP is not predicted, so it is granted and shown only once the response arrives.
			PlayerService.AddMyPlayerXp (message.PlayerXp, null);
			RewardPelletsService.DropPellet ("XpIcn", message.PlayerXp, screenId, false, false);
		}

		protected override void HandleError (ProduceAndCollectOutskirtResponse message, StatusCode staktusType)
		{
			OutskirtsInfoServerAction.Send ();
		}

		public static void Send (OutskirtsType outskirtsType, int recipeId, string screenId = null, System.Action successCallback = null, System.Action<StatusCode> failureCallback = null)
		{
			NetworkService.Request (new OutskirtProduceAndCollectServerAction (outskirtsType, recipeId, screenId, successCallback, failureCallback), false);
		}

		/// <summary>
		/// Returns true with a difference of 0 when the type is not among the predictions or every
		/// matching entry equals the amount. On the first mismatch it logs a warning, sets the
		/// difference to the server amount minus the predicted amount, and returns false.
		/// </summary>
		static bool VerifyPrediction (IReadOnlyList<ResourceChangeVO> predictions, ResourcesType resourceType, long amount, out long difference)
		{
			for (int i = 0, count = predictions.Count; i < count; i++)
			{
				ResourceChangeVO prediction = predictions[i];
				if (prediction.ResourceType == resourceType)
				{
					difference = amount - prediction.Amount;
					if (difference != 0)
					{
						GGLog.LogWarning ($"Start Production Server Action has mismatch between server and predicted value! [{resourceType}] {amount} <--> {prediction.Amount}", LogMessageType.Network);
						return false;
					}
				}
			}

			difference = 0;
			return true;
		}
	}
}
