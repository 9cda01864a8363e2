/*
 * Describes a session as a language, a tenant and a demo flag. DemoSesija builds one from
 * Settings.DefaultLanguage and Tenant.DemoTenant with Demo set to true. GetAppInfo reports the
 * tenant's name and Pib and the current GlobalSettings user name as key/value pairs.
 */
using System.Collections.Generic;
using MiniPOS.AppSettings;

namespace MiniPOS.Models
{
    public class NorvovikSesija
    {
        public NorvovikSesija()
        {

        }
        public NorvovikSesija(string language, Tenant tenant, bool demo)
        {
            Language = language;
            Tenant = tenant;
            Demo = demo;
        }

        public string Language { get; set; }

        public Tenant Tenant { get; set; }

        public bool Demo { get; set; }



        public static NorvovikSesija DemoSesija()
        {
            return new NorvovikSesija(Settings.DefaultLanguage, Tenant.DemoTenant(), true);
        }

        public Dictionary<string, string> GetAppInfo()
        {
            return new Dictionary<string, string>
            {
                { "Tenant", Tenant?.Name },
                { "Pib", Tenant?.Pib },
                { "User", GlobalSettings.User?.Name }
            };
        }
    }
}
