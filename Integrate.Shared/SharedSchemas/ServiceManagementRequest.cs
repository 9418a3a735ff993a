using Newtonsoft.Json;

namespace Integrate.SharedSchemas.ServiceManagement
{
    public enum ServiceManagementRequestType
    {
        GetServices,
        ServiceControlStart,
        ServiceControlStop,
        ServiceControlRestart,
        GetServiceSettings,
        SetServiceSettings
    }

    /// <summary>
    /// A request to the Manager service; Value is a service name, a settings JSON or null.
    /// </summary>
    public class ServiceManagementRequest
    {
        public ServiceManagementRequest(ServiceManagementRequestType requestType, string value)
        {
            RequestType = requestType;
            Value = value;
        }

        public ServiceManagementRequestType RequestType { get; }
        public string Value { get; }

        public override string ToString()
        {
            return JsonConvert.SerializeObject(this);
        }
    }
}
