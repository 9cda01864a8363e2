// The receipt printer library (ESC/POS): the Epson command bytes and the QR code.
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace EscPos.EpsonCommands
{
    public static class Commands
    {
        public const byte Esc = 0x1B, Gs = 0x1D, LineFeed = 0x0A;

        public static readonly byte[] Initialize = { Esc, 0x40 };
        public static readonly byte[] CodePage1250 = { Esc, 0x74, 45 };
        public static readonly byte[] FullCut = { Gs, 0x56, 0x41, 0x00 };

        public static byte[] Align(byte position) => new byte[] { Esc, 0x61, position };
        public static byte[] Bold(bool on) => new byte[] { Esc, 0x45, (byte)(on ? 1 : 0) };
        public static byte[] DoubleSize(bool on) => new byte[] { Gs, 0x21, (byte)(on ? 0x11 : 0x00) };

        public static byte[] Combine(params byte[][] parts) => parts.SelectMany(x => x).ToArray();
    }

    /// <summary>
    /// Makes a QR code into a raster image command (GS v 0) for the printer.
    /// </summary>
    public interface IImageQr
    {
        byte[] PrintQr(string data, int size);
    }

    public class QrCode
    {
        /// <summary>
        /// Set by the platform; without it the printer's own QR command (GS ( k) is used.
        /// </summary>
        public static IImageQr ImageQr { get; set; }

        public static byte[] Print(string data, int size)
        {
            if (ImageQr != null)
            {
                return ImageQr.PrintQr(data, size);
            }
            return Native(data, size);
        }

        /// <summary>
        /// GS ( k: model 2, module size in dots, error correction Q, store the data, print it.
        /// </summary>
        public static byte[] Native(string data, int size)
        {
            var bytes = Encoding.UTF8.GetBytes(data ?? string.Empty);
            int module = System.Math.Max(1, System.Math.Min(16, size / 50));
            int len = bytes.Length + 3;
            var result = new List<byte>
            {
                Commands.Gs, 0x28, 0x6B, 0x04, 0x00, 0x31, 0x41, 0x32, 0x00,
                Commands.Gs, 0x28, 0x6B, 0x03, 0x00, 0x31, 0x43, (byte)module,
                Commands.Gs, 0x28, 0x6B, 0x03, 0x00, 0x31, 0x45, 0x32,
                Commands.Gs, 0x28, 0x6B, (byte)(len % 256), (byte)(len / 256), 0x31, 0x50, 0x30
            };
            result.AddRange(bytes);
            result.AddRange(new byte[] { Commands.Gs, 0x28, 0x6B, 0x03, 0x00, 0x31, 0x51, 0x30 });
            return result.ToArray();
        }
    }
}
