/*
 * Requests the full outskirt state for the local player and writes it into OutskirtsModel and the
 * related services. Each returned outskirt is routed by its type id to a handler that stores its
 * stage and, depending on the type, also its XP, production recipe, library books, market
 * improvements or dog treat counter. The request also asks for happiness machine data and is
 * resent on reconnect. It predicts nothing, so there is nothing to roll back. Other server actions
 * send it to resynchronise after errors or lost requests.
 */
using PELSALIA.AoK.Generated.Balancing;
using PELSALIA.AoK.Generated.Protobuf;
using Google.Protobuf;

namespace PELSALIA.AoK
{
	public class OutskirtsInfoServerAction : AServerAction<OutskirtsInfoRequest, OutskirtsInfoResponse>
	{
		public override int CommandId => 59;

		readonly long playerId;

		OutskirtsInfoServerAction ()
		{
			playerId = PlayerService.MyPlayerId;
			RetryOnReconnect = true;
		}

		protected override void PredictClient ()
		{
		}

		protected override void RollbackPrediction ()
		{
		}

		public override void HandleLostRequest ()
		{
		}

		public override IMessage CreateRequestMessage ()
		{
			return new OutskirtsInfoRequest ()
			{
				PlayerId = playerId,
				IncludeHappinessMachine = true
			};
		}

		protected override void HandleResponse (OutskirtsInfoResponse message)
		{
			// The response's player id is compared with the local player's id to decide which side
			// of the model is written.
			bool isMyPlayer = message.PlayerId == PlayerService.MyPlayerId;
			for (int i = 0; i < message.Outskirt.Count; i++)
			{
				OutskirtParam p = message.Outskirt[i];
				switch (p.TypeId)
				{
					case 1:
						HandleLibrary (isMyPlayer, p);
						break;

					case 2:
						HandleMarket (isMyPlayer, p);
						break;

					case 3:
						HandleWatertower (isMyPlayer, p);
						break;

					case 4:
						HandleNursery (isMyPlayer, p);
						break;

					case 5:
						HandleDoghouse (isMyPlayer, p);
						break;
					
					// This id is stored as HiddenStash instead of being cast from the id as the
					// other handlers do.
					case 16:
						HandleExternalBarn (isMyPlayer, p);
						break;

					// These ids share one handler, which stores the stage and sets production to
					// -1.
					case 12:
					case 13:
					case 15:
						FarmMachines(isMyPlayer, p);
						break;
					// Unknown ids are logged and skipped, and the rest of the list is still
					// processed.
					default:
						GGLog.LogWarning ($"We got an Outskirt we're not familiar with! Type: {p.TypeId}", LogMessageType.Building);
						break;
				}
			}
		}

		static void HandleExternalBarn (bool isMyPlayer, OutskirtParam outskirtParam)
		{
			OutskirtsModel.SetOutskirt (isMyPlayer, OutskirtsType.HiddenStash, outskirtParam.Stage);	
		}
		
		static void HandleLibrary (bool isMyPlayer, OutskirtParam outskirtParam)
		{
			OutskirtsModel.SetOutskirt (isMyPlayer, (OutskirtsType)outskirtParam.TypeId, outskirtParam.Stage);
			// The books are cleared and rebuilt from the response. Only the last AddBook call
			// passes true as its final argument, and an empty list leaves the library cleared.
			LibraryService.ClearBooks (false);
			for (int i = 0; i < outskirtParam.Improvement.Count; i++)
			{
				var improvement = outskirtParam.Improvement[i];
				LibraryService.AddBook (improvement.ImprovementId, improvement.Level, i == outskirtParam.Improvement.Count - 1);
			}
		}

		static void HandleMarket (bool isMyPlayer, OutskirtParam outskirtParam)
		{
			OutskirtsModel.SetOutskirt (isMyPlayer, (OutskirtsType)outskirtParam.TypeId, outskirtParam.Stage);
			OutskirtsModel.SetOutskirtsXp (isMyPlayer, (OutskirtsType)outskirtParam.TypeId, outskirtParam.Xp);

			// Follows the same clear-and-rebuild pattern as the library, with improvements in
			// place of books.
			MarketService.ClearImprovements (false);
			for (int i = 0; i < outskirtParam.Improvement.Count; i++)
			{
				var improvement = outskirtParam.Improvement[i];
				MarketService.AddImprovement (improvement.ImprovementId, improvement.Level, i == outskirtParam.Improvement.Count - 1);
			}
		}

		static void HandleWatertower(bool isMyPlayer, OutskirtParam outskirtParam)
		{
			OutskirtsModel.SetOutskirt(isMyPlayer, (OutskirtsType)outskirtParam.TypeId, outskirtParam.Stage);
			OutskirtsModel.SetOutskirtsProduction(isMyPlayer, (OutskirtsType)outskirtParam.TypeId, outskirtParam.RecipeId);
		}

		static void HandleNursery(bool isMyPlayer, OutskirtParam outskirtParam)
		{
			OutskirtsModel.SetOutskirt(isMyPlayer, (OutskirtsType)outskirtParam.TypeId, outskirtParam.Stage);
			OutskirtsModel.SetOutskirtsProduction(isMyPlayer, (OutskirtsType)outskirtParam.TypeId, outskirtParam.RecipeId);
		}

		static void HandleDoghouse(bool isMyPlayer, OutskirtParam outskirtParam)
		{
			OutskirtsModel.SetOutskirt(isMyPlayer, (OutskirtsType)outskirtParam.TypeId, outskirtParam.Stage);
			// The doghouse's production is set to -1, and its treat counter is taken from the
			// response amount.
			OutskirtsModel.SetOutskirtsProduction(isMyPlayer, (OutskirtsType)outskirtParam.TypeId, -1);
			DogService.SetDogTreatCounter(outskirtParam.Amount);
		}

		static void FarmMachines (bool isMyPlayer, OutskirtParam param)
		{
			if(param == null)
			{
				return;
			}

			OutskirtsType type = (OutskirtsType)param.TypeId;
			OutskirtsModel.SetOutskirt (isMyPlayer, type, param.Stage);
			OutskirtsModel.SetOutskirtsProduction(isMyPlayer, type, -1);
		}

		protected override void HandleError (OutskirtsInfoResponse message, StatusCode statusType)
		{
		}

		public static void Send ()
		{
			NetworkService.Request (new OutskirtsInfoServerAction (), false);
		}
	}
}
