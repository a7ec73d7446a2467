/*
 * Holds three scripting define symbol names as plain strings.
 */
namespace PELSALIA.AoK
{
	public static class BuildScriptDefinesConstants
	{
		public const string kScriptDefineProfile = "PROFILE";
		public const string kScriptDefineTouchConsolePro = "TOUCH_CONSOLE_PRO";
		public const string kScriptDefineDevelop = "DEVELOP";
	}
}
