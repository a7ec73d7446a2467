/*
 * Player settings entries, numbered 0 to 4 in declaration order.
 */
namespace PELSALIA.AoK
{
	public enum GameSettings
	{
		SettingsMusic,
		SettingsInteractionSound,
		SettingsAnimations,
		SettingsNotifactions,
		SettingsCoopInvites
	}
}
