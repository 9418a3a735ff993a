/*
 * Implements ISettingsService for a standard user by going through the Manager service. Every get
 * and every set becomes one ServiceManagementRequest, sent as text over the injected socket
 * client. The reply is either the settings JSON or an acknowledgement. The four public pairs
 * differ only in the settings type and the service name they hand to the two private helpers.
 */
using ApplicationManager.Interfaces;
using Integrate.SharedFunctions;
using Integrate.SharedSchemas.Call;
using Integrate.SharedSchemas.ServiceManagement;
using Newtonsoft.Json;
using System;

namespace ApplicationManager.Services
{
    /// <summary>
    /// Asks the Manager service over the socket for each service's settings and sends it the
    /// edited settings to save.
    /// </summary>
    class NonPrivilegedSettingsService : ISettingsService
    {
        private readonly Log _log;
        private readonly ITcpSocketClient _socketClient;

        public NonPrivilegedSettingsService(Log log, ITcpSocketClient socketClient)
        {
            _log = log;
            _socketClient = socketClient;
        }

        public ServiceSettings GetManagerServiceSettings() => GetSettings<ServiceSettings>(MivabexServices.Manager);
        public void SetManagerServiceSettings(ServiceSettings settings) => SetSettings(settings);
        public IntegrateServiceSettings GetIntegrateServiceSettings() => GetSettings<IntegrateServiceSettings>(MivabexServices.Integrate);
        public void SetIntegrateServiceSettings(IntegrateServiceSettings settings) => SetSettings(settings);
        public PmsServiceSettings GetPmsServiceSettings() => GetSettings<PmsServiceSettings>(MivabexServices.Pms);
        public void SetPmsServiceSettings(PmsServiceSettings settings) => SetSettings(settings);
        public CallingServiceSettings GetCallingServiceSettings() => GetSettings<CallingServiceSettings>(MivabexServices.Calling);
        public void SetCallingServiceSettings(CallingServiceSettings settings) => SetSettings(settings);

        /// <summary>
        /// Returns null when no reply comes or the reply does not parse.
        /// </summary>
        private T GetSettings<T>(string serviceName) where T : class
        {
            // Only the JSON parse is inside the try, so anything thrown while sending reaches the
            // caller.
            var response = _socketClient.SendMessage(new ServiceManagementRequest(ServiceManagementRequestType.GetServiceSettings, serviceName).ToString());
            try
            {
                // An empty or missing reply gives null without logging, unlike a reply that fails
                // to parse.
                return string.IsNullOrEmpty(response) ? null : JsonConvert.DeserializeObject<T>(response);
            }
            catch (JsonException ex)
            {
                _log.LogError($"{nameof(NonPrivilegedSettingsService)} : {nameof(GetSettings)}", $"An exception occurred attempting to parse the settings of {serviceName} {ex}");
                return null;
            }
        }

        /// <summary>
        /// Throws when the Manager service does not reply, so callers report success only after a
        /// real save.
        /// </summary>
        private void SetSettings<T>(T settings)
        {
            // Unlike GetSettings, no service name goes into this request; it carries only the
            // serialized settings.
            var response = _socketClient.SendMessage(new ServiceManagementRequest(ServiceManagementRequestType.SetServiceSettings, JsonConvert.SerializeObject(settings)).ToString());
            // Any non-empty reply counts as success; its content is not checked.
            if (string.IsNullOrEmpty(response))
            {
                throw new InvalidOperationException("The Manager service did not reply to the settings request");
            }
        }
    }
}
