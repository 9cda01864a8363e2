/*
 * Schedules a titled notification for a given time under an int id; Cancel takes an id.
 */
using System;

namespace MiniPOS.Services
{
    public interface ILocalNotificationService
    {
        void LocalNotification(string title, string body, int id, DateTime notifyTime);
        void Cancel(int id);
    }
}
