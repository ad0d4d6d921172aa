/*
 * Acts as a scope guard: creating it publishes a Lock event for the fitting session, and disposing
 * it publishes the matching Unlock event. Because Dispose returns early after the first call, each
 * lock produces at most one Unlock. Meant for use in a using block around work that needs the
 * lock.
 */
using System;
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.Application.BusinessTierFacade;

namespace Galmeria.Phoenix.CommonUI.Support
{
    public sealed class NoahOfficeEventLock : IDisposable
    {
        private bool disposed;
        private readonly string fittingSessionId;
        private readonly IEventAggregator eventAggregator;

        public NoahOfficeEventLock(string fittingSessionId, IEventAggregator eventAggregator)
        {
            this.fittingSessionId = fittingSessionId;
            this.eventAggregator = eventAggregator;

            this.eventAggregator.Publish(new NoahOfficeLockableEvent { FittingSessionId = this.fittingSessionId, NoahEventAction = NoahEventAction.Lock });
        }

        public void Dispose()
        {
            if (this.disposed)
            {
                return;
            }

            this.eventAggregator.Publish(new NoahOfficeLockableEvent { FittingSessionId = this.fittingSessionId, NoahEventAction = NoahEventAction.Unlock });
            // The flag is set only after Publish returns, so if publishing Unlock throws, a later
            // Dispose tries again.
            this.disposed = true;
        }
    }
}
