/*
 * Prints deposit slips, bills and Z reports to a serial device opened as a PrinterStream, and is
 * registered as a Xamarin.Forms dependency service. Init stores the settings and opens the device
 * named by DefaultDevice. The one-argument Deposit uses that stream as it is, and Print uses it
 * only while the field is not null. PrintZReport and the two-argument Deposit always open a stream
 * from their port name. Every print method closes the stream in finally and sets the field to
 * null, so a stream serves a single print. Errors are stored in Greska and reported as false.
 */
using MiniPOS.Droid.Platform;
using MiniPOS.Interfaces;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using EscPos;
using EscPos.Interfaces.Printer;
using EscPos.Reports;
using DataModel;
using DataModel.Enums;

[assembly: Xamarin.Forms.Dependency(typeof(PrinterSerialPort))]
namespace MiniPOS.Droid.Platform
{
    public class PrinterSerialPort : IPrinterSerialPort, IPrinterAbstract
    {
        private PrinterStream printer;
        private List<byte> OutputList { get; set; } = new List<byte>();
        public string Greska { get; set; }
        /// <summary>
        /// Null until Init runs. Print and the two-argument Deposit check for that before reading
        /// it.
        /// </summary>
        private PrinterSettings _printerSettings;
        public void Init(PrinterSettings printerSettings)
        {
            _printerSettings = printerSettings;
            // The width is static and shared, so each print method sets it again from its own
            // source before printing.
            Printer.SirinaPapira = printerSettings.PaperSize == PaperSize.V1 ? SirinaPapira.P576 : SirinaPapira.P832;
            // The device is opened here, so Init throws if it cannot be opened or if the name has
            // nothing before its colon.
            printer = new PrinterStream(printerSettings.DefaultDevice);
        }

        public async Task<bool> Deposit(DepositDto depositDto)
        {
            TaskCompletionSource<bool> tcs = new TaskCompletionSource<bool>();
            // There is no null check here. Init must have run since the last print, because every
            // print drops the stream.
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
                // The closed stream is dropped, so the next print opens the device again.
                printer.Close();
                printer = null;
            }

            return await tcs.Task;
        }

        /// <summary>
        /// Bill printing. The serial port name is used only when no stream is open yet. Otherwise
        /// the device opened by Init is used.
        /// </summary>
        public async Task<bool> Print(string serialPortName, BillInfo billInfo)
        {
            TaskCompletionSource<bool> tcs = new TaskCompletionSource<bool>();

            // TipStampaca, IsBlueTooth and the width are static, so the values set for this bill
            // stay in force for later prints.
            Printer.TipStampaca = TipStampaca.Temički;
            Printer.IsBlueTooth = false;
            Printer.SirinaPapira = billInfo.PrinterSettings.PaperSize == PaperSize.V1 ? SirinaPapira.P576 : SirinaPapira.P832;

            if (printer == null)
            {
                printer = new PrinterStream(serialPortName);
            }

            Printer.TipStampaca = TipStampaca.Temički;
            Printer.IsBlueTooth = false;
            Printer.SirinaPapira = billInfo.PrinterSettings.PaperSize == PaperSize.V1 ? SirinaPapira.P576 : SirinaPapira.P832;

            try
            {
                await printer.InitializePrintAsync();
                var report = new FiscalBlockReport(printer);
                report.Print(billInfo);
                // Only bills make the cut optional, and it needs stored settings with
                // IsEnableAutoCutPaper on. Without Init, no cut is sent. The Z report and deposits
                // always cut.
                if(_printerSettings!=null && _printerSettings.IsEnableAutoCutPaper)
                {
                    printer.FullPaperCut();
                }
                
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
                // Setting the field to null is what makes the next Print open a new stream from
                // its port name.
                printer.Close();
                printer = null;
            }

            return await tcs.Task;
        }

        public async Task<bool> PrintZReport(string serialPortName, ZReport zReport)
        {
            var outStream = new List<byte>();
            TaskCompletionSource<bool> tcs = new TaskCompletionSource<bool>();

            Printer.SirinaPapira = zReport.PrinterSettings.PaperSize == PaperSize.V1 ? SirinaPapira.P576 : SirinaPapira.P832;
            // The stream is opened from serialPortName on each call, whether or not Init ran.
            printer = new PrinterStream(serialPortName);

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
                printer = null;
            }

            return await tcs.Task;
        }

        public async Task<bool> Deposit(string serialPortName, DepositDto depositDto)
        {
            TaskCompletionSource<bool> tcs = new TaskCompletionSource<bool>();
            // P576 needs both stored settings and V1; without Init the && fails and P832 is used.
            // Example: settings with V1 give P576, and null settings give P832.
            Printer.SirinaPapira = _printerSettings!=null && _printerSettings.PaperSize == PaperSize.V1 ? SirinaPapira.P576 : SirinaPapira.P832;

            printer = new PrinterStream(serialPortName);
            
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
                printer.Close();
                printer = null;
            }

            return await tcs.Task;
        }
    }
}
