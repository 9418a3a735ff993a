/*
 * Holds one current notification and raises MessageChanged whenever it is replaced. SendMessage
 * shows a new notification and, for a positive delay, starts a task that resets it after that many
 * milliseconds unless a later message cancels the task's local token first. The lock makes sending
 * and the delayed discard exclusive, so the timer of an older message cannot clear a newer one.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

namespace ApplicationManager.Services
{
    class Notification
    {
        internal string Message { get; set; }
        internal MessageType Type { get; set; }
        internal bool Display { get; set; }
    }

    class MessageService
    {
        private Notification _notification;
        private readonly CancellationTokenSource _globalCancellationTokenSource;
        private CancellationTokenSource _localCancellationTokenSource;
        private readonly object _notificationLock = new object();

        public Notification Notification
        {
            get => _notification;
            private set
            {
                _notification = value;
                MessageChanged?.Invoke();
            }
        }

        public event Action MessageChanged;

        public MessageService(CancellationTokenService cancellationTokenService)
        {
            _globalCancellationTokenSource = cancellationTokenService.CancellationTokenSource;
            // Sets an empty, hidden notification so that Notification is never null when
            // SendMessage reads it.
            DiscardMessage();
        }

        public void SendMessage(string message, MessageType type, int delay = 5000)
        {
            lock (_notificationLock)
            {
                // A repeat of the current message and type is ignored and does not restart its
                // timer.
                if (Notification.Message == message && Notification.Type == type)
                {
                    return;
                }
                if (Notification.Display)
                {
                    // Cancelling the previous local source stops that message's pending discard
                    // from clearing this one.
                    _localCancellationTokenSource?.Cancel();
                }
                Notification = new Notification() { Message = message, Type = type, Display = true };
                // A delay of zero or less keeps the message until DiscardMessage is called; the
                // default hides it after 5000 ms.
                if (delay > 0)
                {
                    _localCancellationTokenSource = new CancellationTokenSource();
                    DiscardAfterDelay(delay, _localCancellationTokenSource);
                }
            }
        }

        public void DiscardMessage()
        {
            Notification = new Notification() { Message = string.Empty, Type = MessageType.Info, Display = false };
        }
        private void DiscardAfterDelay(int delay, CancellationTokenSource localCancellationSource)
        {
            // The continuation after the delay runs on a pool thread, so the discard and its
            // MessageChanged event may fire off the UI thread.
            new Task(async () =>
            {
                //Wait for specified time 
                await Task.Delay(delay);

                //Check if the cancellation token source has been cancelled or not; the lock
                //keeps a newer message from being sent between the check and the discard
                lock (_notificationLock)
                {
                    if (!localCancellationSource.IsCancellationRequested)
                    {
                        DiscardMessage();
                    }
                }
            }, _globalCancellationTokenSource.Token).Start();
        }


    }
}
