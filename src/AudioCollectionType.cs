/*
 * String keys for four audio collections; each value is the same text as its field name.
 */
namespace PELSALIA.AoK
{
	public static class AudioCollectionType
	{
		public const string InteractionSoundsConfiguration = "InteractionSoundsConfiguration";
		public const string MainMusicCollection = "MainMusicCollection";
		public const string BattleIntroMusicCollection = "BattleIntroMusicCollection";
		public const string ExplorationMapMusicCollection = "ExplorationMapMusicCollection";
	}
}
