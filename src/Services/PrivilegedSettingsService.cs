/*
 * Implements ISettingsService for an elevated user without involving the Manager service. Each get
 * reads, and each set writes, the service's JSON settings file through the shared settings worker.
 * After writing, a set asks the service manager to restart that service. The public methods only
 * pick the settings type and service name for the two private helpers, which share one path rule.
 */
using ApplicationManager.Interfaces;
using Integrate.SharedFunctions;
using Integrate.SharedSchemas.Call;
using Integrate.SharedSchemas.ServiceManagement;

namespace ApplicationManager.Services
{
    /// <summary>
    /// Reads and writes each service's settings file directly and restarts the service after a
    /// save so it loads the change. Needs elevated rights.
    /// </summary>
    class PrivilegedSettingsService : ISettingsService
    {
        private readonly Log _log;
        private readonly ISharedSettingsWorker _settingsWorker;
        private readonly IServiceManager _serviceManager;

        public PrivilegedSettingsService(Log log, ISharedSettingsWorker settingsWorker, IServiceManager serviceManager)
        {
            _log = log;
            _settingsWorker = settingsWorker;
            _serviceManager = serviceManager;
        }

        public ServiceSettings GetManagerServiceSettings() => GetSettings<ServiceSettings>(MivabexServices.Manager);
        public void SetManagerServiceSettings(ServiceSettings settings) => SetSettings(MivabexServices.Manager, settings);
        public IntegrateServiceSettings GetIntegrateServiceSettings() => GetSettings<IntegrateServiceSettings>(MivabexServices.Integrate);
        public void SetIntegrateServiceSettings(IntegrateServiceSettings settings) => SetSettings(MivabexServices.Integrate, settings);
        public PmsServiceSettings GetPmsServiceSettings() => GetSettings<PmsServiceSettings>(MivabexServices.Pms);
        public void SetPmsServiceSettings(PmsServiceSettings settings) => SetSettings(MivabexServices.Pms, settings);
        public CallingServiceSettings GetCallingServiceSettings() => GetSettings<CallingServiceSettings>(MivabexServices.Calling);
        public void SetCallingServiceSettings(CallingServiceSettings settings) => SetSettings(MivabexServices.Calling, settings);

        /// <summary>
        /// Same folder and naming as the UI settings file that App reads.
        /// </summary>
        private static string SettingsPath(string serviceName)
        {
            // The service name is followed directly by "Settings.json", with no separator, so a
            // name N gives the file NSettings.json in that folder.
            return "C:\\Mivabex\\Integrate\\Settings\\" + serviceName + "Settings.json";
        }

        private T GetSettings<T>(string serviceName) where T : class
        {
            // Nothing is caught here, so how a missing or unreadable file turns out is left
            // entirely to the worker.
            return _settingsWorker.GetServiceSettings<T>(SettingsPath(serviceName));
        }

        private void SetSettings<T>(string serviceName, T settings) where T : class
        {
            // The write comes before the log line and the restart; if it throws, neither of them
            // happens.
            _settingsWorker.SetServiceSettings(SettingsPath(serviceName), settings);
            _log.LogMessage(nameof(PrivilegedSettingsService) + " : " + nameof(SetSettings), $"Settings saved for {serviceName}; restarting the service");
            _serviceManager.RestartService(serviceName);
        }
    }
}
