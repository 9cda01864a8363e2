// The receipt printer library: amounts and names as the reports print them.
using System.Globalization;
using DataModel;

namespace DldPos.EscPos.DataModel.Helpers
{
    public static class PrintFormat
    {
        public static string Iznos(decimal iznos) => iznos.ToString("N2", CultureInfo.CurrentCulture);

        public static string Kolicina(decimal kolicina) => kolicina.ToString("0.###", CultureInfo.CurrentCulture);

        public static string NacinPlacanja(PaymentMethodEnum tip)
        {
            switch (tip)
            {
                case PaymentMethodEnum.Cash: return "Gotovina";
                case PaymentMethodEnum.Card: return "Kartica";
                case PaymentMethodEnum.BusinessCard: return "Poslovna kartica";
                case PaymentMethodEnum.Voucher: return "Vaučer";
                case PaymentMethodEnum.Company: return "Bon";
                case PaymentMethodEnum.Order: return "Nalog";
                case PaymentMethodEnum.Advance: return "Avans";
                case PaymentMethodEnum.Transaction: return "Virman";
                case PaymentMethodEnum.Factoring: return "Faktoring";
                case PaymentMethodEnum.OtherCash: return "Ostalo gotovinsko";
                default: return "Ostalo";
            }
        }
    }
}
