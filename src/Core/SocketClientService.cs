/*
 * Preconfigures the shared TCP client. A static helper builds the endpoint, picks ASCII encoding
 * and takes the shared cancellation source, and the first constructor chains these values into the
 * base constructor through a parameters object.
 */
using ApplicationManager.Services;
using Integrate.SharedFunctions;
using System;
using System.Linq;
using System.Net;
using System.Text;

namespace ApplicationManager.Core
{
    class SocketClientService : TcpSocketClient
    {
        public SocketClientService(Log log, CancellationTokenService cancellationTokenService) 
            : this(ConfigureBaseParameters(log, cancellationTokenService))
        {
        }

        public SocketClientService(TcpSocketClientParameters parameters) : 
            base(parameters.Log, parameters.IpEndPoint, parameters.CancellationTokenSource, parameters.Encoding)
        {
        }

        private static TcpSocketClientParameters ConfigureBaseParameters(Log log, CancellationTokenService cancellationTokenService)
        {
            // The dotted string is split into its four parts and each part is converted to a byte
            // to form the address; the port is fixed.
            string loopBack = "127.0.0.1";
            var ipEndPoint = new IPEndPoint(
                new IPAddress(loopBack.Split('.').Select(s => Convert.ToByte(s)).ToArray()), 666);

            // Characters outside ASCII are replaced when messages are encoded.
            Encoding encoding = Encoding.ASCII;

            return new TcpSocketClientParameters()
            {
                Log = log,
                IpEndPoint = ipEndPoint,
                CancellationTokenSource = cancellationTokenService.CancellationTokenSource,
                Encoding = encoding
            };
        }
    }
}
