using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace Integrate.SharedFunctions
{
    public interface ITcpSocketClient
    {
        string SendMessage(string message);
    }

    /// <summary>
    /// Sends each message over its own connection and returns the whole reply.
    /// </summary>
    public class TcpSocketClient : ITcpSocketClient
    {
        private readonly Log _log;
        private readonly IPEndPoint _endPoint;
        private readonly CancellationTokenSource _cancellationTokenSource;
        private readonly Encoding _encoding;

        public TcpSocketClient(Log log, IPEndPoint endPoint, CancellationTokenSource cancellationTokenSource, Encoding encoding)
        {
            _log = log;
            _endPoint = endPoint;
            _cancellationTokenSource = cancellationTokenSource;
            _encoding = encoding;
        }

        /// <summary>
        /// Returns null when the exchange fails or the token is cancelled.
        /// </summary>
        public string SendMessage(string message)
        {
            try
            {
                var token = _cancellationTokenSource.Token;
                using (var client = new TcpClient(_endPoint.AddressFamily))
                using (token.Register(() => client.Close()))
                {
                    client.ConnectAsync(_endPoint.Address, _endPoint.Port).Wait(token);
                    var stream = client.GetStream();
                    var bytes = _encoding.GetBytes(message ?? string.Empty);
                    stream.Write(bytes, 0, bytes.Length);
                    client.Client.Shutdown(SocketShutdown.Send);
                    using (var reader = new StreamReader(stream, _encoding))
                    {
                        var reply = reader.ReadToEnd();
                        token.ThrowIfCancellationRequested();
                        _log.DebugLogMessage(nameof(TcpSocketClient) + " : " + nameof(SendMessage), $"Received {reply.Length} characters from {_endPoint}");
                        return reply;
                    }
                }
            }
            catch (Exception ex)
            {
                _log.LogError(nameof(TcpSocketClient) + " : " + nameof(SendMessage), $"Message exchange with {_endPoint} failed. Exception: {ex}");
                return null;
            }
        }
    }
}
