/*
 * Exercises the serial printer, whose device name is a path optionally followed by a colon and a
 * baud rate. Two tests let a temporary file stand for the port and read back what was written. One
 * opens a pseudo-terminal through libc and asks stty for the speed that Init set on it. The last
 * checks that a name with no path is refused.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using DataModel;
using DataModel.DTO;
using DataModel.Enums;
using MiniPOS.Droid.Platform;
using Xunit;

namespace MiniPOS.Tests.Printing
{
    public class SerialPortTests
    {
        /// <summary>
        /// Builds a minimal bill with one line whose name needs a windows-1250 character, the one
        /// the byte check below looks for.
        /// </summary>
        static BillInfo Bill(PrinterSettings settings) => new BillInfo
        {
            Products = new List<ProductInSaleOrderDto> { new ProductInSaleOrderDto { Name = "Žito", Quantity = 1, Price = 2 } },
            ShopInfo = new ShopInfo { ShopName = "Radnja" },
            PrinterSettings = settings
        };

        [Fact]
        public async Task Device_named_path_colon_speed_prints_to_the_path()
        {
            var path = Path.GetTempFileName();
            // The ":19200" suffix is taken as the speed, not as part of the file name, since the
            // bytes are read back from path itself; auto cut is on so the job must end with the
            // cut.
            var settings = new PrinterSettings { ConnectionType = ConnectionType.SerialPort, DefaultDevice = path + ":19200", PaperSize = PaperSize.V1, IsEnableAutoCutPaper = true };
            var printer = new PrinterSerialPort();
            printer.Init(settings);

            // Greska is passed as the failure message shown when Print returns false.
            Assert.True(await printer.Print(settings.DefaultDevice, Bill(settings)), printer.Greska);

            var bytes = File.ReadAllBytes(path);
            File.Delete(path);
            Assert.Equal(new byte[] { 0x1B, 0x40, 0x1B, 0x74, 0x2D }, bytes.Take(5));
            Assert.Contains((byte)0x8E, bytes); // Ž in windows-1250
            Assert.Equal(new byte[] { 0x1D, 0x56, 0x41, 0x00 }, bytes.Skip(bytes.Length - 4));
        }

        [Fact]
        public async Task After_a_deposit_a_bill_and_a_second_bill_print_again()
        {
            var path = Path.GetTempFileName();
            var settings = new PrinterSettings { ConnectionType = ConnectionType.SerialPort, DefaultDevice = path, PaperSize = PaperSize.V1 };
            var printer = new PrinterSerialPort();
            printer.Init(settings);

            // A deposit slip and then two bills on one printer object must each succeed; the
            // second bill shows the port can be written again after a job.
            Assert.True(await printer.Deposit(new DepositDto { ShopInfo = new ShopInfo { ShopName = "Radnja" }, Amount = 50 }), printer.Greska);
            Assert.True(await printer.Print(settings.DefaultDevice, Bill(settings)), printer.Greska);
            Assert.True(await printer.Print(settings.DefaultDevice, Bill(settings)), printer.Greska);
            File.Delete(path);
        }

        [DllImport("libc")] static extern int posix_openpt(int flags);
        [DllImport("libc")] static extern int grantpt(int fd);
        [DllImport("libc")] static extern int unlockpt(int fd);
        [DllImport("libc")] static extern IntPtr ptsname(int fd);
        [DllImport("libc")] static extern int close(int fd);

        [Fact]
        public void The_speed_in_the_device_name_is_set_on_the_serial_port()
        {
            // The master side stays open for the whole test so the slave device named by ptsname
            // exists; grantpt and unlockpt must both succeed before the slave can be used.
            var master = posix_openpt(0x102); // O_RDWR | O_NOCTTY
            Assert.True(master >= 0 && grantpt(master) == 0 && unlockpt(master) == 0);
            var port = Marshal.PtrToStringAnsi(ptsname(master));
            try
            {
                new PrinterSerialPort().Init(new PrinterSettings { ConnectionType = ConnectionType.SerialPort, DefaultDevice = port + ":19200" });

                // stty reports the speed of the slave after Init has configured it; ReadToEnd
                // returns once stty closes its output.
                var stty = Process.Start(new ProcessStartInfo("stty") { ArgumentList = { "-F", port, "speed" }, RedirectStandardOutput = true });
                Assert.Equal("19200", stty.StandardOutput.ReadToEnd().Trim());
            }
            finally { close(master); }
        }

        [Fact]
        public void Device_name_without_a_path_is_refused()
        {
            var printer = new PrinterSerialPort();
            // A name that is only ":9600" has an empty path and must throw.
            Assert.Throws<ArgumentException>(() => printer.Init(new PrinterSettings { DefaultDevice = ":9600" }));
        }
    }
}
