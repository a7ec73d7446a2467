using Core.Commons.Modularity;

namespace Core.PushNotifications
{
    public interface INotificationService
    {
        void Enable();

        /// <summary>
        /// Schedules a local notification delaySeconds from now; a notification with the same id
        /// is replaced.
        /// </summary>
        void ScheduleDelayedLocalNotification(string message, long delaySeconds, string title, int badgeNumber, int id);

        void CancelLocalNotification(int id);
    }

    /// <summary>
    /// Registers INotificationService. There is no device notification center here, so
    /// notifications are logged when scheduled and then dropped.
    /// </summary>
    public sealed class CoreNotificationsModule : IModule
    {
        public void Initialize(IModuleManager moduleManager)
        {
            moduleManager.RegisterService<INotificationService>(new NotificationService());
        }

        private sealed class NotificationService : INotificationService
        {
            public void Enable()
            {
            }

            public void ScheduleDelayedLocalNotification(string message, long delaySeconds, string title, int badgeNumber, int id)
            {
                UnityEngine.Debug.Log($"Local notification {id} in {delaySeconds} s: {title}: {message}");
            }

            public void CancelLocalNotification(int id)
            {
            }
        }
    }
}
