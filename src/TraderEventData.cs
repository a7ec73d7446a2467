/*
 * Holds one trader event: identity, difficulty, timers, and the package list that
 * TraderEventService.SetTraderInfo fills in later.
 */
namespace PELSALIA.AoK
{
	using System.Collections.Generic;
	using Generated.Balancing;

	public class TraderEventData : IFarmEventData, IFarmEventTime
	{
		public int Id { get; set; }
		
		public string Name { get; set; }
		
		public FarmEventsType Type { get; set; }
		
		public int RequiredLevel { get; set; }
		
		public ProgressTime TimeUntilStart { get; set; }
		
		public ProgressTime RemainingRunningTime { get; set; }
		
		public difficultyLevelType Level { get; set; }
		
		public IList<TraderEventPackage> Packages { get; set; }

		/// <summary>
		/// Reads RemainingTime from both timers, so both must be set before this is called.
		/// </summary>
		public override string ToString()
		{
			return string.Format("Id={0}, Type={1}, TimeUntilStart={2}, RemainingTime={3},",
				this.Id, this.Type, this.TimeUntilStart.RemainingTime, this.RemainingRunningTime.RemainingTime);
		}
	}
}
