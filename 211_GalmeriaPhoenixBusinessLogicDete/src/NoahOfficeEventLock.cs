/*
 * Holds a NOAH office lockable state for one session while an instance is alive. The constructor
 * raises it as true, and the first Dispose raises it as false, so a using block brackets the lock.
 */
using System;

namespace Galmeria.Phoenix.BusinessLogic.DetectConnectManager
{
    internal sealed class NoahOfficeEventLock : IDisposable
    {
        private readonly IUICallbacks uiCallbacks;
        private readonly string sessionId;
        private bool disposed;

        public NoahOfficeEventLock(IUICallbacks uiCallbacks, string sessionId)
        {
            this.uiCallbacks = uiCallbacks;
            this.sessionId = sessionId;
            this.uiCallbacks.RaiseNoahOfficeLockableState(this.sessionId, true);
        }

        public void Dispose()
        {
            // The flag makes repeated Dispose calls raise the false state only once.
            if(disposed)
            {
                return;
            }

            this.uiCallbacks.RaiseNoahOfficeLockableState(sessionId, false);
            disposed = true;
        }
    }
}
