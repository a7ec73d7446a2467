/*
 * Holds one ranking row built from a highscore response.
 */
namespace PELSALIA.AoK
{
	public class RankingEntryVO
	{
		public long Id;
		public int Rank;
		public int ProfilePictureId;
		public string Name;
		public int Level;
		public long Experience;
	}
}
