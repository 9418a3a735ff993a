/*
 * Edits the Manager service's settings, where only the debug flag can be changed. Settings are
 * loaded through ISettingsService on construction and on reset, and saved on a background task.
 * The port read by the fetch is sent back unchanged, with the process fixed to the Manager
 * service. The Debug setter re-enables submission, so fetch and save both switch
 * EnableSubmitChanges off after writing values back.
 */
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
    internal class ManagerSettingsViewModel : Core.ViewModel
    {

        private bool _debug;
        private bool _enableSubmitChanges;
        private string _serviceName;
        /// <summary>
        /// Kept from the last fetch so a save writes the same port back.
        /// </summary>
        private int _port;

        private readonly CancellationTokenSource _cancellationTokenSource;
        private readonly Log _log;
        private readonly MessageService _messageService;
        
        private ISettingsService _settingsService { get; set; }

        /// <summary>
        /// Every assignment enables submission, including those made by fetch and save.
        /// </summary>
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

        public ManagerSettingsViewModel(ISettingsService settingsService, CancellationTokenService cancellationTokenService, Log log, MessageService messageService)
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

            // The fetch runs on its own task, so Debug may still be false when construction
            // returns.
            this.FetchSettings();

        }

        private void UpdateSettings()
        {
            // Created with the shared cancellation token; the continuation below reports an error
            // only if this body throws.
            var task = new Task(() =>
            {
                var settings = new ServiceSettings()
                {
                    Process = MivabexServices.Manager,
                    Port = _port,
                    Debug = Debug
                };

                _settingsService.SetManagerServiceSettings(settings);

                // Writing the value back enables submission through the setter, which is why the
                // next line clears it.
                Debug = settings.Debug;
                EnableSubmitChanges = false;
                _messageService.SendMessage("Successfully updated settings", MessageType.Success);
            }, _cancellationTokenSource.Token);
            task.ContinueWith(t => _messageService.SendMessage("Cannot update settings", MessageType.Error), TaskContinuationOptions.OnlyOnFaulted);
            task.Start();
        }

        private void FetchSettings()
        {
            // A null result is reported and leaves Debug untouched; only submission is disabled.
            var task = new Task(async  () =>
            {
                var settings = _settingsService.GetManagerServiceSettings();

                if (settings is null)
                {
                    _messageService.SendMessage("Cannot retrieve settings", MessageType.Error);
                    EnableSubmitChanges = false;

                    return;
                }
                
                Debug = settings.Debug;
                // Cleared after Debug, whose setter has just turned it on.
                EnableSubmitChanges = false;
                _serviceName = settings.Process;
                _port = settings.Port;
            });

            task.Start();
        }


    }
}
