namespace MiniPOS.Droid.Platform
{
    /// <summary>
    /// The printed Z report. Named here so that in this namespace TaxReport means the report, not
    /// DataModel.TaxReport, the tax line of the report's data.
    /// </summary>
    internal sealed class TaxReport : EscPos.Reports.TaxReport
    {
        public TaxReport(EscPos.Printer printer) : base(printer)
        {
        }
    }
}
