using Integrate.SharedSchemas.Call;
using Integrate.SharedSchemas.ServiceManagement;

namespace ApplicationManager.Interfaces
{
    /// <summary>
    /// Reads and writes each service's settings; a Get returns null when they cannot be had.
    /// </summary>
    interface ISettingsService
    {
        ServiceSettings GetManagerServiceSettings();
        void SetManagerServiceSettings(ServiceSettings settings);
        IntegrateServiceSettings GetIntegrateServiceSettings();
        void SetIntegrateServiceSettings(IntegrateServiceSettings settings);
        PmsServiceSettings GetPmsServiceSettings();
        void SetPmsServiceSettings(PmsServiceSettings settings);
        CallingServiceSettings GetCallingServiceSettings();
        void SetCallingServiceSettings(CallingServiceSettings settings);
    }
}
