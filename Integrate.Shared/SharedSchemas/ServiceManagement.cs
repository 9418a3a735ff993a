namespace Integrate.SharedSchemas.ServiceManagement
{
    /// <summary>
    /// Windows service names, plus the Application Manager's own process name.
    /// </summary>
    public static class MivabexServices
    {
        public const string ApplicationManager = "ApplicationManager";
        public const string Manager = "IntegrateManagerService";
        public const string Integrate = "IntegrateService";
        public const string Pms = "IntegratePmsService";
        public const string Calling = "IntegrateCallingService";
    }

    public static class MivabexServiceTcpPorts
    {
        public const int Calling = 667;
    }

    /// <summary>
    /// Settings shared by every service.
    /// </summary>
    public class ServiceSettings
    {
        public string Process { get; set; }
        public int Port { get; set; }
        public bool Debug { get; set; }
    }

    public class IntegrateServiceSettings : ServiceSettings
    {
        public string[] Sites { get; set; }
        public string MivabexClientId { get; set; }
        public string ServerUrl { get; set; }
    }

    public class PmsServiceSettings : ServiceSettings
    {
        public string[] Sites { get; set; }
        public bool? DataAnalyticsEnabled { get; set; }
    }

    /// <summary>
    /// One service and its status as text.
    /// </summary>
    public class LIServiceObject
    {
        public string Name { get; set; }
        public string Status { get; set; }
    }
}
