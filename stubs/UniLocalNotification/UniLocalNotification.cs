// Stand-in for UniLocalNotification, the OS's local notifications: a device service that is not
// rebuilt. It prints each notification with its delay.
using UnityEngine;

public static class UniLocalNotification
{
    public static void Initialize() => Debug.Log("[Notification] initialized");

    public static void Register(int delay, string title, string message) =>
        Debug.Log("[Notification] in " + delay + " s: " + title + " / " + message);
}
