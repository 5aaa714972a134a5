/*
 * Declares registering the app for local notifications.
 */
namespace Notification
{
    public interface LocalNotificationManager
    {
        void RegisterForNotifications();
    }
}
