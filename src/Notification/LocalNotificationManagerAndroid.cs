/*
 * Android implementation of LocalNotificationManager in which each of the four methods writes an
 * error to the Unity log and returns without doing anything else. Registering, scheduling,
 * cancelling and checking received notifications therefore have no effect on this platform. The
 * constructor requires a game event sender and stores it.
 */
using System;
using BRAROTIA.GameEvent;
using UnityEngine;
using Utils;

namespace Notification
{
    public class LocalNotificationManagerAndroid : LocalNotificationManager
    {
        private readonly GameEventSender _gameEventSender;

        public LocalNotificationManagerAndroid(GameEventSender gameEventSender)
        {
            Precondition.CheckNotNull(gameEventSender);
            _gameEventSender = gameEventSender;
        }

        public void RegisterForNotifications()
        {
            Debug.LogError("LocalNotification.RegisterForNotifications isn't implemented yet");
        }

        public void ScheduleNotification(string id, string title, string message, DateTime schedule, string songPath)
        {
            Debug.LogError("LocalNotification.ScheduleNotification isn't implemented yet");
        }

        public void CancelAllNotifications()
        {
            Debug.LogError("LocalNotification.CancelAllNotifications isn't implemented yet");
        }

        public void CheckReceivedLocalNotification()
        {
            Debug.LogError("LocalNotification.CheckReceivedLocalNotification isn't implemented yet");
        }
    }
}
