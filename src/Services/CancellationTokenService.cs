using System.Threading;

namespace ApplicationManager.Services
{
    /// <summary>
    /// Holds the one token source shared by the application; App cancels it on exit.
    /// </summary>
    class CancellationTokenService
    {
        public CancellationTokenSource CancellationTokenSource { get; } = new CancellationTokenSource();
        public CancellationToken CancellationToken => CancellationTokenSource.Token;

        public void IssueCancellation()
        {
            CancellationTokenSource.Cancel();
        }
    }
}
