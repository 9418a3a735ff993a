namespace ApplicationManager.Models
{
    /// <summary>
    /// An empty DeviceId asks SystmOne for a new device; Port is SystmOne's client integration
    /// port on this machine.
    /// </summary>
    class SystmOneIntegrationSettings
    {
        public string DeviceId { get; set; }
        public int Port { get; set; } = 40700;
    }
}
