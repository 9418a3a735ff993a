using Integrate.SharedSchemas.ServiceManagement;

namespace ApplicationManager.Interfaces
{
    interface IServiceManager
    {
        string[] GetAllServiceNames();
        LIServiceObject[] GetAllServiceStatuses();
        void RestartService(string serviceName, int delayServiceRestartSeconds = 0, double maxTimeoutSeconds = 60);
        void StartService(string serviceName, double maxTimeoutSeconds = 60);
        void StopService(string serviceName, int delayServiceRestartSeconds = 0);
    }
}
