/*
 * Implements service management for standard-privilege runs by sending ServiceManagementRequest
 * strings through the shared socket client. The control methods send a request and discard the
 * reply. GetAllServiceStatuses deserialises the reply as JSON into an LIResponse. Listing service
 * names is not supported in this mode and throws.
 */
using ApplicationManager.Interfaces;
using Integrate.SharedFunctions;
using Integrate.SharedSchemas.ServiceManagement;
using IntegrateManagerService.Models;
using Newtonsoft.Json;
using System;

namespace ApplicationManager.Services
{
    class NonPrivilegedServiceManager : IServiceManager
    {
        private readonly Log _log;
        private readonly ITcpSocketClient _socketClient;

        public NonPrivilegedServiceManager(Log log, ITcpSocketClient socketClient)
        {
            _log = log;
            _socketClient = socketClient;
        }
        public string[] GetAllServiceNames()
        {
            throw new NotSupportedException();
        }

        public LIServiceObject[] GetAllServiceStatuses()
        {
            LIServiceObject[] serviceStatuses = null;
            // The send sits outside the try, so a socket failure reaches the caller, while a reply
            // that fails to parse is logged and yields null.
            var serviceStatusResponseString = _socketClient.SendMessage(new ServiceManagementRequest(ServiceManagementRequestType.GetServices, null).ToString());
            try
            {
                LIResponse serviceStatusResponse = JsonConvert.DeserializeObject<LIResponse>(serviceStatusResponseString);
                // A null reply or a missing Response list also leaves the result null rather than
                // empty.
                if (serviceStatusResponse?.Response != null)
                    serviceStatuses = serviceStatusResponse.Response.ToArray();
            }
            catch (Exception ex)
            {
                _log.LogError($"{nameof(NonPrivilegedServiceManager)} : {nameof(GetAllServiceStatuses)}", $"An exception occurred attempting to parse service status response {ex}");
            }
            return serviceStatuses;
        }

        public void RestartService(string processName, int delayServiceRestartSeconds = 0, double maxTimeoutSeconds = 60)
        {
            // The reply is discarded, so the caller gets no confirmation that the restart
            // happened.
            _ = _socketClient.SendMessage(new ServiceManagementRequest(ServiceManagementRequestType.ServiceControlRestart, processName).ToString());
        }

        public void StartService(string processName, double maxTimeoutSeconds = 60)
        {
            _ = _socketClient.SendMessage(new ServiceManagementRequest(ServiceManagementRequestType.ServiceControlStart, processName).ToString());
        }

        public void StopService(string processName, int delayServiceRestartSeconds = 0)
        {
            _ = _socketClient.SendMessage(new ServiceManagementRequest(ServiceManagementRequestType.ServiceControlStop, processName).ToString());
        }
    }
}
