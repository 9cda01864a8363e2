/*
 * Edits a single reminder (message, day, time and an on/off switch) bound from the view; saving
 * either schedules a local notification at the chosen day and time or cancels it, and both paths
 * then close the page.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using MiniPOS.Services;
using MiniPOS.ViewModels.Base;
using Xamarin.Forms;

namespace MiniPOS.ViewModels
{
    /// <summary>
    /// One reminder: a text at a date and time, shown as a local notification while switched on.
    /// </summary>
    public class RemindViewModel : ViewModelBase
    {
        /// <summary>
        /// Scheduling and cancelling both use this one id, so the cancel on a switched-off save
        /// targets the reminder that a switched-on save scheduled.
        /// </summary>
        private const int ReminderId = 1;

        private string _messageText;
        private bool _notificationONOFF;
        private DateTime _selectedDate = DateTime.Today;
        private TimeSpan _selectedTime = DateTime.Now.TimeOfDay;

        public string MessageText
        {
            get { return _messageText; }
            set { _messageText = value; RaisePropertyChanged(() => MessageText); }
        }

        public bool NotificationONOFF
        {
            get { return _notificationONOFF; }
            set { _notificationONOFF = value; RaisePropertyChanged(() => NotificationONOFF); }
        }

        public DateTime SelectedDate
        {
            get { return _selectedDate; }
            set { _selectedDate = value; RaisePropertyChanged(() => SelectedDate); }
        }

        public TimeSpan SelectedTime
        {
            get { return _selectedTime; }
            set { _selectedTime = value; RaisePropertyChanged(() => SelectedTime); }
        }

        public ICommand SaveCommand => new Command(async () => await SaveAsync());

        public ICommand CancelCommand => new Command(async () => await NavigationService.RemoveLastFromBackStackAsync());

        private async Task SaveAsync()
        {
            // The null-conditional calls below let save still close the page when this lookup
            // yields null.
            var notificationService = DependencyService.Get<ILocalNotificationService>();
            if (NotificationONOFF)
            {
                // SelectedDate.Date drops any time part before the picked time is added, so a
                // chosen day plus 14:30 gives 14:30 on that day.
                notificationService?.LocalNotification("DldPOS", MessageText, ReminderId, SelectedDate.Date + SelectedTime);
            }
            else
            {
                notificationService?.Cancel(ReminderId);
            }
            await NavigationService.RemoveLastFromBackStackAsync();
        }
    }
}
