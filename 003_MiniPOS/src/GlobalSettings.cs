/*
 * Central static store for server addresses, the sync interval, the signed-in user, the last user,
 * saved server settings and the session. Each endpoint property is built from one of the two base
 * addresses on every read, so calling SetServer changes every URL at once. User and Sesija cache
 * the value read from PreferencesHelpers on first access and write through to preferences when
 * set. LastUser and Serveri have no cache and read preferences on every access.
 */
using MiniPOS.Models;
using MiniPOS.Helpers;

namespace MiniPOS
{
    public static class GlobalSettings
    {
        /// <summary>
        /// The setter is internal, so outside this assembly only SetServer can change it, while the
        /// identity address below has a public setter.
        /// </summary>
        public static string DefaultServerEndpoint { get; internal set; } = "https://api.pos-backend.example";
        public static string DefaultIdentityServerEndpoint { get; set; } = "https://id.pos-backend.example";

        private static User _user;
        /// <summary>
        /// Null or empty arguments leave the current address unchanged, so one address can be
        /// updated without the other, and neither can be reset this way.
        /// </summary>
        public static void SetServer(string serverEndpoint = null, string identityServerEndpoint = null)
        {
            if (!string.IsNullOrEmpty(serverEndpoint))
            {
                DefaultServerEndpoint = serverEndpoint;
            }

            if (!string.IsNullOrEmpty(identityServerEndpoint))
            {
                DefaultIdentityServerEndpoint = identityServerEndpoint;
            }
        }

        private static int _timeForSync = 10800;  //3 hour

        /// <summary>
        /// Negative values become 120 seconds, while zero is kept as is: SetTimeForSync(-5) stores
        /// 120 and SetTimeForSync(0) stores 0.
        /// </summary>
        public static void SetTimeForSync(int seconds)
        {
            if (seconds < 0)
            {
                seconds = 120;
            }
            _timeForSync = seconds;
        }

        public static int TimeForSync
        {
            get { return _timeForSync; }
        }

        /// <summary>
        /// The token URL is built on the identity server address; every other endpoint below uses
        /// the API server address.
        /// </summary>
        public static string SignInEndpoint
        {
            get { return $"{DefaultIdentityServerEndpoint}/connect/token"; }
        }

        public static string CategoriesEndpoint
        {
            get { return $"{DefaultServerEndpoint}/api/app/minipos/categories"; }
        }

        public static string ProductsEndpoint
        {
            get { return $"{DefaultServerEndpoint}/api/app/minipos/products"; }
        }

        public static string UnitsEndpoint
        {
            get { return $"{DefaultServerEndpoint}/api/app/minipos/units"; }
        }

        public static string CustomersEndpoint
        {
            get { return $"{DefaultServerEndpoint}/api/app/minipos/customers"; }
        }

        public static string SuppliersEndpoint
        {
            get { return $"{DefaultServerEndpoint}/api/app/minipos/suppliers"; }
        }

        public static string SettingsEndpoint
        {
            get { return $"{DefaultServerEndpoint}/api/app/minipos/settings"; }
        }

        public static string TcrSettingsEndpoint
        {
            get { return $"{DefaultServerEndpoint}/api/app/MiniPos/tcr-settings"; }
        }

        public static string SyncDataEndpoint
        {
            get { return $"{DefaultServerEndpoint}/api/app/minipos/pullData"; }
        }

        public static string PushLocalDataEndpoint
        {
            get { return $"{DefaultServerEndpoint}/api/app/minipos/pushData"; }
        }

        public static string FiskalizujEndpoint
        {
            get { return $"{DefaultServerEndpoint}/api/app/fiskalizacija/fiskalizuj-racun"; }
        }

        public static string RegisterTcrEndpoint
        {
            get { return $"{DefaultServerEndpoint}/api/app/fiskalizacija/register-tcr"; }
        }

        public static string FiskalizujDepozitEndpoint
        {
            get { return $"{DefaultServerEndpoint}/api/app/fiskalizacija/fiskalizuj-depozit"; }
        }

        public static string ZReportDataEndpoint
        {
            get { return $"{DefaultServerEndpoint}/api/app/minipos/zReportData"; }
        }

        public static string ZReportEndpoint
        {
            get { return $"{DefaultServerEndpoint}/api/app/minipos/zReport"; }
        }

        public static string GreskaEndpoint
        {
            get { return $"{DefaultServerEndpoint}/api/app/greske/greska"; }
        }

        public static string TenantByName
        {
            get { return $"{DefaultServerEndpoint}/api/abp/multi-tenancy/tenants/by-name"; }
        }

        public static User User
        {
            get 
            { 
                // A null result from preferences is not cached, so while no user is stored each
                // read goes back to preferences.
                if(_user == null)
                {
                    _user = PreferencesHelpers.Get("User", default(User));
                }
                return _user; 
            }
            set 
            { 
                // Preferences are written before the cache is updated; assigning null empties the
                // cache, so the next get reads preferences again.
                PreferencesHelpers.Set("User", value);
                _user = value;
            }
        }

        public static LastUser LastUser
        {
            // No cache here: every get and set goes straight to preferences.
            get { return PreferencesHelpers.Get("LastUser", default(LastUser)); }
            set { PreferencesHelpers.Set("LastUser", value); }
        }

        public static Serveri Serveri
        {
            get { return PreferencesHelpers.Get("Serveri", default(Serveri)); }
            set { PreferencesHelpers.Set("Serveri", value); }
        }

        /// <summary>
        /// Cached session; at start-up App replaces it with the demo session when it is missing or
        /// has no tenant.
        /// </summary>
        private static NorvovikSesija _norvovikSesija;
        public static NorvovikSesija Sesija
        {
            get
            {
                if(_norvovikSesija == null)
                {
                    _norvovikSesija = PreferencesHelpers.Get("NorvovikSesija", default(NorvovikSesija));
                }
                return _norvovikSesija;
            }
            set
            {
                PreferencesHelpers.Set("NorvovikSesija", value);
                _norvovikSesija = value;
            }
        }
    }
}
