/*
 * Schedules and cancels reminder notifications on Android. LocalNotification stores the title,
 * body and id in an intent for AlarmReceiver and sets a wake-up alarm. When the alarm fires, the
 * receiver posts the notification under that same id. Cancel removes both the pending alarm and
 * any notification already shown.
 */
using System;
using Android.App;
using Android.Content;
using MiniPOS.Droid.Platform;
using MiniPOS.Services;

[assembly: Xamarin.Forms.Dependency(typeof(LocalNotificationService))]
namespace MiniPOS.Droid.Platform
{
    /// <summary>
    /// A reminder is an alarm at its time; the alarm's receiver posts the notification.
    /// </summary>
    public class LocalNotificationService : ILocalNotificationService
    {
        public void LocalNotification(string title, string body, int id, DateTime notifyTime)
        {
            var intent = new Intent(Application.Context, typeof(AlarmReceiver));
            intent.PutExtra(AlarmReceiver.TitleKey, title);
            intent.PutExtra(AlarmReceiver.MessageKey, body);
            intent.PutExtra(AlarmReceiver.IdKey, id);
            var alarmManager = (AlarmManager)Application.Context.GetSystemService(Context.AlarmService);
            // new DateTimeOffset reads a Local or Unspecified notifyTime as device local time and
            // a Utc one as UTC before converting it to epoch milliseconds.
            alarmManager.Set(AlarmType.RtcWakeup, new DateTimeOffset(notifyTime).ToUnixTimeMilliseconds(), GetPendingIntent(id, intent));
        }

        public void Cancel(int id)
        {
            var alarmManager = (AlarmManager)Application.Context.GetSystemService(Context.AlarmService);
            // Extras do not count when intents are matched, so this bare intent with the same id
            // finds the scheduled PendingIntent.
            alarmManager.Cancel(GetPendingIntent(id, new Intent(Application.Context, typeof(AlarmReceiver))));
            var notificationManager = (NotificationManager)Application.Context.GetSystemService(Context.NotificationService);
            notificationManager.Cancel(id);
        }

        private static PendingIntent GetPendingIntent(int id, Intent intent)
        {
            // The id is the request code, so each id has at most one alarm: setting id 5 twice
            // replaces the first alarm, and UpdateCurrent keeps the second title and text.
            return PendingIntent.GetBroadcast(Application.Context, id, intent, PendingIntentFlags.UpdateCurrent | PendingIntentFlags.Immutable);
        }
    }

    [BroadcastReceiver(Enabled = true, Exported = false)]
    public class AlarmReceiver : BroadcastReceiver
    {
        public const string TitleKey = "title";
        public const string MessageKey = "message";
        public const string IdKey = "id";
        private const string ChannelId = "dldpos_reminders";

        public override void OnReceive(Context context, Intent intent)
        {
            var notificationManager = (NotificationManager)context.GetSystemService(Context.NotificationService);
            notificationManager.CreateNotificationChannel(new NotificationChannel(ChannelId, "Podsjetnik", NotificationImportance.Default));
            var notification = new Notification.Builder(context, ChannelId)
                .SetContentTitle(intent.GetStringExtra(TitleKey))
                .SetContentText(intent.GetStringExtra(MessageKey))
                .SetSmallIcon(Android.Resource.Drawable.IcDialogInfo)
                .Build();
            // The id falls back to 0 if the extra is missing; reusing the alarm's id lets
            // Cancel(id) remove this notification.
            notificationManager.Notify(intent.GetIntExtra(IdKey, 0), notification);
        }
    }
}
