namespace Syrora.OneApp.Lib.AppMessaging.Contracts
{
    // For processes that are forbidden to interrupt, ie. FW download/update
    public interface IUninterruptibleProcesses
    {
        /// <summary>
        /// Snapshot of the same state that IsAnyProcessRunning pushes, for callers that poll
        /// instead of subscribing.
        /// </summary>
        public bool AnyProcessInProgress { get; }

        public System.IObservable<bool> IsAnyProcessRunning { get; }
        
        /// <summary>
        /// Pair each start with NotifyProcessEnded using the same processName.
        /// </summary>
        public void NotifyProcessStarted(string processName);
        
        public void NotifyProcessEnded(string processName);
    }
}
