/*
 * Backs a com port test screen that sends two lines of text to a serial port through
 * ComPortMessagingService. CheckCanSendMessage recomputes CanSendMessage whenever Line1, Line2 or
 * ComPort changes, and again when a send ends. While a send runs, the _sending flag holds the
 * button off. The send itself runs on a background task, which changes the button caption while it
 * is in progress. Beep is bindable but is not passed to the send.
 */
using ApplicationManager.Core;
using ApplicationManager.Services;
using Integrate.SharedFunctions;
using System;
using System.IO.Ports;
using System.Threading.Tasks;
using System.Windows.Input;

namespace ApplicationManager.MVVM.ViewModel
{
    class ComPortTesterViewModel : Core.ViewModel
    {
        private readonly MessageService _messageService;
        private readonly Log _log;
        private readonly ComPortMessagingService _portMessagingService;
        private string _line1;
        private string _line2;
        private bool _beep;
        private string _comPort;
        private bool _canSendMessage;
        private bool _sending;
        private string _sendMessageButtonText = "Send Message";


        public string Line1
        {
            get { return _line1; }
            set
            {
                _line1 = value;
                CheckCanSendMessage();
                OnPropertyChanged(nameof(Line1));
            }
        }

        public string Line2
        {
            get { return _line2; }
            set
            {
                _line2 = value;
                CheckCanSendMessage();
                OnPropertyChanged(nameof(Line2));
            }
        }

        public bool Beep
        {
            get { return _beep; }
            set
            {
                _beep = value;
                OnPropertyChanged(nameof(Beep));
            }
        }

        public string ComPort
        {
            get { return _comPort; }
            set
            {
                _comPort = value;
                CheckCanSendMessage();
                OnPropertyChanged(nameof(ComPort));
            }
        }

        public bool CanSendMessage
        {
            get { return _canSendMessage; }
            set
            {
                _canSendMessage = value;
                OnPropertyChanged(nameof(CanSendMessage));
            }
        }

        public string SendMessageButtonText
        {
            get { return _sendMessageButtonText; }
            set
            {
                _sendMessageButtonText = value;
                OnPropertyChanged(nameof(SendMessageButtonText));
            }
        }
        public ICommand SendMessageCommand { get; }

        public ComPortTesterViewModel(MessageService messageService, Log log, ComPortMessagingService portMessagingService)
        {
            _messageService = messageService;
            _log = log;
            _portMessagingService = portMessagingService;

            SendMessageCommand = new RelayCommand(x => SendMessage(), null);
        }

        private void SendMessage()
        {
            if (string.IsNullOrEmpty(ComPort))
            {
                _messageService.SendMessage("You must provide a com port value", MessageType.Info, 5000);
                return;
            }

            // Short values get a COM prefix. For example, "3" becomes "COM3" and "12" becomes
            // "COM12", while "COM3" (length 4) is left alone. The assignment re-runs
            // CheckCanSendMessage.
            if (ComPort.Length < 4)
            {
                ComPort = "COM" + ComPort;
            }
            // CanSendMessage must be true, which needs both lines and a port. It is cleared before
            // the sending task starts and stays off until it ends, which stops a second send.
            if (!CanSendMessage)
            {
                _messageService.SendMessage("All fields are required", MessageType.Info, 5000);
                return;
            }

            // _sending is set before CanSendMessage is cleared, so that no setter that re-runs the
            // check can enable the button during the send.
            _sending = true;
            CanSendMessage = false;
            // The send runs on a thread pool thread with fixed serial settings: 9600 baud, no
            // parity, 8 data bits and one stop bit. The caption updates are made from that thread.
            new Task(async () =>
            {
                SendMessageButtonText = "Sending Message...";

                // After a successful send the button stays off for a further 5000 ms. After a
                // failed send it is re-enabled at once.
                if (_portMessagingService.SendMessage(ComPort, Line1, Line2, 9600, Parity.None, 8, StopBits.One))
                {
                    await Task.Delay(5000);
                }
             

                // _sending must be cleared before CheckCanSendMessage runs; otherwise the check
                // would keep the button disabled.
                _sending = false;
                CheckCanSendMessage();
                SendMessageButtonText = "Send Message";
            }).Start();
        }

        /// <summary>
        /// Both lines and the port must be non-empty, and no send may be running. Beep is not
        /// required.
        /// </summary>
        private void CheckCanSendMessage()
        {
            if (_sending || string.IsNullOrEmpty(Line1) || string.IsNullOrEmpty(Line2) || string.IsNullOrEmpty(ComPort))
            {
                CanSendMessage = false;
                return;
            }

            CanSendMessage = true;
        }
    }
}
