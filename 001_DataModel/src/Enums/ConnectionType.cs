namespace DataModel.Enums
{
    /// <summary>
    /// How the receipt printer is reached.
    /// </summary>
    public enum ConnectionType
    {
        Bluetooth = 0,
        Network = 1,
        SerialPort = 2
    }

    public enum TaxReportEnum
    {
        Daily = 0,
        Weekly = 1,
        Yearly = 2
    }
}
