/*
 * Menu path strings; UI and Progress end in a slash so a name can follow, as in "UI/" + "Button".
 */
namespace PELSALIA.AoK
{
	public static class ComponentMenuType
	{
		public const string Utils = "Utils";
		public const string UI = "UI/";
		public const string Progress = "Progress/";
	}
}
