using Integrate.SharedSchemas.ServiceManagement;
using System.Collections.Generic;

namespace Integrate.SharedSchemas.Call
{
    /// <summary>
    /// Settings of the Calling service.
    /// </summary>
    public class CallingServiceSettings : ServiceSettings
    {
        public CallTypeReceivers CallTypeReceivers { get; set; }
        public CallTypeServers CallTypeServers { get; set; }
        public List<CallingSettingsDevices> CallDevices { get; set; }
        public List<Coms> Coms { get; set; }
        public List<CallingSettingsServices> Services { get; set; }
    }

    public class CallTypeReceivers
    {
        public bool EmisUdp { get; set; }
        public bool RemoteCall { get; set; }
        public bool EnlCall { get; set; }
        public bool ComPort { get; set; }
    }

    public class CallTypeServers
    {
        public bool DsCall { get; set; }
        public bool EnlCall { get; set; }
    }

    public class CallingSettingsDevices
    {
        public string Ip { get; set; }
        public string Name { get; set; }
        public string Type { get; set; }
    }

    public class Coms
    {
        public string ComPort { get; set; }
        public int BaudRate { get; set; }
    }

    public class CallingSettingsServices
    {
        public string Name { get; set; }
        public bool Active { get; set; }
    }
}
