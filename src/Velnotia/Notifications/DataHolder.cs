/*
 * Serializable asset holding a list of notification entries and a class-name string; print() calls
 * Print on each entry in list order.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Velnotia.Notifications
{
    [Serializable]
    public class DataHolder : ScriptableObject {
        public List<NotificationInstance> notifications = new List<NotificationInstance>();
        public string unityClass = "com.unity3d.player.UnityPlayerNativeActivity";
        public void print()
        {
            foreach (var notification in notifications)
            {
                notification.Print();
            }
        }
    }
}
