/*
 * Drives the main window's navigation: six commands each ask the shared NavigationService for a
 * view model and set CurrentViewName to the matching title. The constructor opens the
 * running-services view first. The class also exposes the executing assembly's product version and
 * the notification banner's view model for binding.
 */
using ApplicationManager.Services;
using System;
using System.Windows.Input;
using System.Runtime.CompilerServices;
using ApplicationManager.Core;
using System.Linq.Expressions;

namespace ApplicationManager.MVVM.ViewModel
{
    internal class MainWindowViewModel : Core.ViewModel
    {
        private String _currentViewName;
        public string CurrentViewName 
        {
            get
            {
                return _currentViewName;
            }
            set
            {
                _currentViewName = value;
                OnPropertyChanged("CurrentViewName");
            }
        }

        /// <summary>
        /// A plain auto-property, so the constructor raises its change notification by hand after
        /// setting it.
        /// </summary>
        public string ReleaseVersion { get; set; }
        public ICommand RunningServicesViewCommand { get; set; }
        public ICommand SystmOneLoginHelperCommand { get; set; }
        public ICommand ServiceConfigurationsViewCommand { get; set; }
        public ICommand SystmOneActivatorCommand { get; set; }
        public ICommand EmisTestHarnessCommand { get; set; }
        public ICommand MessagingTestersCommand { get; set; }

        public NavigationService NavigationService { get; set; }

        public NotificationBannerViewModel NotificationBannerViewModel { get; private set; }

        public MainWindowViewModel(NavigationService navigationService, NotificationBannerViewModel notificationBannerViewModel)
        {
            NavigationService = navigationService;
            NotificationBannerViewModel = notificationBannerViewModel;

            // Read from the version resource of the assembly file on disk.
            ReleaseVersion = System.Diagnostics.FileVersionInfo.GetVersionInfo(System.Reflection.Assembly.GetExecutingAssembly().Location).ProductVersion;
            OnPropertyChanged("ReleaseVersion");

            // The commands capture the constructor's navigationService argument rather than the
            // NavigationService property, so reassigning the property later does not change where
            // they navigate.
            RunningServicesViewCommand = new RelayCommand(o =>
            {
                navigationService.NavigateTo<RunningServicesViewModel>();
                CurrentViewName = "Running Services";
            });

            SystmOneLoginHelperCommand = new RelayCommand(o =>
            {
                navigationService.NavigateTo<SystmOneLoginHelperViewModel>();
                CurrentViewName = "SystmOne Login Helper Utility";
            });

            ServiceConfigurationsViewCommand = new RelayCommand(o =>
            {
                navigationService.NavigateTo<ServiceConfigurationsViewModel>();
                CurrentViewName = "Service Configurations Manager";
            });

            SystmOneActivatorCommand = new RelayCommand(o =>
            {
                navigationService.NavigateTo<SystmOneActivatorViewModel>();
                CurrentViewName = "SystmOne Activator";
            });
            EmisTestHarnessCommand = new RelayCommand(o =>
            {
                navigationService.NavigateTo<EmisTestHarnessViewModel>();
                CurrentViewName = "Emis Test Harness";
            });

            MessagingTestersCommand = new RelayCommand(o =>
            {
                navigationService.NavigateTo<MessagingTestersViewModel>();
                CurrentViewName = "Messaging Testers";
            });            

            // Chooses the start-up view; the title is set only here and in the commands, so it has
            // to be set alongside the navigation.
            navigationService.NavigateTo<RunningServicesViewModel>();
            CurrentViewName = "Running Services";

        }
    }
}
