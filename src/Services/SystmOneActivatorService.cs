/*
 * Gets a SystmOne device id in two steps that callers run in order. PrepareRequest builds the XML
 * request from an API key and the stored device id. RetrieveDeviceId sends that request over TCP
 * to the loopback port named in the integration settings and pulls the DeviceId out of the reply.
 * Until SetIntegrationSettings replaces them, both steps read a default
 * SystmOneIntegrationSettings.
 */
using ApplicationManager.Models;
using Integrate.SharedFunctions;
using System;
using System.Net;
using System.Text;
using System.Xml;
using System.Xml.Linq;

namespace ApplicationManager.Services
{
    /// <summary>
    /// Asks SystmOne's client integration port on this machine for the device id that belongs to
    /// an API key.
    /// </summary>
    class SystmOneActivatorService
    {
        private readonly Log _log;
        private readonly CancellationTokenService _cancellationTokenService;
        private SystmOneIntegrationSettings _integrationSettings = new SystmOneIntegrationSettings();

        public SystmOneActivatorService(Log log, CancellationTokenService cancellationTokenService)
        {
            _log = log;
            _cancellationTokenService = cancellationTokenService;
        }

        public void SetIntegrationSettings(SystmOneIntegrationSettings integrationSettings)
        {
            _integrationSettings = integrationSettings;
        }

        /// <summary>
        /// An empty device id asks SystmOne to issue one for a new device.
        /// </summary>
        public string PrepareRequest(string apiKey)
        {
            // Each call draws a new RequestId, and DisableFormatting keeps the XML on one line. A
            // null key or device id becomes an empty element rather than being left out.
            return new XElement("ClientIntegrationRequest",
                new XElement("RequestId", Guid.NewGuid().ToString()),
                new XElement("ApiKey", apiKey ?? string.Empty),
                new XElement("DeviceId", _integrationSettings.DeviceId ?? string.Empty)).ToString(SaveOptions.DisableFormatting);
        }

        /// <summary>
        /// Returns null when SystmOne does not answer, refuses the key or answers something
        /// unreadable.
        /// </summary>
        public string RetrieveDeviceId(string request)
        {
            var source = nameof(SystmOneActivatorService) + " : " + nameof(RetrieveDeviceId);
            // A new client is built for every call, always aimed at the loopback address and using
            // UTF-8 text.
            var socketClient = new TcpSocketClient(_log, new IPEndPoint(IPAddress.Loopback, _integrationSettings.Port),
                _cancellationTokenService.CancellationTokenSource, Encoding.UTF8);
            var response = socketClient.SendMessage(request);
            if (string.IsNullOrEmpty(response))
            {
                _log.LogError(source, "No response from SystmOne client integration");
                return null;
            }

            try
            {
                var responseXml = XElement.Parse(response);
                // A reply is accepted only if its root is ClientIntegrationResponse with a
                // non-empty DeviceId child. A reply with another root, or with an Error element
                // and no DeviceId, ends up as null and is logged below.
                var deviceId = responseXml.Name == "ClientIntegrationResponse" ? responseXml.Element("DeviceId")?.Value : null;
                if (string.IsNullOrEmpty(deviceId))
                {
                    _log.LogError(source, $"SystmOne did not issue a device id. Response: {response}");
                    return null;
                }
                return deviceId;
            }
            catch (XmlException exception)
            {
                // Only malformed XML thrown by XElement.Parse is caught here.
                _log.LogError(source, $"Could not read SystmOne response. Exception: {exception}");
                return null;
            }
        }
    }
}
