using ApplicationManager.Core;
using ApplicationManager.Interfaces;
using ApplicationManager.Services;
using Integrate.SharedFunctions;
using Integrate.SharedSchemas.ServiceManagement;
using System;
using System.Threading.Tasks;
using System.Windows.Input;

namespace ApplicationManager.MVVM.ViewModel
{
    /// <summary>
    /// Lists the service statuses and starts, stops or restarts one service. Every command runs
    /// in the background and reloads the list afterwards.
    /// </summary>
    internal class RunningServicesViewModel : Core.ViewModel
    {
        private readonly IServiceManager _serviceManager;
        private readonly MessageService _messageService;
        private readonly Log _log;
        private LIServiceObject[] _services;

        /// <summary>
        /// Replaced whole on each load, so the view never sees a list that changes under it.
        /// </summary>
        public LIServiceObject[] Services
        {
            get => _services;
            set
            {
                _services = value;
                OnPropertyChanged(nameof(Services));
            }
        }

        public ICommand RefreshServicesCommand { get; }
        public ICommand StartServiceCommand { get; }
        public ICommand StopServiceCommand { get; }
        public ICommand RestartServiceCommand { get; }

        public RunningServicesViewModel(IServiceManager serviceManager, MessageService messageService, Log log)
        {
            _serviceManager = serviceManager;
            _messageService = messageService;
            _log = log;

            RefreshServicesCommand = new RelayCommand(o => new Task(FetchServices).Start());
            StartServiceCommand = new RelayCommand(o => ControlService((string)o, "started", name => _serviceManager.StartService(name)));
            StopServiceCommand = new RelayCommand(o => ControlService((string)o, "stopped", name => _serviceManager.StopService(name)));
            RestartServiceCommand = new RelayCommand(o => ControlService((string)o, "restarted", name => _serviceManager.RestartService(name)));

            new Task(FetchServices).Start();
        }

        private void FetchServices()
        {
            var services = _serviceManager.GetAllServiceStatuses();
            if (services is null)
            {
                _messageService.SendMessage("Cannot retrieve services", MessageType.Error);
            }
            Services = services;
        }

        private void ControlService(string serviceName, string outcome, Action<string> control)
        {
            new Task(() =>
            {
                try
                {
                    control(serviceName);
                    _messageService.SendMessage($"{serviceName} {outcome}", MessageType.Success);
                }
                catch (Exception ex)
                {
                    _log.LogError($"{nameof(RunningServicesViewModel)} : {nameof(ControlService)}", $"{serviceName} could not be {outcome}. Exception: {ex}");
                    _messageService.SendMessage($"{serviceName} could not be {outcome}", MessageType.Error);
                }
                FetchServices();
            }).Start();
        }
    }
}
