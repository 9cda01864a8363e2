// The receipt printer library (ESC/POS): a network printer reached over TCP at "host:port".
using System;
using System.Net.Sockets;
using System.Threading.Tasks;

namespace EscPos
{
    public class PrinterSocket : Printer
    {
        private const int ConnectTimeout = 5000;
        private readonly string _host;
        private readonly string _port;
        private TcpClient _client;
        private NetworkStream _stream;

        /// <summary>
        /// Only keeps the address; the connection opens in InitializePrint(Async).
        /// </summary>
        public PrinterSocket(string printerName) : base(printerName, "windows-1250")
        {
            int colon = printerName.LastIndexOf(':');
            _host = colon < 0 ? printerName : printerName.Substring(0, colon);
            _port = colon < 0 ? "9100" : printerName.Substring(colon + 1);
        }

        public override void InitializePrint()
        {
            InitializePrintAsync().GetAwaiter().GetResult();
        }

        /// <summary>
        /// Opens a new connection and sends the initialize command.
        /// </summary>
        public async Task InitializePrintAsync()
        {
            Close();
            _client = new TcpClient();
            var connect = _client.ConnectAsync(_host, int.Parse(_port));
            if (await Task.WhenAny(connect, Task.Delay(ConnectTimeout)) != connect)
            {
                _client.Close();
                throw new TimeoutException($"Štampač {_host}:{_port} se ne javlja");
            }
            await connect;
            _stream = _client.GetStream();
            var init = GetInititializeCommand();
            await _stream.WriteAsync(init, 0, init.Length);
        }

        public override void PrintDocument()
        {
            var buffer = GetBuffer();
            _stream.Write(buffer, 0, buffer.Length);
            _stream.Flush();
        }

        public void Close()
        {
            Clear();
            try
            {
                _client?.Client?.Shutdown(SocketShutdown.Send);
            }
            catch (SocketException)
            {
            }
            catch (ObjectDisposedException)
            {
            }
            _stream?.Dispose();
            _client?.Close();
            _stream = null;
            _client = null;
        }
    }
}
