// Stands in for Android's alarms and notifications of Mono.Android: an alarm sends its PendingIntent to the app's
// BroadcastReceiver on the main thread at its time; a posted notification goes to the screen and to notifications.log.
using System;
using System.Collections.Generic;
using System.IO;
using Android.Content;
using Android.OS;

namespace Android.App
{
    public enum AlarmType { RtcWakeup = 0, Rtc = 1 }

    [Flags]
    public enum PendingIntentFlags { Immutable = 0x04000000, UpdateCurrent = 0x08000000 }

    public enum NotificationImportance { Default = 3, High = 4 }

    public sealed class PendingIntent : Java.Lang.Object
    {
        static readonly List<PendingIntent> created = new List<PendingIntent>();
        int requestCode;
        Intent intent;

        /// <summary>The same token for the same request code and intent (component and action; the extras aside).</summary>
        public static PendingIntent GetBroadcast(Context context, int requestCode, Intent intent, PendingIntentFlags flags)
        {
            lock (created)
            {
                // Only component and action are matched here, while Android also compares data,
                // type, package and categories. The flags are not checked here either; Android 12
                // and later require Immutable or Mutable of an app targeting them.
                var found = created.Find(p => p.requestCode == requestCode && p.intent.Component == intent.Component && p.intent.Action == intent.Action);
                if (found == null) created.Add(found = new PendingIntent { requestCode = requestCode, intent = intent });
                else if (flags.HasFlag(PendingIntentFlags.UpdateCurrent)) found.intent = intent;
                return found;
            }
        }

        internal void Send() => ((BroadcastReceiver)Activator.CreateInstance(intent.Component)).OnReceive(Application.Context, intent);
    }

    public sealed class AlarmManager : Java.Lang.Object
    {
        readonly Dictionary<PendingIntent, object> alarms = new Dictionary<PendingIntent, object>();

        /// <summary>Replaces an alarm set for the same PendingIntent; a time already past fires at once.</summary>
        public void Set(AlarmType type, long triggerAtMillis, PendingIntent operation)
        {
            var alarm = new object();
            lock (alarms) alarms[operation] = alarm;
            // This stub fires at exactly the given time, while Android since 4.4 treats Set as
            // inexact for apps targeting it and may defer the alarm.
            Looper.MainLooper.Post(() =>
            {
                lock (alarms)
                {
                    if (!alarms.TryGetValue(operation, out var current) || current != alarm) return;
                    alarms.Remove(operation);
                }
                operation.Send();
            }, Math.Max(0, triggerAtMillis - DateTimeOffset.UtcNow.ToUnixTimeMilliseconds()));
        }

        public void Cancel(PendingIntent operation)
        {
            lock (alarms) alarms.Remove(operation);
        }
    }

    public sealed class NotificationChannel : Java.Lang.Object
    {
        internal readonly string Id;

        public NotificationChannel(string id, string name, NotificationImportance importance) { Id = id; }
    }

    public sealed class Notification : Java.Lang.Object
    {
        internal string ChannelId, Title, Text;
        internal int SmallIcon;

        public sealed class Builder : Java.Lang.Object
        {
            readonly Notification notification = new Notification();

            public Builder(Context context, string channelId) { notification.ChannelId = channelId; }

            public Builder SetContentTitle(string title) { notification.Title = title; return this; }

            public Builder SetContentText(string text) { notification.Text = text; return this; }

            public Builder SetSmallIcon(int icon) { notification.SmallIcon = icon; return this; }

            public Notification Build() => notification;
        }
    }

    public sealed class NotificationManager : Java.Lang.Object
    {
        /// <summary>A notification posted: its title and text.</summary>
        internal static event Action<string, string> Posted;
        readonly HashSet<string> channels = new HashSet<string>();
        readonly HashSet<int> shown = new HashSet<int>();

        public void CreateNotificationChannel(NotificationChannel channel)
        {
            lock (channels) channels.Add(channel.Id);
        }

        /// <summary>As on Android 8 and later, a notification on a channel not created is dropped.</summary>
        public void Notify(int id, Notification notification)
        {
            // This stub does not check the notification permission, which Android 13 and later
            // require of an app targeting them before its notifications are shown.
            if (notification.SmallIcon == 0) throw new Java.Lang.Throwable("Invalid notification (no valid small icon)");
            lock (channels)
            {
                if (!channels.Contains(notification.ChannelId))
                {
                    Log($"{id} dropped: no channel {notification.ChannelId}");
                    return;
                }
                shown.Add(id);
            }
            Log($"{id} \"{notification.Title}\" \"{notification.Text}\"");
            Posted?.Invoke(notification.Title, notification.Text);
        }

        public void Cancel(int id)
        {
            lock (channels)
                if (!shown.Remove(id)) return;
            Log($"{id} removed");
        }

        static void Log(string line) =>
            File.AppendAllText(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "notifications.log"), $"{DateTime.Now:yyyy-MM-dd HH:mm:ss} {line}\n");
    }
}

namespace Android
{
    public sealed class Resource
    {
        public sealed class Drawable
        {
            public const int IcDialogInfo = 17301659;
        }
    }
}
