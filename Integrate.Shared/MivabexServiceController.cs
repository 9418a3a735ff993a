using Integrate.SharedSchemas.ServiceManagement;
using System;
using System.Linq;
using System.ServiceProcess;
using System.Threading;
using System.Threading.Tasks;

namespace Integrate.SharedFunctions
{
    public interface IMivabexServiceController
    {
        string[] GetAllMivabexServices();
        LIServiceObject[] GetAllMivabexServiceStatuses();
        void RestartService(string serviceName, int delaySeconds, double maxTimeoutSeconds);
        void StartService(string serviceName, double maxTimeoutSeconds);
        void StopService(string serviceName, int delaySeconds);
    }

    /// <summary>
    /// Controls the installed Mivabex Windows services; failures throw to the caller.
    /// </summary>
    public class MivabexServiceController : IMivabexServiceController
    {
        private static readonly string[] _serviceNames =
        {
            MivabexServices.Manager, MivabexServices.Integrate, MivabexServices.Pms, MivabexServices.Calling
        };
        private static readonly TimeSpan _stopTimeout = TimeSpan.FromSeconds(60);
        private readonly Log _log;
        private readonly CancellationTokenSource _cancellationTokenSource;

        public MivabexServiceController(Log log, CancellationTokenSource cancellationTokenSource)
        {
            _log = log;
            _cancellationTokenSource = cancellationTokenSource;
        }

        public string[] GetAllMivabexServices()
        {
            return GetInstalled().Select(s => s.ServiceName).ToArray();
        }

        public LIServiceObject[] GetAllMivabexServiceStatuses()
        {
            return GetInstalled()
                .Select(s => new LIServiceObject() { Name = s.ServiceName, Status = s.Status.ToString() })
                .ToArray();
        }

        public void StartService(string serviceName, double maxTimeoutSeconds)
        {
            _log.LogMessage(nameof(MivabexServiceController) + " : " + nameof(StartService), $"Starting {serviceName}");
            using (var service = new ServiceController(serviceName))
            {
                service.Start();
                service.WaitForStatus(ServiceControllerStatus.Running, TimeSpan.FromSeconds(maxTimeoutSeconds));
            }
        }

        public void StopService(string serviceName, int delaySeconds)
        {
            Delay(delaySeconds);
            _log.LogMessage(nameof(MivabexServiceController) + " : " + nameof(StopService), $"Stopping {serviceName}");
            using (var service = new ServiceController(serviceName))
            {
                service.Stop();
                service.WaitForStatus(ServiceControllerStatus.Stopped, _stopTimeout);
            }
        }

        /// <summary>
        /// Stops the service if needed, waits the delay, then starts it again.
        /// </summary>
        public void RestartService(string serviceName, int delaySeconds, double maxTimeoutSeconds)
        {
            _log.LogMessage(nameof(MivabexServiceController) + " : " + nameof(RestartService), $"Restarting {serviceName}");
            using (var service = new ServiceController(serviceName))
            {
                if (service.Status != ServiceControllerStatus.Stopped)
                {
                    service.Stop();
                    service.WaitForStatus(ServiceControllerStatus.Stopped, _stopTimeout);
                }
                Delay(delaySeconds);
                service.Start();
                service.WaitForStatus(ServiceControllerStatus.Running, TimeSpan.FromSeconds(maxTimeoutSeconds));
            }
        }

        private ServiceController[] GetInstalled()
        {
            return ServiceController.GetServices().Where(s => _serviceNames.Contains(s.ServiceName)).ToArray();
        }

        private void Delay(int delaySeconds)
        {
            if (delaySeconds > 0)
            {
                Task.Delay(TimeSpan.FromSeconds(delaySeconds), _cancellationTokenSource.Token).Wait();
            }
        }
    }
}
