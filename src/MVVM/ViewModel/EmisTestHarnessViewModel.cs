/*
 * Collects Emis connection credentials and tests them by calling
 * EmisTestHarnessRequestService.Authorise on a background task, reporting the outcome through
 * MessageService. Each field setter enables submit once all five fields are non-empty, but no
 * setter ever disables it. SubmitRequest disables the button and changes its caption; the
 * background task restores both when it finishes.
 */
using ApplicationManager.Core;
using ApplicationManager.Services;
using Integrate.SharedFunctions;
using System.Threading.Tasks;
using System.Windows.Input;

namespace ApplicationManager.MVVM.ViewModel
{
    class EmisTestHarnessViewModel : Core.ViewModel
    {
        private string _ip;
        private string _db;
        private string _username;
        private string _password;
        private string _supplierId;
        private bool _enableSubmit;
        private string _buttonText = "Authenticate";
        private ApplicationManager.Services.CancellationTokenService _cancellationTokenService;
        private Log _log;
        private MessageService _messageService;
        private EmisTestHarnessRequestService _emisTestHarnessService;

        public string Ip
        {
            get { return _ip; }
            // Assigning an unchanged value does nothing. EnableSubmit is only ever set to true
            // here, so emptying a field after submit was enabled leaves the button on until the
            // next submit.
            set { if (_ip != value) { _ip = value; OnPropertyChanged(nameof(Ip)); if (CanSubmit()) { EnableSubmit = true; } } }
        }

        public string Db
        {
            get { return _db; }
            set { if (_db != value) { _db = value; OnPropertyChanged(nameof(Db)); if (CanSubmit()) { EnableSubmit = true; } } }
        }

        public string Username
        {
            get { return _username; }
            set { if (_username != value) { _username = value; OnPropertyChanged(nameof(Username)); if (CanSubmit()) { EnableSubmit = true; } } }
        }

        public string Password
        {
            get { return _password; }
            set { if (_password != value) { _password = value; OnPropertyChanged(nameof(Password)); if (CanSubmit()) { EnableSubmit = true; } } }
        }

        public string SupplierId
        {
            get { return _supplierId; }
            set
            {
                if (_supplierId != value)
                {
                    _supplierId = value;
                    OnPropertyChanged(nameof(SupplierId));
                    if (CanSubmit())
                    {
                        EnableSubmit = true;
                    }
                }
            }
        }

        public bool EnableSubmit
        {
            get { return _enableSubmit; }
            set { _enableSubmit = value; OnPropertyChanged(nameof(EnableSubmit)); }
        }

        public string ButtonText
        {
            get { return _buttonText; }
            set { _buttonText = value; OnPropertyChanged(nameof(ButtonText)); }
        }

        public ICommand SubmitCommand { get; }

        public EmisTestHarnessViewModel(CancellationTokenService cancellationTokenService, Log log, MessageService messageService, EmisTestHarnessRequestService emisTestHarnessService)
        {
            
            _cancellationTokenService = cancellationTokenService;
            _log = log;
            _messageService = messageService;
            _emisTestHarnessService = emisTestHarnessService;

            SubmitCommand = new RelayCommand(c => SubmitRequest(), null);
        }

        public void SubmitRequest()
        {
            // Submit is turned off before validation. If validation fails, it comes back only when
            // a setter changes a field while all five are filled.
            EnableSubmit = false;

            if (!CanSubmit())
            {
                _messageService.SendMessage($"Missing required fields", MessageType.Info, 5000);
                return;
            }

            ButtonText = "Sending...";
            // Authorise runs on a thread pool thread and receives the five fields plus two empty
            // strings. The task is created with the service's cancellation token.
            Task initTest = new Task(() =>
            {
                if (_emisTestHarnessService.Authorise(new Models.EmisCredentials(Ip, Db, Username, Password, SupplierId, "", "")))
                {
                    _messageService.SendMessage($"Authenticated connection to Emis", MessageType.Success, 5000);
                }
                else
                {
                    _messageService.SendMessage($"Authenticated failed", MessageType.Error, 5000);
                }

                // Submit and the original caption are restored whether authorisation succeeded or
                // failed.
                EnableSubmit = true;
                ButtonText = "Authenticate";
            }, _cancellationTokenService.CancellationToken);

            initTest.Start();
        }

        /// <summary>
        /// Every one of the five fields must be non-empty; a null or empty value in any of them
        /// returns false.
        /// </summary>
        private bool CanSubmit()
        {
            if (string.IsNullOrEmpty(Ip) || string.IsNullOrEmpty(Db) || string.IsNullOrEmpty(Username) || string.IsNullOrEmpty(Password) || string.IsNullOrEmpty(SupplierId))
            {
                return false;
            }

            return true;
        }
    }
}
