/*
 * Build menu categories; the negative ChooseAutomatically and Current sit apart from the category
 * ids 2, 4 and 10.
 */
namespace PELSALIA.AoK
{
	public enum BuildMenuCategoryType
	{
		ChooseAutomatically = -2,
		Current = -1,
		Buildings = 2,
		Decorations = 4,
		Storage = 10,
	}
}
