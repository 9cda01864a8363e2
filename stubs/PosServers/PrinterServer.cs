// Stands in for a receipt printer on TCP (port 9100): keeps each job's ESC/POS bytes and writes the
// printed text to a file, one file per job.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;

namespace PosServers
{
    public static partial class Servers
    {
        public static readonly List<byte[]> PrinterJobs = new List<byte[]>();
        static TcpListener printerListener;

        static partial void StartPrinter()
        {
            Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
            printerListener = new TcpListener(IPAddress.Loopback, PrinterPort);
            printerListener.Start();
            Task.Run(async () =>
            {
                while (true)
                {
                    var client = await printerListener.AcceptTcpClientAsync();
                    _ = Task.Run(() => PrinterJob(client));
                }
            });
        }

        static async Task PrinterJob(TcpClient client)
        {
            var job = new MemoryStream();
            using (client)
            {
                await client.GetStream().CopyToAsync(job);
            }
            var bytes = job.ToArray();
            if (bytes.Length == 0) return;
            string name;
            lock (PrinterJobs)
            {
                PrinterJobs.Add(bytes);
                name = Path.Combine(DataDir, $"printer-{DateTime.Now:yyyyMMdd-HHmmss}-{PrinterJobs.Count:000}");
            }
            File.WriteAllBytes(name + ".bin", bytes);
            File.WriteAllText(name + ".txt", PrintedText(bytes));
        }

        /// <summary>
        /// The text as it comes out on paper: commands taken out, images and QR codes named.
        /// </summary>
        public static string PrintedText(byte[] b)
        {
            var encoding = Encoding.GetEncoding("windows-1250");
            var text = new StringBuilder();
            var run = new List<byte>();
            void Flush() { text.Append(encoding.GetString(run.ToArray())); run.Clear(); }
            int Arg(int i) => i < b.Length ? b[i] : 0;
            string qr = null;
            for (int i = 0; i < b.Length; i++)
            {
                if (b[i] == 0x1B)
                {
                    Flush();
                    var c = (char)Arg(i + 1);
                    // A real ESC/POS printer takes a different number of argument bytes for each
                    // ESC command; this stub skips one argument byte for every ESC command except
                    // ESC @ and ESC 2 (none) and ESC p (three).
                    i += c == '@' || c == '2' ? 1 : c == 'p' ? 4 : 2;
                }
                else if (b[i] == 0x1D)
                {
                    Flush();
                    var c = (char)Arg(i + 1);
                    if (c == 'V') i += Arg(i + 2) >= 65 ? 3 : 2;
                    else if (c == 'v')
                    {
                        int width = Arg(i + 4) + Arg(i + 5) * 256, height = Arg(i + 6) + Arg(i + 7) * 256;
                        // A real printer prints the raster image. This stub only writes a
                        // placeholder whose width is in dots (bytes times 8), so xL=48, xH=0 gives
                        // 384.
                        text.Append(width * height == 0 ? "" : $"[slika {width * 8}x{height}]");
                        i += 7 + width * height;
                    }
                    else if (c == '(')
                    {
                        int len = Arg(i + 3) + Arg(i + 4) * 256;
                        if (Arg(i + 2) == 'k' && Arg(i + 6) == 0x50) qr = Encoding.UTF8.GetString(b, i + 8, len - 3);
                        if (Arg(i + 2) == 'k' && Arg(i + 6) == 0x51) text.Append($"[QR {qr}]");
                        i += 4 + len;
                    }
                    else i += c == 'W' || c == 'L' ? 3 : 2;
                }
                else if (b[i] == 0x0A) { Flush(); text.Append('\n'); }
                else if (b[i] >= 0x20) run.Add(b[i]);
            }
            Flush();
            return text.ToString();
        }
    }
}
