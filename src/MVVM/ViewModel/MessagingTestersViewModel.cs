/*
 * Switches the messaging testers' sub-view by page name and keeps three flags that mark each tab
 * that is not current: the chosen page's flag is false and the others are true. It starts on the
 * COM port tester.
 */
using ApplicationManager.Core;
using ApplicationManager.Services;
using System.Windows.Input;

namespace ApplicationManager.MVVM.ViewModel
{
    internal class MessagingTestersViewModel : Core.ViewModel
    {
        #region MessagingTestersViewModel Properties
        public bool IsComPortDefault { get; set; }
        public bool IsUdpDefault { get; set; }
        public bool IsTcpDefault { get; set; }
        public ICommand UpdateSelectedConfigPage { get; set; }
        public NavigationService NavigationService { get; set; }
        #endregion

        public MessagingTestersViewModel(NavigationService navigationService)
        {
            NavigationService = navigationService;
            // The parameter must be a string or null; any other type fails the cast.
            UpdateSelectedConfigPage = new RelayCommand(pageName =>
            {
                ChangePage((string)pageName);
            });

            this.ChangePage("ComPort");
        }

        private void ChangePage(string pageName)
        {
            switch (pageName)
            {
                case "ComPort":
                    NavigationService.NavigateTo<ComPortTesterViewModel>();
                    IsComPortDefault = false;
                    IsUdpDefault = true;
                    IsTcpDefault = true;
                    break;
                case "UDP":
                    NavigationService.NavigateTo<UdpTesterViewModel>();
                    IsComPortDefault = true;
                    IsUdpDefault = false;
                    IsTcpDefault = true;
                    break;
                // "TCP" returns before the notifications, so neither the view nor the flags
                // change; an unmatched name leaves the flags as they are but still raises the
                // notifications.
                case "TCP":
                    return;
            }

            OnPropertyChanged("IsComPortDefault");
            OnPropertyChanged("IsTcpDefault");
            OnPropertyChanged("IsUdpDefault");
        }
    }
}
