// Stand-in for the LocalNotification plug-in: notifications are recorded as scheduled (Scheduled: id -> delay,
// message) and logged; CancelNotification removes and logs. Nothing is shown.
using System;
using System.Collections.Generic;
using UnityEngine;

public static class LocalNotification
{
    public class Notification
    {
        public TimeSpan Delay; public string Message;
    }

    static readonly Dictionary<int, Notification> s_scheduled = new Dictionary<int, Notification>();
    static LocalNotification() { EngineHost.Resetting += () => s_scheduled.Clear(); }

    public static IReadOnlyDictionary<int, Notification> Scheduled { get { return s_scheduled; } }

    public static void SendNotification(int id, TimeSpan delay, string title, string message)
    {
        s_scheduled[id] = new Notification { Delay = delay, Message = message };
        Debug.Log("Notification " + id + " scheduled in " + delay + ": " + title + " - " + message);
    }

    public static void CancelNotification(int id)
    {
        Debug.Log(s_scheduled.Remove(id) ? "Notification " + id + " cancelled" : "Notification " + id + " was not scheduled");
    }
}
