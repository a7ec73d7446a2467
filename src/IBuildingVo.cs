/*
 * Read-only building data: level, name, LocaKey, XP, construction time, workers, happiness and
 * storage capacity.
 */
namespace PELSALIA.AoK
{
	public interface IBuildingVO
	{ 
		int Level { get; }
		string Name { get; }
		string LocaKey { get; }
		int Xp { get; }
		int ConstructionTime { get; }
		int Workers { get; }
		int Happiness { get; }
		int StorageCapacity { get; }
	}
}
