/*
 * Schedules and cancels one local notification under the fixed id 1, firing three days later;
 * MenuManager calls these when the app pauses and resumes.
 */
using UnityEngine;
using System;

public class NotificationManager : Singleton<NotificationManager> {

    public void SetLocalNotification(string msg) {
        TimeSpan delay = new TimeSpan(3, 0, 0, 0); //3 days
        LocalNotification.SendNotification(1, delay, "Circuroid", msg);

        Debug.Log("Setting local notification after " + delay.TotalSeconds + "s");
    }

    public void ClearLocalNotification() {
        LocalNotification.CancelNotification(1);
    }
}
