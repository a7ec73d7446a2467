/*
 * Plain struct of integer grid dimensions: expansion counts and sizes per axis, overall size and
 * origin, all 0 until set.
 */
namespace PELSALIA.AoK
{
	public struct BuildingGroundSetupParams
	{
		public int ExpansionsX;
		public int ExpansionsY;
		
		public int ExpansionsSizeX;
		public int ExpansionsSizeY;
		
		public int SizeX;
		public int SizeY;
		
		public int OriginX;
		public int OriginY;
	}
}
