/*
 * Farm event contracts: IFarmEventTime gives the time until start and the remaining running time.
 * IFarmEventData adds id, name, type, required level and difficulty level.
 */
using PELSALIA.AoK.Generated.Balancing;

namespace PELSALIA.AoK
{
	public interface IFarmEventTime
	{
		ProgressTime TimeUntilStart { get; }
		ProgressTime RemainingRunningTime { get; }
	}

	public interface IFarmEventData : IFarmEventTime
	{
		int Id { get; }
		string Name { get; }
		FarmEventsType Type { get; }
		int RequiredLevel { get; }
		difficultyLevelType Level { get; }
	}

}
