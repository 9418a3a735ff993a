/*
 * Sends a two-line test message over UDP to a port, with a computer name, through
 * UdpMessagingService. CanSendMessage is recomputed whenever either line or the port text changes,
 * and it stays false while a send is running, as tracked by _sending. Sending happens on a
 * background task, and after a successful send the button stays disabled for three more seconds.
 */
using ApplicationManager.Core;
using ApplicationManager.Services;
using Integrate.SharedFunctions;
using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;

namespace ApplicationManager.MVVM.ViewModel
{
    internal class UdpTesterViewModel : Core.ViewModel
    {
        #region UdpTesterViewModel Properties
        private readonly MessageService _messageService;
        private readonly Log _log;
        private readonly UdpMessagingService _udpMessagingService;
        private string _lineOne;
        private string _lineTwo;
        /// <summary>
        /// Kept as text because it binds to an input box; SendMessage parses it at send time.
        /// </summary>
        private string _udpPort = "8089";
        private string _computerName;
        private bool _canSendMessage;
        private bool _sending;
        private string _sendMessageButtonText = "Send Message";

        public string LineOne
        {
            get => _lineOne;
            set
            {
                _lineOne = value;
                // Each edit re-evaluates whether sending is allowed.
                CheckCanSendMessage();
                OnPropertyChanged();
            }
        }

        public string LineTwo
        {
            get => _lineTwo;
            set
            {
                _lineTwo = value;
                CheckCanSendMessage();
                OnPropertyChanged();
            }
        }

        public string UdpPort
        {
            get => _udpPort;
            set
            {
                _udpPort = value;
                CheckCanSendMessage();
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Not checked by CheckCanSendMessage, so an empty name does not block sending.
        /// </summary>
        public string ComputerName
        {
            get => _computerName;
            set
            {
                _computerName = value;
                OnPropertyChanged();
            }
        }
        public bool CanSendMessage
        {
            get => _canSendMessage;
            set
            {
                _canSendMessage = value;
                OnPropertyChanged();
            }
        }
        public string SendMessageButtonText
        {
            get => _sendMessageButtonText;
            set
            {
                _sendMessageButtonText = value;
                OnPropertyChanged();
            }
        }
        public ICommand SendMessageCommand { get; }
        #endregion

        public UdpTesterViewModel(MessageService messageService, Log log, UdpMessagingService udpMessagingService)
        {
            _messageService = messageService;
            _log = log;
            _udpMessagingService = udpMessagingService;
            SendMessageCommand = new RelayCommand(c =>
            {
                SendMessage();
            });
        }

        private void SendMessage()
        {
            // A failed parse leaves port at 0, so text such as "abc" and a literal "0" are both
            // rejected.
            int.TryParse(UdpPort, out var port);
            if (port == 0)
            {
                _log.LogError(nameof(UdpTesterViewModel) + " : "  + nameof(SendMessage), "Provided UDP port is not valid");
                _messageService.SendMessage("Port value invalid", MessageType.Info);
                return;
            }

            // Checked after the port, so an invalid port is reported first even when other fields
            // are empty.
            if (!CanSendMessage)
            {
                _messageService.SendMessage("All fields are required", MessageType.Info);
                return;
            }

            // Set our button to prevent spam and disable message button until the send ends
            _sending = true;
            CanSendMessage = false;
            // Start a new thread so that the UI doesn't freeze waiting for the sockets 
            new Task(async () =>
            {
                SendMessageButtonText = "Sending Message...";

                // After a successful send, the 3000 ms wait keeps the button disabled; a failed
                // send re-enables it at once.
                if (_udpMessagingService.SendMessage(port, LineOne, LineTwo, ComputerName))
                {
                    await Task.Delay(3000);
                }

                // Must be cleared before the re-check, otherwise CheckCanSendMessage would keep
                // sending disabled.
                _sending = false;
                CheckCanSendMessage();
                SendMessageButtonText = "Send Message";
            }).Start();
        }

        private void CheckCanSendMessage()
        {
            // Example: LineOne "Hi" with LineTwo "" gives false; both lines filled, port "8089"
            // and no send running gives true.
            if (_sending || string.IsNullOrEmpty(LineOne) || string.IsNullOrEmpty(LineTwo) || string.IsNullOrEmpty(UdpPort))
            {
                CanSendMessage = false;
                return;
            }

            CanSendMessage = true;
        }
    }
}
