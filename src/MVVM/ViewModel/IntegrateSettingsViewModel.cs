/*
 * Edits the Integrate service's settings: a server URL, a client id, a comma-separated site list
 * and a debug flag, loaded and saved through ISettingsService on background tasks. The constructor
 * fetches once, and the reset command fetches again, which discards unsaved edits. Each editable
 * setter turns EnableSubmitChanges on, so fetch and save both turn it off after writing their
 * values back. The port cannot be edited here; it is remembered from the last fetch and written
 * back unchanged on save.
 */
using System;
using System.Linq;
using System.Security.Principal;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using ApplicationManager.Core;
using ApplicationManager.Interfaces;
using ApplicationManager.Services;
using Integrate.SharedFunctions;
using Integrate.SharedSchemas;
using Integrate.SharedSchemas.ServiceManagement;
using System.Text.RegularExpressions;


namespace ApplicationManager.MVVM.ViewModel
{
    internal class IntegrateSettingsViewModel : Core.ViewModel
    {
        private string _serverUrlInput;
        private string _mivabexClientIdInput;
        private string _siteListInput;
        private bool _debug;
        private bool _enableSubmitChanges;
        
        /// <summary>
        /// Set only by FetchSettings and passed through unchanged by UpdateSettings.
        /// </summary>
        private int _port;

        private readonly CancellationTokenSource _cancellationTokenSource;
        private readonly Log _log;
        private readonly MessageService _messageService;
        
        public ApplicationManagerSettings Settings { get; set; }
        private ISettingsService _settingsService { get; set; }

        public string ServerUrl
        {
            get => _serverUrlInput;
            set
            {
                _serverUrlInput = value;
                EnableSubmitChanges = true;
                OnPropertyChanged("ServerUrl");
            }
        }
        public string ClientId
        {
            get => _mivabexClientIdInput;
            set
            {
                _mivabexClientIdInput = value;
                ServerUrl = ValidateUrl(value + ".integration-host.example");
                EnableSubmitChanges = true;
                OnPropertyChanged("ClientId");
            }
        }
        public string Sites
        {
            get => _siteListInput;
            set
            {
                _siteListInput = value;
                EnableSubmitChanges = true;
                OnPropertyChanged("Sites");
            }
        }
        public bool Debug
        {
            get => _debug;
            set
            {
                _debug = value;
                EnableSubmitChanges = true;
                OnPropertyChanged("Debug");
            }
        }

        public bool EnableSubmitChanges
        {
            get => _enableSubmitChanges;
            set
            {
                _enableSubmitChanges = value;
                OnPropertyChanged("EnableSubmitChanges");
            }
        }


        public ICommand UpdateSettingsCommand { get; set; }
        public ICommand ResetSettingsCommand { get; set; }

        public IntegrateSettingsViewModel(ISettingsService settingsService, CancellationTokenService cancellationTokenService, Log log, MessageService messageService)
        {
            _settingsService = settingsService;
            _cancellationTokenSource = cancellationTokenService.CancellationTokenSource;
            _log = log;
            _messageService = messageService;

            UpdateSettingsCommand = new RelayCommand(o=>
            {
                this.UpdateSettings();
            });

            ResetSettingsCommand = new RelayCommand(o =>
            {
                this.FetchSettings();
            });

            // The load runs on a task, so the properties may still be unset when the constructor
            // returns.
            this.FetchSettings();

        }

        private void UpdateSettings()
        {
            var task = new Task(() =>
            {
                // Sites are split on commas and every space inside an entry is removed, so "north,
                // south site" saves as ["north", "southsite"]; the URL is normalized again in case
                // it was typed directly.
                var settings = new IntegrateServiceSettings()
                {
                    Process = MivabexServices.Integrate,
                    Port = _port,
                    Sites = Sites?.Split(',').Select(site => site.Replace(" ", "")).ToArray(),
                    MivabexClientId = ClientId,
                    ServerUrl = ValidateUrl(ServerUrl),
                    Debug = Debug
                };

                _settingsService.SetIntegrateServiceSettings(settings);

                Sites = settings.Sites is null ? string.Empty : string.Join(", ", settings.Sites);
                // ClientId is assigned before ServerUrl because the ClientId setter overwrites
                // ServerUrl; the next line then restores the saved URL.
                ClientId = settings.MivabexClientId;
                ServerUrl = settings.ServerUrl;
                Debug = settings.Debug;
                // Must come last, because each setter above switched it back on.
                EnableSubmitChanges = false;
                _messageService.SendMessage("Successfully updated settings", MessageType.Success);
            }, _cancellationTokenSource.Token);
            // Reports an error only when the save body throws; a successful or cancelled task
            // skips this continuation.
            task.ContinueWith(t => _messageService.SendMessage("Cannot update settings", MessageType.Error), TaskContinuationOptions.OnlyOnFaulted);
            task.Start();
        }

        private void FetchSettings()
        {
            // A null result from the service is reported as an error and leaves the current values
            // in place.
            var task = new Task(async  () =>
            {
                var settings = _settingsService.GetIntegrateServiceSettings();

                if (settings is null)
                {
                    _messageService.SendMessage("Cannot retrieve settings", MessageType.Error);
                    EnableSubmitChanges = false;

                    return;
                }

                Sites = settings.Sites is null ? string.Empty : string.Join(", ", settings.Sites);
                // Same order as in UpdateSettings, so the stored URL is shown rather than one
                // rebuilt from the id.
                ClientId = settings.MivabexClientId;
                ServerUrl = settings.ServerUrl;
                Debug = settings.Debug;
                _port = settings.Port;

                EnableSubmitChanges = false;
            });

            task.Start();
        }

        /// <summary>
        /// Returns the default address for null or empty input, returns an https URL that already
        /// has the path as is, appends the path to a bare https host, and otherwise adds both the
        /// scheme and the path.
        /// </summary>
        private string ValidateUrl(string url)
        {
            if (string.IsNullOrEmpty(url))
            {
                return "https://default.integration-host.example/api/integration-request/parental-nagging";
            }

            string pattern1 = "^https:\\/\\/[0-9a-zA-Z.:-]{1,}\\/api\\/integration-request\\/parental-nagging";
            var regex1 = new Regex(pattern1);

            if (regex1.Matches(url).Count > 0)
            {
                return url;
            }
            
            string pattern2 = "^https:\\/\\/[0-9a-zA-Z.:-]{1,}";
            var regex2 = new Regex(pattern2);

            if (regex2.Matches(url).Count > 0)
            {
                return url + "/api/integration-request/parental-nagging";
            }
            
            return "https://" + url + "/api/integration-request/parental-nagging";
        }
    }
}
