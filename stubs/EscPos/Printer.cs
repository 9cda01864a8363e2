// The receipt printer library (ESC/POS): a printer keeps the commands of one job in a buffer.
using System;
using System.Collections.Generic;
using System.Text;
using EscPos.EpsonCommands;
using EscPos.Interfaces.Printer;

namespace EscPos
{
    public enum SirinaPapira
    {
        P576,
        P832
    }

    public enum TipStampaca
    {
        Temički
    }

    /// <summary>
    /// Collects the ESC/POS bytes of one job; the subclass sends them to the device in PrintDocument.
    /// </summary>
    public abstract class Printer : IPrinter
    {
        private readonly List<byte> _buffer = new List<byte>();

        static Printer()
        {
            Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
        }

        protected Printer(string printerName, string encoding)
        {
            PrinterName = printerName;
            Encoding = Encoding.GetEncoding(encoding);
        }

        public static SirinaPapira SirinaPapira { get; set; } = SirinaPapira.P576;
        public static TipStampaca TipStampaca { get; set; } = TipStampaca.Temički;
        public static bool IsBlueTooth { get; set; }

        public string PrinterName { get; }
        public Encoding Encoding { get; }

        /// <summary>
        /// Characters on a line in the normal font: 576 dots hold 48, 832 dots 69.
        /// </summary>
        public int Columns => SirinaPapira == SirinaPapira.P576 ? 48 : 69;

        public abstract void InitializePrint();
        public abstract void PrintDocument();

        /// <summary>
        /// Reset the printer and select code page 1250 (ESC t 45).
        /// </summary>
        public byte[] GetInititializeCommand()
        {
            return Commands.Combine(Commands.Initialize, Commands.CodePage1250);
        }

        public byte[] GetBuffer()
        {
            return _buffer.ToArray();
        }

        public void Clear()
        {
            _buffer.Clear();
        }

        public void Append(byte[] bytes)
        {
            _buffer.AddRange(bytes);
        }

        public void Append(string text)
        {
            _buffer.AddRange(Encoding.GetBytes(text ?? string.Empty));
        }

        public void AppendLine(string text)
        {
            Append(text);
            NewLine();
        }

        public void NewLine()
        {
            _buffer.Add(Commands.LineFeed);
        }

        public void NewLines(int lines)
        {
            for (int i = 0; i < lines; i++) NewLine();
        }

        public void AlignLeft() => Append(Commands.Align(0));
        public void AlignCenter() => Append(Commands.Align(1));
        public void AlignRight() => Append(Commands.Align(2));

        public void BoldMode(bool on) => Append(Commands.Bold(on));

        public void DoubleSize(bool on) => Append(Commands.DoubleSize(on));

        /// <summary>
        /// A line of dashes across the paper.
        /// </summary>
        public void Separator()
        {
            AppendLine(new string('-', Columns));
        }

        /// <summary>
        /// Left text and right text on one line, the right one flush with the edge.
        /// </summary>
        public void Columns2(string left, string right)
        {
            left = left ?? string.Empty;
            right = right ?? string.Empty;
            int space = Columns - left.Length - right.Length;
            if (space < 1)
            {
                AppendLine(left);
                AppendLine(right.PadLeft(Columns));
                return;
            }
            AppendLine(left + new string(' ', space) + right);
        }

        /// <summary>
        /// The QR code of the data, centred: as an image when a QR encoder is set, else the
        /// printer's own QR command.
        /// </summary>
        public void Qr(string data, int size)
        {
            AlignCenter();
            Append(QrCode.Print(data, size));
            NewLine();
            AlignLeft();
        }

        public void FullPaperCut()
        {
            Append(Commands.FullCut);
        }
    }
}
