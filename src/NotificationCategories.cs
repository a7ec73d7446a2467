/*
 * Notification categories with fixed ids spaced from 1 to 180; since every value is explicit,
 * adding or reordering members leaves existing ids unchanged.
 */
namespace PELSALIA.AoK
{
	public enum NotificationCategories
	{
		DefaultNotification = 1,
		ProductionReady = 10,
		ConstructionReady = 20,
		UpgradeReady = 30,
		CoopHelpReady = 40,
		WaterTowerReady = 50,
		DogFreeTreat = 60,
		RetentionNotification = 70,
		BalloonReady = 130,
		FacebookPointCooldown = 150,
		OrcHunt = 180,
	}
}
