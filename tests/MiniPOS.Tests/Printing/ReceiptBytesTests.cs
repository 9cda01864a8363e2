/*
 * Sends a fiscal receipt through the socket printer to a loopback TCP listener and checks the raw
 * bytes that arrive. A background task accepts the one connection and reads until the printer
 * closes it. The report, cut, send and close must therefore all run before the test awaits those
 * bytes. The checks look for the init and code-page prefix, the product name as windows-1250
 * bytes, the QR data carrying the verify link followed by the QR print command, and the cut as the
 * very last bytes.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using DataModel;
using DataModel.DTO;
using DataModel.Enums;
using EscPos;
using EscPos.EpsonCommands;
using EscPos.Reports;
using Xunit;

namespace MiniPOS.Tests.Printing
{
    public class ReceiptBytesTests
    {
        /// <summary>
        /// Searches naively by comparing the slice at every offset and returns the first match or
        /// -1; an empty part matches at 0.
        /// </summary>
        static int IndexOf(byte[] data, byte[] part)
        {
            for (int i = 0; i + part.Length <= data.Length; i++)
                if (data.Skip(i).Take(part.Length).SequenceEqual(part)) return i;
            return -1;
        }

        [Fact]
        public async Task Fiscal_receipt_over_tcp_is_init_codepage_1250_text_qr_and_cut()
        {
            // Port 0 lets the OS pick a free port, which is read back from LocalEndpoint to build
            // the printer address.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            var received = Task.Run(async () =>
            {
                using var client = await listener.AcceptTcpClientAsync();
                var ms = new MemoryStream();
                await client.GetStream().CopyToAsync(ms);
                return ms.ToArray();
            });

            // These printer settings are static and shared, so they are set here before printing
            // rather than left as earlier code put them.
            QrCode.ImageQr = null;
            Printer.SirinaPapira = SirinaPapira.P576;
            var bill = new BillInfo
            {
                Products = new List<ProductInSaleOrderDto> { new ProductInSaleOrderDto { Name = "Čaša šljive", Quantity = 2, Price = 1.5f, TaxRate = 21 } },
                ShopInfo = new ShopInfo { TaxNumber = "02001001", BusinessUnitCode = "ab123cd456", TcrCode = "xy987zz321" },
                OrderDate = new DateTime(2026, 12, 14, 10, 30, 0),
                InvOrdNum = 7,
                Ikof = "IKOF0123456789ABCDEF",
                Jikr = "JIKR-1",
                SoftwareCode = "sw111",
                PayInfos = new List<PayInfo> { new PayInfo { Amt = 3, Type = PaymentMethodEnum.Cash } },
                PrinterSettings = new PrinterSettings { PaperSize = PaperSize.V1 }
            };

            var printer = new PrinterSocket("127.0.0.1:" + port);
            await printer.InitializePrintAsync();
            new FiscalBlockReport(printer).Print(bill);
            printer.FullPaperCut();
            printer.PrintDocument();
            printer.Close();
            var bytes = await received;
            listener.Stop();

            // The assertions after this read a buffer that is complete, because awaiting received
            // only ends after Close has ended the connection.
            Assert.Equal(new byte[] { 0x1B, 0x40, 0x1B, 0x74, 0x2D }, bytes.Take(5));
            Assert.True(IndexOf(bytes, new byte[] { 0xC8, 0x61, 0x9A, 0x61, 0x20, 0x9A, 0x6C, 0x6A, 0x69, 0x76, 0x65 }) > 0);
            int qr = IndexOf(bytes, new byte[] { 0x1D, 0x28, 0x6B, 0x04, 0x00, 0x31, 0x41, 0x32, 0x00 });
            Assert.True(qr > 0);
            // The URL is searched only from the QR command onward, so it must appear in the bytes
            // after that command.
            Assert.Contains("verify?iic=IKOF0123456789ABCDEF&tin=02001001", Encoding.ASCII.GetString(bytes, qr, bytes.Length - qr));
            Assert.True(IndexOf(bytes, new byte[] { 0x1D, 0x28, 0x6B, 0x03, 0x00, 0x31, 0x51, 0x30 }) > qr);
            Assert.Equal(new byte[] { 0x1D, 0x56, 0x41, 0x00 }, bytes.Skip(bytes.Length - 4));
        }
    }
}
