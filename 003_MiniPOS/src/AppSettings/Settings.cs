/*
 * Holds app-wide values for the settings class: string constants used as message keys, a default
 * culture name, the list of languages, and flags kept in Xamarin.Essentials Preferences under
 * their own property names. The preference-backed properties read storage on every access, so a
 * value written under the same key shows up at once. LanguageSelected and FiskalizujLokalno have
 * no setter here, so anything writing them must use the same key strings. The email pattern is one
 * shared static instance, built once.
 */
using System.Collections.Generic;
using System.Text.RegularExpressions;
using MiniPOS.Models;
using Xamarin.Essentials;

namespace MiniPOS.AppSettings
{
    /// <summary>
    /// App-wide settings: the MessagingCenter message names, the language, and the flags kept in
    /// preferences.
    /// </summary>
    public static partial class Settings
    {
        public const string FiscalSettingRegistrationView = "FiscalSettingRegistrationView";
        /// <summary>
        /// Receivers match on the string value, not on the constant's name, so senders and
        /// subscribers should both use this constant and never retype the text.
        /// </summary>
        public const string ImageDownloadCompleted = "ImageDonwloadCompleted";
        public const string LoginView = "LoginView";
        public const string PurchaseOrderItemsChanged = "PurchaseOrderItemsChanged";
        public const string SaleOrderItemsChanged = "SaleOrderItemsChanged";
        public const string SavedProductMainView = "SavedProductMainView";
        public const string SearchBarFocus = "SearchBarFocus";
        public const string SelectedCategoryAddProductView = "SelectedCategoryAddProductView";
        public const string SelectedCategoryInventoryView = "SelectedCategoryInventoryView";
        public const string SelectedCategoryMainView = "SelectedCategoryMainView";
        public const string SelectedCategoryProductsView = "SelectedCategoryProductsView";
        public const string SelectedCategoryStockInView = "SelectedCategoryStockInView";
        public const string SelectedCustomerMainView = "SelectedCustomerMainView";
        public const string SelectedCustomerProductsView = "SelectedCustomerProductsView";
        public const string SelectedCustomerSaleOrderView = "SelectedCustomerSaleOrderView";
        public const string SelectedDate = "SelectedDate";
        public const string SelectedOperaterOperaterViewModel = "SelectedOperaterOperaterViewModel";
        public const string SelectedSupplierAddProductView = "SelectedSupplierAddProductView";
        public const string SelectedSupplierProductsView = "SelectedSupplierProductsView";
        public const string SelectedSupplierPurchaseOrderView = "SelectedSupplierPurchaseOrderView";
        public const string SelectedSupplierStockInView = "SelectedSupplierStockInView";
        public const string SelectedUnitAddProductView = "SelectedUnitAddProductView";
        public const string SelectedUnitInventoryView = "SelectedUnitInventoryView";
        public const string SelectedUnitMainView = "SelectedUnitMainView";
        public const string SelectedUnitProductsView = "SelectedUnitProductsView";
        public const string SelectedUnitStockInView = "SelectedUnitStockInView";
        public const string StoreSettingView = "StoreSettingView";
        public const string SyncImmediately = "SyncImmediately";
        public const string TimerRequestStart = "TimerRequestStart";
        public const string TimerRequestStop = "TimerRequestStop";
        public const string ZXingRequestCameraFailed = "ZXingRequestCameraFailed";

        /// <summary>
        /// A full culture name with language, script and region, while Languages below holds only
        /// two-letter codes.
        /// </summary>
        public const string DefaultLanguage = "sr-Latn-ME";

        /// <summary>
        /// The languages the app has texts for, by two-letter code.
        /// </summary>
        public static IEnumerable<Language> Languages { get; } = new List<Language>
        {
            new Language { Code = "sr" }
        };

        /// <summary>
        /// The saved language choice; empty while none was made.
        /// </summary>
        public static string LanguageSelected
        {
            // The key is the property name; with nothing saved, the empty string comes back, which
            // callers can test with string.IsNullOrEmpty.
            get { return Preferences.Get(nameof(LanguageSelected), string.Empty); }
        }

        /// <summary>
        /// True until the first successful sign-in of a set-up store.
        /// </summary>
        public static bool IsFirstTimeLoggedIn
        {
            // A key that was never written reads as true, so a fresh install counts as a first
            // sign-in until something stores false.
            get { return Preferences.Get(nameof(IsFirstTimeLoggedIn), true); }
            set { Preferences.Set(nameof(IsFirstTimeLoggedIn), value); }
        }

        /// <summary>
        /// When set, bills and deposits are signed and sent to the tax service by the app itself
        /// instead of through the backend.
        /// </summary>
        public static bool FiskalizujLokalno
        {
            // A missing key reads as false, so the backend path is used unless this preference was
            // stored as true.
            get { return Preferences.Get(nameof(FiskalizujLokalno), false); }
        }

        public static readonly Regex EmailRegex = new Regex(@"^[^@\s]+@[^@\s]+\.[^@\s]+$");
    }
}
