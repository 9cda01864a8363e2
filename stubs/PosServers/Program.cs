// Stand-ins of what the app talks to and that cannot be had here: its backend, the EFI tax service and a
// receipt printer, all on 127.0.0.1. Each one starts from its own file.
using System;
using System.IO;
using System.Threading;

namespace PosServers
{
    public static partial class Servers
    {
        public static string DataDir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create), "PosServers");
        public static int BackendPort = 5080, EfiPort = 5081, PrinterPort = 9100;

        public static void StartAll()
        {
            Directory.CreateDirectory(DataDir);
            StartBackend();
            StartEfi();
            StartPrinter();
        }

        static partial void StartBackend();
        static partial void StartEfi();
        static partial void StartPrinter();

        public static void Main(string[] args)
        {
            if (args.Length > 0) DataDir = args[0];
            int.TryParse(Environment.GetEnvironmentVariable("EFI_FAULT_CODE"), out EfiFaultCode);
            StartAll();
            Console.WriteLine($"backend http://127.0.0.1:{BackendPort}/  EFI http://127.0.0.1:{EfiPort}/  printer 127.0.0.1:{PrinterPort}  data {DataDir}");
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
