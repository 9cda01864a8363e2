/*
 * Wraps a serial device file as an EscPos Printer whose output goes out through a BinaryWriter.
 * The constructor parses a name of the form "path:speed", opens the file, and sets a listed speed
 * on the port through the libc termios calls. The base class collects the report bytes.
 * InitializePrint writes the initialize command directly, PrintDocument writes and flushes the
 * collected buffer, and Close clears it and releases the stream, reader and writer.
 */
using EscPos;
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;

namespace MiniPOS.Droid.Platform
{
    public class PrinterStream : Printer
    {
        private FileStream _stream;
        private string _file;
        protected BinaryWriter Writer { get; set; }
        protected BinaryReader Reader { get; set; }
        /// <summary>
        /// The speed is set on the port only when the name has a colon. So this default applies to
        /// a name like "/dev/ttyS1:abc", but not to "/dev/ttyS1".
        /// </summary>
        private int _speed = 9600;
        // Speeds as the terminal constants B1200 to B230400.
        private static readonly Dictionary<int, uint> Brzine = new Dictionary<int, uint>
        {
            { 1200, 9 }, { 2400, 11 }, { 4800, 12 }, { 9600, 13 }, { 19200, 14 }, { 38400, 15 }, { 57600, 4097 }, { 115200, 4098 }, { 230400, 4099 }
        };

        [DllImport("libc")] private static extern int tcgetattr(int fd, byte[] termios);
        [DllImport("libc")] private static extern int cfsetspeed(byte[] termios, uint speed);
        [DllImport("libc")] private static extern int tcsetattr(int fd, int optionalActions, byte[] termios);

        public PrinterStream(string printerName) :base(printerName, "windows-1250")
        {
            if (string.IsNullOrWhiteSpace(printerName))
            {
                // A blank or null name opens this fixed device.
                _file = "/dev/ttyS3";
            }
            else
            {
                PrinterNameToFileAndSpeed(printerName);
            }

            try
            {
                _stream = File.Open(_file, FileMode.Open);
            }
            catch (Exception ex)
            {

                throw ex;
            }

            Writer = new BinaryWriter(_stream);
            Reader = new BinaryReader(_stream);

            // A speed in the name is set on the serial port; without one, or on a device that is no
            // terminal, the port keeps its own settings.
            var termios = new byte[256];
            int fd = (int)_stream.SafeFileHandle.DangerousGetHandle();
            if (printerName != null && printerName.Contains(":") && Brzine.TryGetValue(_speed, out uint brzina) && tcgetattr(fd, termios) == 0)
            {
                // tcgetattr fills the buffer with the current settings, cfsetspeed changes only
                // the speed in it, and tcsetattr writes it back. A speed not in Brzine, such as
                // 14400, leaves the port unchanged.
                cfsetspeed(termios, brzina);
                tcsetattr(fd, 0, termios);
            }
        }

        private void PrinterNameToFileAndSpeed(string printerName)
        {
            // Only the first two parts are read. "/dev/ttyS1:115200" gives that path and speed
            // 115200, and a speed that does not parse keeps 9600.
            var parts=printerName.Split(':', StringSplitOptions.None);
            if(!string.IsNullOrWhiteSpace(parts[0])) _file = parts[0]; else throw new ArgumentException("Neispravna naziv porta", "printerName");
             if(parts.Length>1 && int.TryParse(parts[1], out int speed))
            {
                _speed = speed;
            }
        }

        public override void InitializePrint()
        {
            try
            {
                byte[] initCommand = GetInititializeCommand();
                Writer.Write(initCommand);
            }
            catch (Exception)
            {
                throw;
            }
        }
        /// <summary>
        /// The write is synchronous and the awaited task is already complete, so the method has
        /// finished by the time it returns.
        /// </summary>
        public async Task InitializePrintAsync()
        {
            try
            {
                byte[] initCommand = GetInititializeCommand();
                Writer.Write(initCommand);
                await Task.FromResult(1);
            }
            catch (Exception)
            {
                throw;
            }
        }

        public override void PrintDocument()
        {
            if (_stream != null)
            {
                byte[] buffer = GetBuffer();
                // Writes the collected output and flushes it, so the bytes reach the device before
                // Close releases it.
                Writer.Write(buffer);
                Thread.Sleep(30);
                Writer.Flush();
            }
        }

        public void Close()
        {
            Clear();
            if (_stream != null)
            {
                _stream.Close();
                _stream.Dispose();
            }
            if (Reader != null)
            {
                Reader.Close();
                Reader.Dispose();
            }
            if (Writer != null)
            {
                Writer.Close();
                Writer.Dispose();
            }
        }
    }
}
