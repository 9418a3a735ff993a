// Stands in for the socket side of the host programs the app calls: one exchange per connection,
// as TcpSocketClient makes it (write, shut down sending, read the reply to the end).
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;

namespace HostStandIns
{
    /// <summary>
    /// Reads each request to the end of its stream, writes the answer and closes; a request that
    /// cannot be answered is closed with an empty reply.
    /// </summary>
    public abstract class ExchangeListener : IDisposable
    {
        private readonly TcpListener _listener;
        private readonly Encoding _encoding;

        protected ExchangeListener(int port, Encoding encoding)
        {
            _listener = new TcpListener(IPAddress.Loopback, port);
            _encoding = encoding;
        }

        public void Start()
        {
            _listener.Start();
            Task.Run(AcceptLoop);
        }

        public void Stop() => _listener.Stop();

        public void Dispose() => Stop();

        protected abstract string Answer(string request);

        private async Task AcceptLoop()
        {
            while (true)
            {
                TcpClient client;
                try
                {
                    client = await _listener.AcceptTcpClientAsync();
                }
                catch (Exception)
                {
                    // Stop() ends the pending accept.
                    return;
                }
                _ = Task.Run(() => Serve(client));
            }
        }

        private void Serve(TcpClient client)
        {
            using (client)
            {
                try
                {
                    var stream = client.GetStream();
                    var request = new MemoryStream();
                    stream.CopyTo(request);
                    var reply = _encoding.GetBytes(Answer(_encoding.GetString(request.ToArray())) ?? string.Empty);
                    stream.Write(reply, 0, reply.Length);
                }
                catch (Exception ex)
                {
                    Console.Error.WriteLine($"{GetType().Name}: {ex.Message}");
                }
            }
        }
    }
}
