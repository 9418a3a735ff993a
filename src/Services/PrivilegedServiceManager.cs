using ApplicationManager.Interfaces;
using Integrate.SharedFunctions;
using Integrate.SharedSchemas.ServiceManagement;

namespace ApplicationManager.Services
{
    /// <summary>
    /// Drives services directly through the controller and needs elevated rights.
    /// </summary>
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
            return _serviceController.GetAllMivabexServices();
        }
        public LIServiceObject[] GetAllServiceStatuses()
        {
            return _serviceController.GetAllMivabexServiceStatuses();
        }

        public void RestartService(string serviceName, int delayServiceRestartSeconds = 0, double maxTimeoutSeconds = 60)
        {
            // The delay and timeout arguments are ignored; the fixed values 0 and 60 are always
            // passed.
            _serviceController.RestartService(serviceName, 0, 60);
        }

        public void StartService(string serviceName, double maxTimeoutSeconds = 60)
        {
            // The caller's timeout is ignored; 60 is always passed.
            _serviceController.StartService(serviceName, 60);
        }
        public void StopService(string serviceName, int delayServiceRestartSeconds = 0)
        {
            // The caller's delay is ignored; 0 is always passed.
            _serviceController.StopService(serviceName, 0);
        }
    }
}
