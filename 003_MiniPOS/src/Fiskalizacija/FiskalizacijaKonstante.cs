namespace Fiskalizacija
{
    /// <summary>
    /// The company data of FiskalKonstante under the name the repositories use.
    /// </summary>
    public static class FiskalizacijaKonstante
    {
        public static string Pib => FiskalKonstante.Pib;
        public static string CertificateBase64 => FiskalKonstante.CertificateBase64;
        public static string CertificatePassword => FiskalKonstante.CertificatePassword;
    }
}
