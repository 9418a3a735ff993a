/*
 * Exposes the current notification from MessageService to the banner and forwards discards back to
 * the service. The properties read straight through to the service, so the MessageChanged handler
 * raises change notifications for all three properties to make bindings read them again.
 */
using ApplicationManager.Core;
using ApplicationManager.Services;
using System;
using System.Windows.Input;

namespace ApplicationManager.MVVM.ViewModel
{
    internal class NotificationBannerViewModel : Core.ViewModel
    {
        #region NotificationBannerViews Properties
        //  Message Service
        private readonly MessageService _messageService;

        //  Notification Strings
        public string NotificationMessage => _messageService.Notification.Message;
        public MessageType NotificationType => _messageService.Notification.Type;
        public bool NotificationDisplay => _messageService.Notification.Display;

        public ICommand DiscardNotificationCommand { get; set; }
        #endregion

        public NotificationBannerViewModel(MessageService messageService)
        {
            // Map message service
            _messageService = messageService;

            // Add handler for change in message state
            _messageService.MessageChanged += MessageService_MessageChanged;
            // This only calls the service; the banner refreshes through MessageChanged, not here.
            DiscardNotificationCommand = new RelayCommand(o =>
            {
                _messageService.DiscardMessage();
            });
        }

        private void MessageService_MessageChanged()
        {
            OnPropertyChanged("NotificationMessage");
            OnPropertyChanged("NotificationType");
            OnPropertyChanged("NotificationDisplay");
        }
    }
}
