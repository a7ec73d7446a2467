/*
 * Holds a received ranking with its league, the player's rank and the event type, timestamped for
 * request throttling.
 */
namespace PELSALIA.AoK
{
	using System.Collections.Generic;
	using Generated.Balancing;

	public class LeagueRankingContentProperties
	{
		public List<LeagueRankingVO> Ranking = null;
	
		public float Timestamp = 0;

		public int LeagueId = 0;
	
		public int MyRank = 0;

		public FarmEventsType EventType;

		public float Age 
		{ 
			get {
				// Age is the seconds elapsed since Timestamp, measured against real time since
				// startup.
				return TimeUtil.RealTimeSinceStartup - Timestamp;
			}
		}
	}
}
