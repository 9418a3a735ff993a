/*
 * Implements service management for elevated runs by passing each call straight to the service
 * controller, with names, delays and timeouts unchanged. App registers it in place of the
 * socket-based manager when the process is elevated.
 */
using ApplicationManager.Interfaces;
using Integrate.SharedFunctions;
using Integrate.SharedSchemas.ServiceManagement;

namespace ApplicationManager.Services
{
    class PrivilegedServiceManager : IServiceManager
    {
        private readonly Log _log;
        private readonly IMivabexServiceController _serviceController;

        public PrivilegedServiceManager(Log log, IMivabexServiceController serviceController)
        {
            _log = log;
            _serviceController = serviceController;
        }
        public string[] GetAllServiceNames()
        {
            // Unlike the standard-privilege manager, this mode can list service names.
            return _serviceController.GetAllMivabexServices();
        }
        public LIServiceObject[] GetAllServiceStatuses()
        {
            return _serviceController.GetAllMivabexServiceStatuses();
        }

        public void RestartService(string serviceName, int delayServiceRestartSeconds = 0, double maxTimeoutSeconds = 60)
        {
            _serviceController.RestartService(serviceName, delayServiceRestartSeconds, maxTimeoutSeconds);
        }

        public void StartService(string serviceName, double maxTimeoutSeconds = 60)
        {
            _serviceController.StartService(serviceName, maxTimeoutSeconds);
        }
        public void StopService(string serviceName, int delayServiceRestartSeconds = 0)
        {
            _serviceController.StopService(serviceName, delayServiceRestartSeconds);
        }
    }
}
