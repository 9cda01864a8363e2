namespace DataModel.Enums
{
    /// <summary>
    /// How the receipt printer is reached; the screens name the network and the serial kinds
    /// in more than one way.
    /// </summary>
    public enum ConnectionType
    {
        Bluetooth = 0,
        Network = 1, Lan = Network, Ethernet = Network,
        SerialPort = 2, Usb = SerialPort, UsbPort = SerialPort
    }

    public enum TaxReportEnum
    {
        Daily = 0,
        Weekly = 1,
        Yearly = 2
    }
}
