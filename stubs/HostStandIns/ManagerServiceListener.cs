// Stands in for the Integrate Manager Windows service's local socket (127.0.0.1:666), through
// which a standard user controls the Integrate services and edits their settings files.
using Integrate.SharedFunctions;
using Integrate.SharedSchemas.ServiceManagement;
using IntegrateManagerService.Models;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace HostStandIns
{
    /// <summary>
    /// Keeps a status per service (all "Running" at start) and the settings files in its folder.
    /// </summary>
    public class ManagerServiceListener : ExchangeListener
    {
        private static readonly string[] ServiceNames = { MivabexServices.Manager, MivabexServices.Integrate, MivabexServices.Pms, MivabexServices.Calling };

        private readonly Dictionary<string, string> _statuses = ServiceNames.ToDictionary(name => name, name => "Running");
        private readonly string _settingsFolder;
        private readonly IFileManager _fileManager;
        private readonly ISharedSettingsWorker _settingsWorker;

        public ManagerServiceListener(int port, string settingsFolder, Log log) : base(port, Encoding.ASCII)
        {
            _settingsFolder = settingsFolder;
            _fileManager = new FileManager(log);
            _settingsWorker = new SharedSettingsWorker(log, _fileManager);
        }

        /// <summary>
        /// An unknown service or request gets an empty reply.
        /// </summary>
        protected override string Answer(string request)
        {
            var message = JsonConvert.DeserializeObject<ServiceManagementRequest>(request);
            var service = message.RequestType == ServiceManagementRequestType.SetServiceSettings
                ? (string)JObject.Parse(message.Value)["Process"] : message.Value;
            lock (_statuses)
            {
                if (message.RequestType == ServiceManagementRequestType.GetServices)
                {
                    return JsonConvert.SerializeObject(new LIResponse
                    {
                        Response = ServiceNames.Select(name => new LIServiceObject { Name = name, Status = _statuses[name] }).ToList()
                    });
                }
                if (!ServiceNames.Contains(service))
                {
                    return string.Empty;
                }
                var path = Path.Combine(_settingsFolder, service + "Settings.json");
                switch (message.RequestType)
                {
                    case ServiceManagementRequestType.ServiceControlStart:
                    case ServiceManagementRequestType.ServiceControlRestart:
                        return _statuses[service] = "Running";
                    case ServiceManagementRequestType.ServiceControlStop:
                        return _statuses[service] = "Stopped";
                    case ServiceManagementRequestType.GetServiceSettings:
                        // A missing file is written first with the defaults, as App does for its own.
                        if (!_fileManager.DoesFileExist(path))
                        {
                            _settingsWorker.SetServiceSettings(path, new ServiceSettings { Process = service, Debug = false });
                        }
                        return _fileManager.ReadFile(path);
                    case ServiceManagementRequestType.SetServiceSettings:
                        // Kept as sent, so every field of the service's own settings class survives.
                        _fileManager.WriteFile(path, message.Value);
                        return "OK";
                    default:
                        return string.Empty;
                }
            }
        }
    }
}
