/*
 * Builds the fixed list of setting entries shown on the settings screen, each pairing a title,
 * description and icon with the page type it stands for, and shows an alert saying that a setting
 * is not available.
 */
using System.Collections.ObjectModel;
using MiniPOS.Models;
using MiniPOS.ViewModels.Base;
using MiniPOS.Views;

namespace MiniPOS.ViewModels
{
    /// <summary>
    /// The list of setting pages: the store, the receipt printer and the application.
    /// </summary>
    public class SettingViewModel : ViewModelBase
    {
        public SettingViewModel()
        {
            // The list is filled once here and the property has no setter, so the list can only
            // change through this collection, whose change events reach any bound view.
            Settings = new ObservableCollection<SettingItem>
            {
                new SettingItem
                {
                    Title = "Prodavnica",
                    Description = "Firma, poslovna jedinica i ENU",
                    Icon = "store.png",
                    Type = typeof(StoreSettingView)
                },
                new SettingItem
                {
                    Title = "Štampač",
                    Description = "Povezivanje štampača, papir, zaglavlje i podnožje računa",
                    Icon = "printer.png",
                    Type = typeof(ReceiptPrinterView)
                },
                new SettingItem
                {
                    Title = "Aplikacija",
                    Description = "Zalihe, cijene, slike artikala i EFI server",
                    Icon = "settings.png",
                    Type = typeof(ApplicationSettingView)
                }
            };
        }

        public ObservableCollection<SettingItem> Settings { get; }

        /// <summary>
        /// This is async void, so a caller cannot await the alert.
        /// </summary>
        public async void ShowMessage()
        {
            await DialogService.ShowAlertAsync("Ovo podešavanje nije dostupno", "Podešavanja", "OK");
        }
    }
}
