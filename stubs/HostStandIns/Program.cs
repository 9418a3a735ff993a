// Stands in for the host side of the app's two sockets: the Integrate Manager service and
// SystmOne's client integration port.
using Integrate.SharedFunctions;
using System;
using System.Linq;
using System.Threading;

namespace HostStandIns
{
    /// <summary>
    /// HostStandIns.exe [managerPort=666] [settingsFolder=./settings] [apiKey ...]; runs until
    /// Enter or Ctrl+C.
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            var managerPort = 666;
            if (args.Length > 0 && !int.TryParse(args[0], out managerPort))
            {
                Console.Error.WriteLine("Usage: HostStandIns.exe [managerPort=666] [settingsFolder=./settings] [apiKey ...]");
                return 2;
            }
            var settingsFolder = args.Length > 1 ? args[1] : "./settings";
            var apiKeys = args.Skip(2).ToArray();
            var stop = new ManualResetEvent(false);
            Console.CancelKeyPress += (sender, e) =>
            {
                e.Cancel = true;
                stop.Set();
            };
            // A closed stdin reads null at once, so only a real line ends the run.
            new Thread(() =>
            {
                if (Console.ReadLine() != null)
                {
                    stop.Set();
                }
            }) { IsBackground = true }.Start();

            using (var manager = new ManagerServiceListener(managerPort, settingsFolder, new Log("HostStandIns", "1.0")))
            using (var systmOne = new SystmOneListener(40700, apiKeys))
            {
                manager.Start();
                systmOne.Start();
                Console.WriteLine($"Manager service on 127.0.0.1:{managerPort}, SystmOne on 127.0.0.1:40700; Enter or Ctrl+C stops.");
                stop.WaitOne();
            }
            return 0;
        }
    }
}
