/*
 * Stores iOS notification entries in a ScriptableObject asset, with a print() that calls Print on
 * each one, and turns a Unity Color into a six-digit uppercase RGB hex string without a leading
 * '#'.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Velnotia.Notifications.IOS
{
    public class IOSColorUtils
    {
        /// <summary>
        /// Maps a value from 0 to 15 to its single uppercase hex digit by indexing the digit table.
        /// </summary>
        static string GetHex(int num)
        {
            string chars = "0123456789ABCDEF";
            return "" + chars[num];
        }

        /// <summary>
        /// Each channel is scaled to 0–255 and truncated to an int, then split into a high digit
        /// (value / 16) and a low digit (value % 16). For example, r = 0.5 gives 127.5, then 127,
        /// then "7" and "F", so "7F".
        /// </summary>
        public static string ToHtmlStringRGB(Color color)
        {
            float r = color.r * 255;
            float g = color.g * 255;
            float b = color.b * 255;
            string rd = GetHex((int)Mathf.Floor((int)r / 16));
            string re = GetHex((int)Mathf.Round((int)r % 16));
            string gd = GetHex((int)Mathf.Floor((int)g / 16));
            string ge = GetHex((int)Mathf.Round((int)g % 16));
            string bd = GetHex((int)Mathf.Floor((int)b / 16));
            string be = GetHex((int)Mathf.Round((int)b % 16));
            return rd + re + gd + ge + bd + be;
        }
    }

    [Serializable]
    public class IOSDataHolder : ScriptableObject
    {
        public List<IOSNotificationInstance> notifications = new List<IOSNotificationInstance>();
        public void print()
        {
            foreach (var notification in notifications)
            {
                notification.Print();
            }
        }
    }
}
