/*
 * Backs the calling service settings screen with a view model. On construction it loads
 * CallingServiceSettings from ISettingsService on a background task and spreads them into bindable
 * properties: messaging type, com port, debug flag and a device list. UpdateSettings rebuilds a
 * full CallingServiceSettings object from those properties and saves it. EnableSubmitChanges is
 * set by every editing setter, and cleared after a load or a successful save. The device entry
 * fields (Ip, Name, Type) re-evaluate the save and clear button flags on each change. Background
 * tasks assign bound properties directly; only changes to the DeviceSettings collection are
 * marshalled onto the UI dispatcher.
 */
using ApplicationManager.Core;
using ApplicationManager.Interfaces;
using ApplicationManager.Services;
using Integrate.SharedFunctions;
using Integrate.SharedSchemas.Call;
using Integrate.SharedSchemas.ServiceManagement;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;

namespace ApplicationManager.MVVM.ViewModel
{
    class CallingSettingsViewModel : Core.ViewModel
    {
        private string _messagingType;
        private string _comPort;
        private bool _debug;
        private bool _enableSubmitChanges = false;
        private bool _showComPortInput = false;
        private CallingServiceSettings _callingServiceSettings { get; set; }
        private ISettingsService _settingsService { get; set; }
        private readonly CancellationTokenSource _cancellationTokenSource;
        private readonly Log _log;
        private readonly ApplicationManager.Services.MessageService _messageService;

        /// <summary>
        /// These values are matched against MessagingType with ordinal, case-sensitive equality, so
        /// the values bound from the view must be exactly these strings.
        /// </summary>
        private readonly string EmisUdpMessaging = "EmisUdp";
        private readonly string ComPortMessaging = "ComPort";

        public string MessagingType
        {
            get { return _messagingType; }
            set
            {
                // Only the ComPort value shows the port input; EmisUdp, null or any other value
                // hides it.
                if (value == ComPortMessaging)
                {
                    ShowComPortInput = true;
                }
                else
                {
                    ShowComPortInput = false;
                }

                // Every assignment marks the form as changed, including assignments made by
                // FetchSettings, which is why that method resets the flag at its end.
                EnableSubmitChanges = true;
                _messagingType = value;
                OnPropertyChanged(nameof(MessagingType));
            }
        }

        public string ComPort
        {
            get { return _comPort; }
            set
            {
                EnableSubmitChanges = true;
                _comPort = value;
                OnPropertyChanged(nameof(ComPort));
            }
        }

        public bool Debug
        {
            get { return _debug; }
            set
            {
                EnableSubmitChanges = true;
                _debug = value;
                OnPropertyChanged(nameof(Debug));
            }
        }

        public bool EnableSubmitChanges
        {
            get { return _enableSubmitChanges; }
            set
            {
                _enableSubmitChanges = value;
                OnPropertyChanged(nameof(EnableSubmitChanges));
            }
        }

        public bool ShowComPortInput
        {
            get { return _showComPortInput; }
            set
            {
                _showComPortInput = value;
                OnPropertyChanged(nameof(ShowComPortInput));
            }
        }

        
        private string _callDeviceSettingsIp;
        private string _callDeviceSettingsName;
		private string _callDeviceSettingsType;
        private bool _canClearDeviceSettingsInputs = false;
        private bool _canSaveDeviceSettingsInputs = false;

        public string CallDeviceSettingsIp
        {
            get { return _callDeviceSettingsIp; }
            set
            {
                _callDeviceSettingsIp = value;
                OnPropertyChanged(nameof(CallDeviceSettingsIp));
                // Each keystroke in a device field re-runs the button rules, so the save and clear
                // flags follow the three inputs.
                SetDeviceContolButtonStatuses();
            }
        }

        public string CallDeviceSettingsName
        {
            get { return _callDeviceSettingsName; }
            set
            {
                _callDeviceSettingsName = value;
                OnPropertyChanged(nameof(CallDeviceSettingsName));
                SetDeviceContolButtonStatuses();
            }
        }

		public string CallDeviceSettingsType
		{
			get { return _callDeviceSettingsType; }
			set
			{
				_callDeviceSettingsType = value;
				OnPropertyChanged(nameof(CallDeviceSettingsType));
				SetDeviceContolButtonStatuses();
			}
		}
		public bool CanClearDeviceSettingsInputs
        {
            get { return _canClearDeviceSettingsInputs; }
            set
            {
                _canClearDeviceSettingsInputs = value;
                OnPropertyChanged(nameof(CanClearDeviceSettingsInputs));
            }
        }

        
        public bool CanSaveDeviceSettingsInputs
        {
            get { return _canSaveDeviceSettingsInputs; }
            set
            {
                _canSaveDeviceSettingsInputs = value;
                OnPropertyChanged(nameof(CanSaveDeviceSettingsInputs));
            }
        }

        /// <summary>
        /// The setter raises no PropertyChanged, so the view keeps the first instance. Edits
        /// therefore go through Add, Remove and Clear on that same collection.
        /// </summary>
        private ObservableCollection<CallingSettingsDevices> _deviceSettings { get; set; }
        public ObservableCollection<CallingSettingsDevices> DeviceSettings
        {
            get { return _deviceSettings; }
            set
            {
                if (_deviceSettings != value)
                {
                    _deviceSettings = value;
                }
            }
        }

        public ICommand ClearDeviceSettingsCommand { get; }

        public ICommand AddDeviceSettingsCommand { get; }

        public ICommand ResetSettingsCommand { get; }
        public ICommand UpdateSettingsCommand { get; }
        public ICommand RemoveDeviceSettingsCommand { get; }

        /// <summary>
        /// The collection is created before FetchSettings runs, because the background load adds
        /// devices into it.
        /// </summary>
        public CallingSettingsViewModel(ISettingsService settingsService, CancellationTokenService cancellationTokenService, Log log, Services.MessageService messageService)
        {
            _settingsService = settingsService;
            _cancellationTokenSource = cancellationTokenService.CancellationTokenSource;
            _log = log;
            _messageService = messageService;

            ClearDeviceSettingsCommand = new RelayCommand(c => ClearDeviceSettings(), null);
            AddDeviceSettingsCommand = new RelayCommand(c => AddDeviceSettings(), null);

            ResetSettingsCommand = new RelayCommand(c => ResetSettings(), null);
            UpdateSettingsCommand = new RelayCommand(c => UpdateSettings(), null);
            // The command parameter is cast to string and taken as the IP of the device to remove.
            RemoveDeviceSettingsCommand = new RelayCommand(c => RemoveDeviceSettings((string)c), null);

            DeviceSettings = new ObservableCollection<CallingSettingsDevices>();
           
            FetchSettings();
        }

        /// <summary>
        /// The entry is appended with whatever the three inputs hold. ClearDeviceSettings then
        /// empties the inputs, which also turns off both button flags.
        /// </summary>
        public void AddDeviceSettings()
        {
            EnableSubmitChanges = true;
            DeviceSettings.Add(new CallingSettingsDevices()
            {
                Ip = CallDeviceSettingsIp,
                Name = CallDeviceSettingsName,
                Type = CallDeviceSettingsType
            });
            ClearDeviceSettings();
        }

        public void ClearDeviceSettings()
        {
            CallDeviceSettingsIp = null;
            CallDeviceSettingsName = null;
            CallDeviceSettingsType = null;
            CanClearDeviceSettingsInputs = false;
            CanSaveDeviceSettingsInputs = false;
        }

        /// <summary>
        /// The loop walks a ToArray snapshot, so removing an item does not break the enumeration.
        /// Only the first device with a matching Ip is removed, so duplicates need one call each.
        /// If nothing matches, neither the list nor EnableSubmitChanges changes.
        /// </summary>
        private void RemoveDeviceSettings(string ip)
        {
            foreach (var device in DeviceSettings.ToArray())
            {
                if (device.Ip == ip)
                {
                    DeviceSettings.Remove(device);
                    EnableSubmitChanges = true;
                    return;
                }
            }
        }

        private void FetchSettings()
        {
            // The body runs on a thread pool thread once Start is called, so the settings read
            // does not block the UI thread.
            Task fetchSettings = new Task(async () =>
            {
                _callingServiceSettings = _settingsService.GetCallingServiceSettings();

                // When no settings come back, an error shows for 5000 ms, the current values stay
                // as they are, and submit is disabled.
                if (_callingServiceSettings == null)
                {
                    _messageService.SendMessage("Cannot retrieve settings", Services.MessageType.Error, 5000);
                    EnableSubmitChanges = false;
                    return;
                }

                Debug = _callingServiceSettings.Debug;

                // If both receiver flags are set, EmisUdp wins. If neither is set, MessagingType
                // keeps its previous value.
                if (_callingServiceSettings.CallTypeReceivers != null && _callingServiceSettings.CallTypeReceivers.EmisUdp)
                {
                    MessagingType = EmisUdpMessaging;
                    // In EmisUdp mode any leftover port text is cleared, so it is not shown or
                    // saved later.
                    if(!string.IsNullOrEmpty(ComPort))
                    {
                        ComPort = null;
                    }
                }
                else if (_callingServiceSettings.CallTypeReceivers != null && _callingServiceSettings.CallTypeReceivers.ComPort)
                {
                    MessagingType = ComPortMessaging;
                    if(_callingServiceSettings.Coms != null)
                    {
                        // Only the first Coms entry supplies the port; any later entries are
                        // ignored.
                        ComPort = _callingServiceSettings.Coms[0].ComPort;
                    }
                    
                }

                if (_callingServiceSettings.CallDevices != null)
                {
                    // DeviceSettings is bound to the view, so it is cleared and refilled
                    // synchronously on the dispatcher thread rather than on this background
                    // thread.
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        DeviceSettings.Clear();
                        foreach (var device in _callingServiceSettings.CallDevices)
                        {
                            DeviceSettings.Add(device);
                        }
                    });
                }

                // Setting Debug, MessagingType and ComPort above flipped EnableSubmitChanges to
                // true through their setters, so it is reset here to leave the freshly loaded form
                // unchanged.
                EnableSubmitChanges = false;
            });
            fetchSettings.Start();
        }

        private void UpdateSettings()
        {
            Task updateSettings = new Task(() =>
            {
                // The EmisUdp and ComPort receiver flags come from MessagingType; any other value
                // leaves both false. RemoteCall and EnlCall are fixed to false and DsCall to true.
                // ToList copies the current devices into a new list for the saved object.
                CallingServiceSettings callingServiceSettings = new CallingServiceSettings()
                {
                    Process = MivabexServices.Calling,
                    Port = MivabexServiceTcpPorts.Calling,
                    Debug = Debug,
                    CallTypeReceivers = new CallTypeReceivers()
                    {
                        EmisUdp = MessagingType == EmisUdpMessaging ? true : false,
                        RemoteCall = false,
                        EnlCall = false,
                        ComPort = MessagingType == ComPortMessaging ? true : false
                    },
                    CallTypeServers = new CallTypeServers()
                    {
                        DsCall = true,
                        EnlCall = false
                    },
                    CallDevices = DeviceSettings.ToList()
                };

                // This check runs after the object is built but before saving. On failure nothing
                // is saved and EnableSubmitChanges stays as it was.
                if(MessagingType == ComPortMessaging && string.IsNullOrEmpty(ComPort))
                {
                    _messageService.SendMessage("Com Port cannot be null", Services.MessageType.Info, 5000);
                    return;
                }
                
                if(MessagingType == ComPortMessaging)
                {
                    callingServiceSettings.Coms = new List<Coms>() {
                        new Coms() {
                            // The port is normalised to a COM name. For example, "5" becomes
                            // "COM5", while "COM12" (longer than 3 and starting with "COM") is
                            // kept as is. The baud rate is fixed at 9600.
                            ComPort = ComPort.Length > 3 && ComPort.Substring(0,3) == "COM" ? ComPort : $"COM{ComPort}",
                            BaudRate = 9600,
                        }
                    };

                    // The two named services are added only in ComPort mode. In EmisUdp mode, Coms
                    // and Services are left unset on the new object.
                    callingServiceSettings.Services = new List<CallingSettingsServices>
                {
                    new CallingSettingsServices()
                    {
                        Name = "replacer",
                        Active = true
                    },
                    new CallingSettingsServices()
                    {
                        Name = "sequentialTicket",
                        Active = true
                    },
                };
                }
                

                _settingsService.SetCallingServiceSettings(callingServiceSettings);
                
                // This is reached only after SetCallingServiceSettings returns, so a throwing save
                // leaves submit enabled for a retry.
                EnableSubmitChanges = false;

                _messageService.SendMessage("Successfully updated settings", Services.MessageType.Success, 5000);
                
              
            }, _cancellationTokenSource.Token);
            // The continuation runs only if the task faults, for example when the save throws, and
            // reports the failure as a 5000 ms error message.
            updateSettings.ContinueWith(t => _messageService.SendMessage("Cannot update settings", Services.MessageType.Error, 5000), TaskContinuationOptions.OnlyOnFaulted);
            updateSettings.Start();
        }

        /// <summary>
        /// The reload starts in the background and is not awaited, so the entry inputs are cleared
        /// at once. The device list is replaced later, when the fetch finishes and returns devices.
        /// </summary>
        private void ResetSettings()
        {
            FetchSettings();
            CallDeviceSettingsIp = null;
            CallDeviceSettingsName = null;
            ClearDeviceSettings();
        }


        /// <summary>
        /// All three inputs must be non-empty. For example, with Name and Type set but Ip null, the
        /// result is false.
        /// </summary>
        private bool CanSaveDeviceDetails()
        {
            if (string.IsNullOrEmpty(CallDeviceSettingsName) || string.IsNullOrEmpty(CallDeviceSettingsIp) || string.IsNullOrEmpty(CallDeviceSettingsType))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Any one non-empty input is enough; for example, only Type set gives true.
        /// </summary>
        private bool CanClearDeviceDetails()
        {
            if (!string.IsNullOrEmpty(CallDeviceSettingsName) || !string.IsNullOrEmpty(CallDeviceSettingsIp) || !string.IsNullOrEmpty(CallDeviceSettingsType))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Save needs all three inputs, clear needs any one of them; with none, both are off.
        /// </summary>
        private void SetDeviceContolButtonStatuses()
        {
            if (CanSaveDeviceDetails())
            {
                CanSaveDeviceSettingsInputs = true;
            } else if (CanClearDeviceDetails())
            {
                CanClearDeviceSettingsInputs = true;
                CanSaveDeviceSettingsInputs = false;
            } else
            {
                CanClearDeviceSettingsInputs = false;
                CanSaveDeviceSettingsInputs = false;
            }
        }
    }
}
