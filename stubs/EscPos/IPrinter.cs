// The receipt printer library (ESC/POS): what a report writes to.
namespace EscPos.Interfaces.Printer
{
    public interface IPrinter
    {
        int Columns { get; }
        void Append(byte[] bytes);
        void Append(string text);
        void AppendLine(string text);
        void NewLine();
        void NewLines(int lines);
        void AlignLeft();
        void AlignCenter();
        void AlignRight();
        void BoldMode(bool on);
        void DoubleSize(bool on);
        void Separator();
        void Columns2(string left, string right);
        void Qr(string data, int size);
    }
}
