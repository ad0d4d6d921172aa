namespace Galmeria.Phoenix.BusinessLogic.HardwareAbstractionFacade
{
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// When instantiated, it will call PrepareForConnectFlow on all the provided instances. 
    /// When finished, it will call Release on all the provided instances (if it's not already called externally).
    /// </summary>
    public sealed class ConnectFlowToken : IDisposable
    {
        /// <summary>
        /// The sequence is enumerated twice, once in the constructor and once on release. A lazy
        /// sequence is evaluated again each time, so it should yield the same instances both times.
        /// </summary>
        private readonly IEnumerable<ISupportsNewConnectFlow> wrappers;

        private bool released;

        /// <summary>
        /// Initializes a new instance of the <see cref="ConnectFlowToken"/> class.
        /// </summary>
        /// <param name="wrappers">List of <see cref="ISupportsNewConnectFlow"/> instances that will be set in connect flow (and release when finished)</param>
        public ConnectFlowToken(IEnumerable<ISupportsNewConnectFlow> wrappers)
        {
            this.wrappers = wrappers;

            // Preparation runs right away in the constructor. If one wrapper throws, the ones
            // before it stay prepared, and no token exists to release them.
            foreach (var wrapper in this.wrappers)
            {
                wrapper.PrepareForConnectFlow();
            }
        }

        /// <summary>
        /// Call this to release members prematurely.
        /// </summary>
        public void Release()
        {
            this.ReleaseInternal();
        }

        /// <inheritdoc/>
        public void Dispose()
        {
            this.ReleaseInternal();
        }

        private void ReleaseInternal()
        {
            if (this.released)
            {
                return;
            }

            // Set before the loop so that Release followed by Dispose finishes each wrapper only
            // once. If a wrapper throws, the remaining ones are skipped and are not retried later.
            this.released = true;

            foreach (var wrapper in this.wrappers)
            {
                wrapper.ConnectFlowFinished();
            }
        }
    }
}
