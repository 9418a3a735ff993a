/*
 * Sends a two-line text message as a single UDP datagram to a port on this or another computer,
 * reporting success as a bool instead of throwing.
 */
using Integrate.SharedFunctions;
using System;
using System.Net;
using System.Net.Sockets;
using System.Text;

namespace ApplicationManager.Services
{
    class UdpMessagingService
    {
        private readonly Log _log;

        public UdpMessagingService(Log log)
        {
            _log = log;
        }

        /// <summary>
        /// Sends both lines, joined by CRLF, as one ASCII datagram. An empty computer name sends
        /// to this machine. Returns false and logs the reason on any failure.
        /// </summary>
        public bool SendMessage(int port, string lineOne, string lineTwo, string computerName)
        {
            try
            {
                // Encoding.ASCII turns any non-ASCII character into '?'; for example, "AB" and "C"
                // give the five bytes A, B, CR, LF, C.
                byte[] message = Encoding.ASCII.GetBytes(lineOne + "\r\n" + lineTwo);
                using (var udpClient = new UdpClient())
                {
                    if (string.IsNullOrEmpty(computerName))
                    {
                        udpClient.Send(message, message.Length, new IPEndPoint(IPAddress.Loopback, port));
                    }
                    else
                    {
                        // This overload resolves the computer name to an address before sending.
                        udpClient.Send(message, message.Length, computerName, port);
                    }
                }
                _log.DebugLogMessage(nameof(UdpMessagingService) + " : " + nameof(SendMessage), $"Sent message to {computerName}:{port}");
                return true;
            }
            catch (Exception exception)
            {
                // Every exception, including a failed name lookup, is caught, logged and turned
                // into the false below.
                _log.LogError(nameof(UdpMessagingService) + " : " + nameof(SendMessage), $"Could not send UDP message to {computerName}:{port}. Exception: {exception}");
            }
            return false;
        }
    }
}
