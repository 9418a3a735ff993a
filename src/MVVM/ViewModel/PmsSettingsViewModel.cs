/*
 * Edits the PMS service's settings: a comma-separated site list, an analytics switch and a debug
 * flag. Settings are loaded through ISettingsService on construction and on reset, and saved on a
 * background task. The process name and port cannot be edited; both are remembered from the last
 * fetch and written back on save. Each editable setter turns EnableSubmitChanges on, so fetch and
 * save clear it after writing their values back.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using ApplicationManager.Core;
using ApplicationManager.Interfaces;
using ApplicationManager.Services;
using Integrate.SharedFunctions;
using Integrate.SharedSchemas;
using Integrate.SharedSchemas.ServiceManagement;


namespace ApplicationManager.MVVM.ViewModel
{
    internal class PmsSettingsViewModel : Core.ViewModel
    {
        private string _siteListInput;
        private bool _analyticsInput;
        private bool _debug;
        private bool _enableSubmitChanges;
        
        /// <summary>
        /// Set only by FetchSettings and sent back as the Process of the saved settings.
        /// </summary>
        private string _serviceName;
        private int _port;

        private readonly CancellationTokenSource _cancellationTokenSource;
        private readonly Log _log;
        private readonly MessageService _messageService;
        
        public ApplicationManagerSettings Settings { get; set; }
        private ISettingsService _settingsService { get; set; }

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
        
        public bool Analytics
        {
            get => _analyticsInput;
            set
            {
                _analyticsInput = value;
                EnableSubmitChanges = true;
                OnPropertyChanged("Analytics");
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

        public PmsSettingsViewModel(ISettingsService settingsService, CancellationTokenService cancellationTokenService, Log log, MessageService messageService)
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

            // The load runs on a task, so the fields may briefly be unset after the constructor
            // returns.
            this.FetchSettings();

        }

        private void UpdateSettings()
        {
            var task = new Task(() =>
            {
                // Sites are split on commas with all spaces removed from each entry, so "a, b c"
                // saves as ["a", "bc"]; a null list stays null.
                var settings = new PmsServiceSettings()
                {
                    Process = _serviceName,
                    Port = _port,
                    Sites = Sites?.Split(',').Select(site => site.Replace(" ", "")).ToArray(),
                    DataAnalyticsEnabled = Analytics,
                    Debug = Debug
                };

                _settingsService.SetPmsServiceSettings(settings);

                // Shown again joined with ", ", so the example above reads "a, bc".
                Sites = settings.Sites is null ? string.Empty : string.Join(", ", settings.Sites);
                // Has a value here because DataAnalyticsEnabled was just set from the non-nullable
                // Analytics.
                Analytics = settings.DataAnalyticsEnabled.Value;
                Debug = settings.Debug;
                // Cleared last, since the setters above re-enabled it.
                EnableSubmitChanges = false;
                _messageService.SendMessage("Successfully updated settings", MessageType.Success);
            }, _cancellationTokenSource.Token);
            // The error message appears only when the save body throws.
            task.ContinueWith(t => _messageService.SendMessage("Cannot update settings", MessageType.Error), TaskContinuationOptions.OnlyOnFaulted);
            task.Start();
        }

        private void FetchSettings()
        {
            var task = new Task(async  () =>
            {
                var settings = _settingsService.GetPmsServiceSettings();

                if (settings is null)
                {
                    _messageService.SendMessage("Cannot retrieve settings", MessageType.Error);
                    EnableSubmitChanges = false;

                    return;
                }

                // A null site list shows as an empty box.
                Sites = settings.Sites is null ? string.Empty : string.Join(", ", settings.Sites);
                // A missing analytics value reads as off.
                Analytics = settings.DataAnalyticsEnabled.HasValue && settings.DataAnalyticsEnabled.Value;
                Debug = settings.Debug;
                _serviceName = settings.Process;
                _port = settings.Port;

                // Cleared last because each assignment above turned it on.
                EnableSubmitChanges = false;
            });

            task.Start();
        }
    }
}
