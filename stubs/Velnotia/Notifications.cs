// Stand-in for the Velnotia local notifications plugin (Velnotia.Notifications and .IOS): the
// notification builder and instances, and AndroidNotifications/IOSNotifications, which log toasts
// and scheduled/cancelled notifications and record them in public static lists (cleared on reset).
// No notification reaches a device.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Velnotia.Notifications
{
	/// <summary>
	/// NotificationBuilder fills one NotificationInstance through chained setters, and build
	/// returns that same object, so setter calls made afterwards still change it. The static
	/// classes only record what they are given in their lists and counters, which Engine.ResetHooks
	/// empties. Scheduling an id a second time replaces its earlier entry.
	/// </summary>
	[Serializable]
	public class NotificationInstance
	{
		public int id;
		public string title, body, ticker, smallIcon, largeIcon, color, sound;
		public int defaults;
		public bool alertOnlyOnce, repeating, autoCancel;
		public TimeSpan delay;

		public void Print()
		{
			Debug.Log("Notification " + id + " in " + delay + ": " + title + " / " + body + " (" + ticker + ")");
		}
	}

	public class NotificationBuilder
	{
		readonly NotificationInstance n;

		public NotificationBuilder(int id, string title, string body)
		{
			n = new NotificationInstance { id = id, title = title, body = body };
		}

		public NotificationBuilder setTicker(string ticker) { n.ticker = ticker; return this; }
		public NotificationBuilder setDefaults(int defaults) { n.defaults = defaults; return this; }
		public NotificationBuilder setAlertOnlyOnce(bool once) { n.alertOnlyOnce = once; return this; }
		public NotificationBuilder setDelay(TimeSpan delay) { n.delay = delay; return this; }
		public NotificationBuilder setRepeating(bool repeating) { n.repeating = repeating; return this; }
		public NotificationBuilder setSmallIcon(string icon) { n.smallIcon = icon; return this; }
		public NotificationBuilder setLargeIcon(string icon) { n.largeIcon = icon; return this; }
		public NotificationBuilder setColor(string color) { n.color = color; return this; }
		public NotificationBuilder setSound(string sound) { n.sound = sound; return this; }
		public NotificationBuilder setAutoCancel(bool autoCancel) { n.autoCancel = autoCancel; return this; }
		public NotificationInstance build() { return n; }
	}

	public static class AndroidNotifications
	{
		public static readonly List<string> Toasts = new List<string>();
		/// <summary>Notifications scheduled and not cancelled since.</summary>
		public static readonly List<NotificationInstance> Scheduled = new List<NotificationInstance>();
		public static readonly List<NotificationInstance> Cancelled = new List<NotificationInstance>();
		public static int CancelAllCount;

		static AndroidNotifications()
		{
			Engine.ResetHooks += () => { Toasts.Clear(); Scheduled.Clear(); Cancelled.Clear(); CancelAllCount = 0; };
		}

		public static void showToast(string text)
		{
			Debug.Log("Toast: " + text);
			Toasts.Add(text);
		}

		public static void scheduleNotification(NotificationInstance notification)
		{
			Debug.Log("Notification scheduled: " + notification.id + " \"" + notification.title + "\" in " + notification.delay);
			Scheduled.RemoveAll(n => n.id == notification.id);
			Scheduled.Add(notification);
		}

		public static void cancelAll()
		{
			Debug.Log("Notifications cancelled: " + Scheduled.Count);
			Cancelled.AddRange(Scheduled);
			Scheduled.Clear();
			CancelAllCount++;
		}
	}
}

namespace Velnotia.Notifications.IOS
{
	[Serializable]
	public class IOSNotificationInstance
	{
		public int id;
		public string title, body;

		public void Print()
		{
			Debug.Log("iOS notification " + id + ": " + title + " / " + body);
		}
	}

	public static class IOSNotifications
	{
		public static readonly List<string> Toasts = new List<string>();
		public static int CancelAllCount;

		static IOSNotifications()
		{
			Engine.ResetHooks += () => { Toasts.Clear(); CancelAllCount = 0; };
		}

		public static void showToast(string text)
		{
			Debug.Log("iOS toast: " + text);
			Toasts.Add(text);
		}

		public static void cancelAll()
		{
			Debug.Log("iOS notifications cancelled");
			CancelAllCount++;
		}
	}
}
