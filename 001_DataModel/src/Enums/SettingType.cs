/*
 * Setting category, numbered 0 to 5, with StoreSetting as the zero default.
 */
namespace DataModel.Enums
{
    public enum SettingType
    {
        StoreSetting = 0,
        ApplicationSetting = 1,
        PrinterSetting = 2,
        CertificateSetting = 3,
        FiscalizationSetting = 4,
        ServerSetting = 5
    }
}
