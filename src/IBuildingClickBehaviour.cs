/*
 * Strategy for handling a tap or a long tap on a building component.
 */
namespace PELSALIA.AoK
{
	public interface IBuildingClickBehaviour
	{
		void ExecuteTap(IsoBuildingComponent clickedBuilding);
		void ExecuteLongTap(IsoBuildingComponent clickedBuilding);
	}
}
