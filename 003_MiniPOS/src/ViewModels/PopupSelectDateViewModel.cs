/*
 * Backs a popup that picks one date. It starts at today, or at the date part of the DateTime it is
 * opened with. OK sends a SelectDate under the Settings.SelectedDate key through MessagingCenter
 * and closes the popup. Cancel closes without sending anything.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using MiniPOS.AppSettings;
using MiniPOS.Models;
using MiniPOS.ViewModels.Base;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;

namespace MiniPOS.ViewModels
{
    /// <summary>
    /// Picks one date (today, or the date it is opened with) and sends it as SelectedDate.
    /// </summary>
    public class PopupSelectDateViewModel : ViewModelBase
    {
        private DateTime _selectedDate = DateTime.Today;

        public DateTime SelectedDate
        {
            get { return _selectedDate; }
            set { _selectedDate = value; RaisePropertyChanged(() => SelectedDate); }
        }

        public override Task InitializeAsync(object navigationData)
        {
            if (navigationData is DateTime date)
            {
                // Only the date part is kept.
                SelectedDate = date.Date;
            }
            return Task.CompletedTask;
        }

        public ICommand OkCommand => new Command(async () =>
        {
            MessagingCenter.Send(new SelectDate { Date = SelectedDate }, Settings.SelectedDate);
            // The popup closes after the message is sent.
            await PopupNavigation.Instance.PopAsync();
        });

        public ICommand CancelCommand => new Command(async () => await PopupNavigation.Instance.PopAsync());
    }
}
