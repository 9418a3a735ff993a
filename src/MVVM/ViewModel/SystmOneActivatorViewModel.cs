/*
 * Validates a SystmOne API key through SystmOneActivatorService and shows the device id it
 * returns, which can then be copied to the clipboard. The submit command runs validation on a
 * background task and changes the button text while it runs. Editing the key enables submission,
 * each validation attempt disables it again, and CanCopy follows whether a device id came back.
 * Results are reported through MessageService.
 */
using ApplicationManager.Core;
using ApplicationManager.Models;
using ApplicationManager.Services;
using Integrate.SharedFunctions;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;

namespace ApplicationManager.MVVM.ViewModel
{
    internal class SystmOneActivatorViewModel : Core.ViewModel
    {
        #region ViewModel Properties
        private string _apiKey;
        private string _apiKeyButtonText;
        private string _deviceId;
        private string _errorMessage;
        private bool _canSubmit;
        private bool _canCopy;

        private readonly Log _log;
        private readonly SystmOneActivatorService _activatorService;
        private readonly MessageService _messageService;

        public string ApiKey
        {
            get => _apiKey;
            set
            {
                _apiKey = value;
                // Any assignment, even of the same text, re-enables submission after a validation
                // attempt has disabled it.
                CanSubmit = true;
                OnPropertyChanged("ApiKey");
            }
        }

        public string ApiKeyButtonText
        {
            get => _apiKeyButtonText;
            set
            {
                // Equal values return early, so no change notification is raised.
                if (value == _apiKeyButtonText)
                {
                    return;
                }

                _apiKeyButtonText = value;
                OnPropertyChanged("ApiKeyButtonText");
            }
        }

        public string DeviceId
        {
            get => _deviceId;
            set
            {
                if (value == _deviceId)
                {
                    return;
                }

                _deviceId = value;
                OnPropertyChanged("DeviceId");
            }
        }

        public ICommand SubmitApiKeyCommand { get; set; }

        public ICommand CopyDeviceIdToClipboardCommand { get; set; }

        public string ErrorMessage
        {
            get => _errorMessage;
            set
            {
                _errorMessage = value;
                OnPropertyChanged("ErrorMessage");
            }
        }

        public bool CanSubmit
        {
            get { return _canSubmit; }
            set
            {
                _canSubmit = value;
                OnPropertyChanged("CanSubmit");
            }
        }

        public bool CanCopy
        {
            get => _canCopy;
            set
            {
                _canCopy = value;
                OnPropertyChanged("CanCopy");
            }
        }


        #endregion
        #region ViewModel Constructor
        /// <summary>
        /// ViewModel constructor; services are injected into the constructor for DI
        /// </summary>
        /// <param name="log"></param>
        /// <param name="activatorService"></param>
        /// <param name="messageService"></param>
        public SystmOneActivatorViewModel(Log log, SystmOneActivatorService activatorService, MessageService messageService)
        {
            _log = log;
            _activatorService = activatorService;
            _messageService = messageService;
            ApiKeyButtonText = "Verify Api Key";

            SubmitApiKeyCommand = new RelayCommand(c =>
            {
                // Validation waits on the service, so it runs on a task while the button shows
                // "Verifying...".
                new Task(() =>
                {
                    ApiKeyButtonText = "Verifying...";
                    HandleApiKeyValidation();
                    ApiKeyButtonText = "Verify Api Key";
                }).Start();
            });

            CopyDeviceIdToClipboardCommand = new RelayCommand(c =>
            {
                // Copies the DeviceId set by the last validation.
                Clipboard.SetText(DeviceId);
                _messageService.SendMessage("Device id successfully copied to clipboard", MessageType.Success);
            });
        }
        #endregion

        /// <summary>
        /// Sets and calls all required methods to validate an incoming api key
        /// </summary>
        private void HandleApiKeyValidation()
        {
            // Set our config with an empty structure
            _activatorService.SetIntegrationSettings(new SystmOneIntegrationSettings());

            // Create a request to validate the users api key
            var message = _activatorService.PrepareRequest(ApiKey);
            // Sent before the waiting call so the user can see that a response is pending.
            this._messageService.SendMessage($"Requesting API key validation for {ApiKey}; waiting on SystmOne confirmation", MessageType.Info);

            // Grab the device id from SystmOne
            DeviceId = _activatorService.RetrieveDeviceId(message);
            // Submission stays off after every attempt, whether it succeeded or failed, until
            // ApiKey is set again.
            CanSubmit = false;

            // Validate
            if (!string.IsNullOrEmpty(DeviceId))
            {
                CanCopy = true;
                _messageService.SendMessage("API key successfully validated", MessageType.Success);
                return;
            }

            // Reached when the device id is null or empty, which counts as a failed validation.
            _messageService.SendMessage("API key could not be validated, please check SystmOne is running and code is correct", MessageType.Error);
            // Turns copying off so that an earlier success does not leave it enabled.
            if (CanCopy)
            {
                CanCopy = false;
            }
        }
    }
}
