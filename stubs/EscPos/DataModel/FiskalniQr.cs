// The receipt printer library: the verification address of a fiscal receipt, printed as its QR code.
using System;
using System.Globalization;

namespace DldPos.EscPos.DataModel
{
    public static class FiskalniQr
    {
        public const string Produkcija = "https://mapr.tax.gov.me/ic/#/verify";
        public const string Test = "https://efitest.tax.gov.me/ic/#/verify";

        public static string Url(bool demo, string ikof, string pib, DateTime datum, int redniBroj, string poslovnaJedinica, string enu, string softver, decimal ukupno)
        {
            return string.Format(CultureInfo.InvariantCulture, "{0}?iic={1}&tin={2}&crtd={3}&ord={4}&bu={5}&cr={6}&sw={7}&prc={8:0.00}",
                demo ? Test : Produkcija, ikof, pib, datum.ToString("yyyy-MM-ddTHH:mm:sszzz", CultureInfo.InvariantCulture),
                redniBroj, poslovnaJedinica, enu, softver, ukupno);
        }
    }
}
