/*
 * Holds one outskirt building's state as passed with outskirt events: type, XP, level, recipe and
 * buff, tagged with the side that owns it and no farm type.
 */
using PELSALIA.AoK.Generated.Balancing;

namespace PELSALIA.AoK
{
	public class OutskirtData : BasicData
	{
		public OutskirtsType OutskirtsType;
		public long OutskirtsXp;
		public int OutskirtsLevel;
		public int OutskirtRecipe;
		public BuffsType BuffType;

		public OutskirtData (bool isMyPlayer) : base (isMyPlayer, FarmsType.None)
		{
		}
	}
}
