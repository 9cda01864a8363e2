/*
 * Prints deposit slips, bills and Z reports to a printer reached over a socket at "address:port"
 * through the EscPos report classes, and is registered as a Xamarin.Forms dependency service. Init
 * builds the connection from the settings. Print and PrintZReport instead build a new one from
 * their own arguments on each call and store it in the same field. All three print methods follow
 * one sequence: initialize, render the report, cut, print the document, then close in finally.
 * Exceptions from these steps are caught; the message goes to Greska and the task yields false.
 */
using EscPos;
using EscPos.Interfaces.Printer;
using EscPos.Reports;
using DataModel;
using MiniPOS.Droid.Platform;
using MiniPOS.Interfaces;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using DataModel.Enums;

[assembly: Xamarin.Forms.Dependency(typeof(PrinterNetwork))]
namespace MiniPOS.Droid.Platform
{
    public class PrinterNetwork : IPrinterNetwork, IPrinterAbstract
    {
        /// <summary>
        /// Set by Init, or replaced by Print and PrintZReport. Deposit uses whatever is stored here
        /// and returns false while it is null.
        /// </summary>
        private PrinterSocket printer;

        /// <summary>
        /// Message of the last failed print. No method clears it on success, so it can describe an
        /// earlier print.
        /// </summary>
        public string Greska { get; set; }

        public void Init(PrinterSettings printerSettings)
        {

            printer = new PrinterSocket(printerSettings.IpAddress + ":" + printerSettings.Port);
            // PaperSize.V1 selects P576 and any other value selects P832. The width is static on
            // Printer, so it applies to every printer object until it is changed.
            Printer.SirinaPapira = printerSettings.PaperSize == PaperSize.V1 ? SirinaPapira.P576 : SirinaPapira.P832;
        }

        public async Task<bool> Deposit(DepositDto depositDto)
        {
            if (printer == null) { return false; }

            TaskCompletionSource<bool> tcs = new TaskCompletionSource<bool>();

            try
            {
                await printer.InitializePrintAsync();
                var report = new DepositReport(printer);
                report.Print(depositDto);
                printer.FullPaperCut();
                printer.PrintDocument();
                tcs.SetResult(true);
            }
            catch (SystemException ex)
            {
                Console.WriteLine(ex.Message);
                Greska = ex.Message;
                tcs.SetResult(false);
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
                Greska = ex.Message;
                tcs.SetResult(false);
            }
            finally
            {
                // Runs after both success and failure, so each attempt ends by closing its
                // connection.
                printer.Close();
            }

            return await tcs.Task;
        }

        private List<byte> OutputList { get; set; } = new List<byte>();

        private async Task SendDataByte(List<byte> stream, byte[] data)
        {
            stream.AddRange(data);
            await Task.FromResult(true);
        }

        public async Task<bool> Print(string ipAddress, string port, BillInfo billInfo)
        {
            TaskCompletionSource<bool> tcs = new TaskCompletionSource<bool>();
            // Width and address come from the arguments rather than from Init, so Print does not
            // depend on Init having run.
            Printer.SirinaPapira = billInfo.PrinterSettings.PaperSize == PaperSize.V1 ? SirinaPapira.P576 : SirinaPapira.P832;
            printer = new PrinterSocket(ipAddress + ":" + port);

            try
            {
                await printer.InitializePrintAsync();
                var report = new FiscalBlockReport(printer);
                report.Print(billInfo);
                printer.FullPaperCut();
                printer.PrintDocument();
                tcs.SetResult(true);
            }
            catch (SystemException ex)
            {
                Console.WriteLine(ex.Message);
                Greska = ex.Message;
                tcs.SetResult(false);
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
                Greska = ex.Message;
                tcs.SetResult(false);
            }
            finally
            {
                printer.Close();
            }

            return await tcs.Task;
        }

        public async Task<bool> PrintZReport(string ipAddress, string port, ZReport zReport)
        {
            TaskCompletionSource<bool> tcs = new TaskCompletionSource<bool>();
            // As in Print, the width comes from the report's own settings.
            Printer.SirinaPapira = zReport.PrinterSettings.PaperSize == PaperSize.V1 ? SirinaPapira.P576 : SirinaPapira.P832;
            printer = new PrinterSocket(ipAddress + ":" + port);

            try
            {
                await printer.InitializePrintAsync();
                var report = new TaxReport(printer);
                report.Print(zReport);
                printer.FullPaperCut();
                printer.PrintDocument();
                tcs.SetResult(true);
            }
            catch (SystemException ex)
            {
                Console.WriteLine(ex.Message);
                Greska = ex.Message;
                tcs.SetResult(false);
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
                Greska = ex.Message;
                tcs.SetResult(false);
            }
            finally
            {
                printer.Close();
            }

            return await tcs.Task;
        }
    }
}
