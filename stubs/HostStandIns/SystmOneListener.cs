// Stands in for SystmOne's client integration port (127.0.0.1:40700), which issues a device id
// for an accepted API key.
using System;
using System.Collections.Generic;
using System.Text;
using System.Xml.Linq;

namespace HostStandIns
{
    /// <summary>
    /// Answers a ClientIntegrationRequest with the device id of its API key, issued once per key;
    /// any other key gets an Error and no DeviceId.
    /// </summary>
    public class SystmOneListener : ExchangeListener
    {
        private readonly HashSet<string> _apiKeys;
        private readonly Dictionary<string, string> _deviceIds = new Dictionary<string, string>();

        public SystmOneListener(int port, IEnumerable<string> apiKeys) : base(port, Encoding.UTF8)
        {
            _apiKeys = new HashSet<string>(apiKeys);
        }

        protected override string Answer(string request)
        {
            var requestXml = XElement.Parse(request);
            var apiKey = (string)requestXml.Element("ApiKey");
            var response = new XElement("ClientIntegrationResponse", new XElement("RequestId", (string)requestXml.Element("RequestId")));
            if (apiKey is null || !_apiKeys.Contains(apiKey))
            {
                response.Add(new XElement("Error", "API key not recognised"));
                return response.ToString(SaveOptions.DisableFormatting);
            }
            lock (_deviceIds)
            {
                if (!_deviceIds.TryGetValue(apiKey, out var deviceId))
                {
                    deviceId = Guid.NewGuid().ToString();
                    _deviceIds[apiKey] = deviceId;
                }
                response.Add(new XElement("DeviceId", deviceId));
            }
            return response.ToString(SaveOptions.DisableFormatting);
        }
    }
}
