/*
 * Sends the nursery produce-and-collect action. On InvalidProductionState it refreshes the
 * outskirts info, and it calls completeCallback on that error path as well.
 */
using PELSALIA.AoK.Generated.Balancing;
using PELSALIA.AoK.Generated.Protobuf;

namespace PELSALIA.AoK
{
	public static class NurseryService
	{
		public static void StartProduction(int recipeId, System.Action completeCallback, string screenId = "")
		{
			OutskirtProduceAndCollectServerAction.Send(OutskirtsType.Nursery, recipeId, screenId, completeCallback, statusCode =>
			{
				if (statusCode == StatusCode.InvalidProductionState)
				{
					OutskirtsInfoServerAction.Send();
				}
				
				completeCallback.Dispatch();
			});
		}
	}
}
