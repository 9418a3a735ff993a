using ApplicationManager.Core;
using ApplicationManager.Services;
using System.Windows.Input;

namespace ApplicationManager.MVVM.ViewModel
{
    /// <summary>
    /// Switches the settings sub-page. Each Is*Default flag is false for the selected tab and
    /// true for the others.
    /// </summary>
    internal class ServiceConfigurationsViewModel : Core.ViewModel
    {
        #region ServiceConfigurationsViewModel Properties
        public bool IsManagerDefault { get; set; }
        public bool IsIntegrateDefault { get; set; }
        public bool IsPmsDefault { get; set; }
        public bool IsCallingDefault { get; set; }
        /// <summary>
        /// The command parameter must be a string; any other type makes the cast throw.
        /// </summary>
        public ICommand UpdateSelectedConfigPage { get; set; }
        public NavigationService NavigationService { get; set; }
        #endregion

        public ServiceConfigurationsViewModel(NavigationService navigationService)
        {
            NavigationService = navigationService;
            UpdateSelectedConfigPage = new RelayCommand(pageName =>
            {
                ChangePage((string)pageName);
            });

            this.ChangePage("Manager");
        }

        /// <summary>
        /// Unknown names change nothing and still raise the four notifications.
        /// </summary>
        private void ChangePage(string pageName)
        {
            switch (pageName)
            {
                case "Manager":
                    NavigationService.NavigateTo<ManagerSettingsViewModel>();
                    SetDefaults(false, true, true, true);
                    break;
                case "Integrate":
                    NavigationService.NavigateTo<IntegrateSettingsViewModel>();
                    SetDefaults(true, false, true, true);
                    break;
                case "Pms":
                    NavigationService.NavigateTo<PmsSettingsViewModel>();
                    SetDefaults(true, true, false, true);
                    break;
                case "Calling":
                    NavigationService.NavigateTo<CallingSettingsViewModel>();
                    SetDefaults(true, true, true, false);
                    break;
            }

            OnPropertyChanged("IsManagerDefault");
            OnPropertyChanged("IsIntegrateDefault");
            OnPropertyChanged("IsPmsDefault");
            OnPropertyChanged("IsCallingDefault");
        }

        private void SetDefaults(bool isManagerDefault, bool isIntegrateDefault, bool isPmsDefault, bool isCallingDefault)
        {
            IsManagerDefault = isManagerDefault;
            IsIntegrateDefault = isIntegrateDefault;
            IsPmsDefault = isPmsDefault;
            IsCallingDefault = isCallingDefault;
        }
    }
}
