/*
 * Bundles the values that SocketClientService computes in a static helper, so they can travel
 * through one constructor chain.
 */
using Integrate.SharedFunctions;
using System.Net;
using System.Text;
using System.Threading;

namespace ApplicationManager.Core
{
    class TcpSocketClientParameters
    {
        public Log Log { get; set; }
        public IPEndPoint IpEndPoint { get; set; }
        public CancellationTokenSource CancellationTokenSource { get; set; }
        public Encoding Encoding { get; set; }
    }
}
