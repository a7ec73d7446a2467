/*
 * Debug console commands that schedule a test local notification with delay 10 and id 1, through
 * the service set up by Notification.Initialize. Register adds every handler on this type. The
 * other two commands build a message, either from a localization key or from a fixed test string,
 * and hand it to ScheduleNotification.
 */
using System;
using Core.Localization;
using Opencoding.CommandHandlerSystem;

namespace PELSALIA.AoK
{
	public static class NotificationCheats
	{
		private enum PredefinedNotification
		{
			Icons = 0,
			Html = 1,
			CSharpCodes = 2,
			JavaCodes = 3,
		}

		static NotificationCheats()
		{
		}

		public static void Register()
		{
			CommandHandlers.RegisterCommandHandlers(typeof(NotificationCheats));
		}

		[CheatCategory(CheatCategory.Tests)]
		[CommandHandler(Description = "Adds a push notification with the message specified")]
		private static void ScheduleNotification(string message, string title = "Test")
		{
			// Needs Notification.Initialize to have set coreNotificationService first.
			Notification.coreNotificationService.ScheduleDelayedLocalNotification(message,
				10, title, 0, 1);
		}

		[CheatCategory(CheatCategory.Tests)]
		[CommandHandler(Description = "Adds a predefined notification")]
		private static void ScheduleLocaNotification(
			[Autocomplete(typeof(NotificationCheats), "AllNotificationTypes")] string localizeType,
			string title = "Test")
		{
			var message = Localize.Text(localizeType);
			ScheduleNotification(message, title);
		}

		[CheatCategory(CheatCategory.Tests)]
		[CommandHandler(Description = "Adds a predefined notification")]
		private static void ScheduleDefinedNotification(
			PredefinedNotification predefinedNotification = PredefinedNotification.Icons)
		{
			string message;
			// Each value picks a fixed test string written in a different escaping form; no title
			// is passed, so the default one applies.
			switch (predefinedNotification)
			{
				case PredefinedNotification.Icons:
					message = "😀😄🤣🤪😍";
					break;
				case PredefinedNotification.Html:
					message = "HTML codes &#x1F600; &#x1F601; &#x1F923; &#x1F61C; &#x1F60D;";
					break;
				case PredefinedNotification.CSharpCodes:
					message = "Extended unicode \U0001F600 \U0001F601 \U0001F923 \U0001F61C \U0001F60D";
					break;
				case PredefinedNotification.JavaCodes:
					message = "As Java code \ud83d\ude00 \ud83d\ude01 \ud83e\udd23 \ud83d\ude1c \ud83d\ude0d;";
					break;
				default:
					// Reached only for a value cast from outside the four defined members.
					throw new ArgumentOutOfRangeException(nameof(predefinedNotification), predefinedNotification, null);
			}
			
			ScheduleNotification(message);
		}
	}
}
