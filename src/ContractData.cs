/*
 * Holds one contract as immutable values: its ids, remaining time, costs and reward points. The
 * constructor takes farmId second, before characterId.
 */
using PELSALIA.AoK.Generated.Balancing;

namespace PELSALIA.AoK
{
	public class ContractData
	{
		public ContractData(int id, int farmId, int characterId, int rewardId, ProgressTime remainingTime, costType[] contractCosts, int rewardPoints)
		{
			Id = id;
			FarmId = farmId;
			CharacterId = characterId;
			RewardId = rewardId;
			RemainingTime = remainingTime;
			ContractCosts = contractCosts;
			RewardPoints = rewardPoints;
		}

		public int Id { get; }

		public int CharacterId { get; }

		public int RewardId { get; }

		public ProgressTime RemainingTime { get; }

		public costType[] ContractCosts { get; }

		public int RewardPoints { get; }

		public int FarmId { get; }
	}
}
