/*
 * Holds the fiscalization identifiers: constant software, maintenance, business-unit, operator and
 * TCR codes, plus static certificate, tax-number and software-code fields. Three of the codes have
 * separate demo counterparts.
 */
namespace Fiskalizacija
{
    public static class FiskalKonstante
    {
        public const string SoftwarePrCode = "YOUR_SOFTWARE_PR_CODE";
        public const string SoftwarePrCodeDemo = "YOUR_SOFTWARE_PR_CODE_DEMO";
        public const string SoftwareMaintCode = "YOUR_SOFTWARE_MAINT_CODE";
        public const string SoftwareMaintCodeDemo = "YOUR_SOFTWARE_MAINT_CODE_DEMO";
        public const string KodPoslProstora = "YOUR_BUSINESS_UNIT_CODE";
        public const string KodOperatera = "YOUR_OPERATOR_CODE";
        public const string KodTCR = "YOUR_TCR_CODE";

        /// <summary>
        /// Unlike the const members above, these static fields can be reassigned at runtime; the
        /// file name and thumbprint start out null.
        /// </summary>
        public static string CertificateFileName = null;
        public static string CertificateBase64 = "YOUR_CERTIFICATE_BASE64";
        public static string CertThumbprint = null;
        public static string Pib = "YOUR_PIB";
        public static string CertificatePassword = "YOUR_CERTIFICATE_PASSWORD";
        public static string SoftwareCode = "YOUR_SOFTWARE_CODE";
        public static string SoftwareCodeDemo = "YOUR_SOFTWARE_CODE_DEMO";
    }
}
