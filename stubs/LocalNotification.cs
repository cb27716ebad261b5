// Stand-in for the Android local-notification plug-in: a scheduled notification is written to standard error.
using System;
using UnityEngine;

public static class LocalNotification
{
    public enum NotificationExecuteMode
    {
        Inexact,
        Exact,
        ExactAndAllowWhileIdle
    }

    public static void SendNotification(int id, long delaySeconds, string title, string message, Color32 color,
        bool sound, bool vibrate, bool lights, string bigIcon, NotificationExecuteMode executeMode)
    {
        Console.Error.WriteLine("Notification " + id + " in " + delaySeconds + " s: " + title + " - " + message);
    }
}
