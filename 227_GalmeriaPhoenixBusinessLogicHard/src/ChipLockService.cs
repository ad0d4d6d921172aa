using System;
using System.Collections.Generic;
using System.Linq;
using Galmeria.Phoenix.ApplicationService.LoggingService;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.BusinessLogic.HardwareAbstractionFacade
{
    /// <summary>
    /// A HIC connection may be available to save space on the chip or other purposes.
    /// To avoid race condition between multiple clients and race condition between tools and the ConnectionRestoreWatcher
    /// a lock mechanism was introduced which can ensure the execution
    /// of functionalities and also acts like as a connection reservationg mechanism for the client.
    /// (In order to utilize the released HIC, client can try to reserve the lock
    /// and continue using the connection for multiple purposes.
    /// For example, client can read complete core dump from chip by consume very small amount of memory on the chip.)
    /// </summary>
    [Export(typeof(IChipLockService), IsSingleton = true)]
    public class ChipLockService : IChipLockService, ILoggable
    {
        /// <summary>
        /// Gets the logging interface.
        /// </summary>
        /// <value>
        /// The logging interface.
        /// </value>
        public ILogging Logging { get; private set; }

        /// <summary>
        /// Variable for lock the access of session dictionary variable
        /// </summary>
        private readonly object lockObject = new object();

        /// <summary>
        /// Maintains ChipLock information for multiple sessions.
        /// <para>
        /// Key: SessionId,
        /// Value: LockInformation per side (left/right)
        /// </para>
        /// </summary>
        private readonly Sideable<Dictionary<string, ChipLock>> sessionIdToLockDictionarySideable = new Sideable<Dictionary<string, ChipLock>>
        {
            Left = new Dictionary<string, ChipLock>(),
            Right = new Dictionary<string, ChipLock>(),
        };

        /// <summary>
        /// Initializes a new instance of the <see cref="ChipLockService"/> class.
        /// </summary>
        /// <param name="logger">The logger.</param>
        [ImportingConstructor]
        public ChipLockService([Instance(IsOptional = true)] ILogging<ChipLockService> logger = null)
        {
            // The logger is optional and may stay null, so logging must tolerate a missing logger.
            Logging = logger;
        }

        /// <summary>
        /// Acquires the lock for the given sessionId
        /// </summary>
        /// <param name="sessionId">The session identifier.</param>
        /// <param name="toolKey">Could be ClientGUID for client application or ToolKey for tools</param>
        /// <param name="side">The side.</param>
        /// <exception cref="System.ArgumentNullException">sessionId</exception>
        /// <exception cref="System.InvalidOperationException"></exception>
        public void AcquireLock(string sessionId, string toolKey, StrictSide side)
        {
            if (sessionId == null)
            {
                throw new ArgumentNullException(nameof(sessionId));
            }

            if (toolKey == null)
            {
                throw new ArgumentNullException(nameof(toolKey));
            }

            // Check and insert happen under one lock so two callers cannot both see the key free
            // and both take it.
            lock (lockObject)
            {
                // At most one lock exists per session and side; a second acquire fails even for
                // the same tool key, so acquisition does not nest.
                if (sessionIdToLockDictionarySideable.Value(side).ContainsKey(sessionId))
                {
                    string exceptionMessage = $"Lock cannot be acquired for sessionId={sessionId}, toolKey={toolKey}, side={side}, because there's another lock active for the session.";
                    this.Log().Warn(exceptionMessage);
                    throw new InvalidOperationException(exceptionMessage);
                }

                // The captured stack trace is kept in the lock entry to show where a lock was
                // taken; it is not exposed.
                sessionIdToLockDictionarySideable.Value(side)[sessionId] = new ChipLock(toolKey, Environment.StackTrace);
                this.Log().Debug($"Lock was successfully acquired for sessionId={sessionId}, toolKey={toolKey}, side={side}.");
            }
        }

        /// <summary>
        /// Tries to acquire the lock.
        /// </summary>
        /// <param name="sessionId">The session identifier.</param>
        /// <param name="toolKey">The tool key.</param>
        /// <param name="side">The side.</param>
        /// <returns>True if succeeds, otherwise false</returns>
        public bool TryAcquireLock(string sessionId, string toolKey, StrictSide side)
        {
            // Only InvalidOperationException turns into false; null arguments still throw
            // ArgumentNullException.
            try
            {
                AcquireLock(sessionId, toolKey, side);
                return true;
            }
            catch (InvalidOperationException)
            {
                return false;
            }
        }

        /// <summary>
        /// Tries to acquire the lock.
        /// </summary>
        /// <param name="sessionId">The session identifier.</param>
        /// <param name="toolKey">The tool key.</param>
        /// <param name="sides">The sides.</param>
        /// <returns>True if succeeds, otherwise false</returns>
        public bool TryAcquireLock(string sessionId, string toolKey, IEnumerable<StrictSide> sides)
        {
            // Holding lockObject across the check and the acquires makes the multi-side
            // reservation all-or-nothing; the inner AcquireLock re-enters the same monitor, which
            // C# lock allows.
            lock (lockObject)
            {
                // Materialised once so the check and the acquire loop see the same sides; a
                // duplicate side in the list would make the second AcquireLock throw after the
                // first succeeded.
                var sidesList = sides.ToList();
                // An empty sides list passes this check and returns true without reserving
                // anything.
                if (sidesList.Any(x => HasLock(sessionId, x)))
                {
                    return false;
                }

                foreach (var side in sidesList)
                {
                    AcquireLock(sessionId, toolKey, side);
                }

                return true;
            }
        }

        /// <summary>
        /// Releases the lock.
        /// </summary>
        /// <param name="sessionId">The session identifier.</param>
        /// <param name="toolKey">The tool key.</param>
        /// <param name="side">The side.</param>
        /// <exception cref="System.ArgumentNullException">
        /// sessionId
        /// or
        /// toolKey
        /// </exception>
        /// <exception cref="System.InvalidOperationException"></exception>
        public void ReleaseLock(string sessionId, string toolKey, StrictSide side)
        {
            if (sessionId == null)
            {
                throw new ArgumentNullException(nameof(sessionId));
            }

            if (toolKey == null)
            {
                throw new ArgumentNullException(nameof(toolKey));
            }

            lock (lockObject)
            {
                // Releasing a lock that was never taken is an error, not a no-op.
                if (!sessionIdToLockDictionarySideable.Value(side).ContainsKey(sessionId))
                {
                    string exceptionMessage = $"Lock couldn't be released, because it wasn't acquired for sessionId={sessionId}, toolKey={toolKey}, side={side}.";
                    this.Log().Warn(exceptionMessage);
                    throw new InvalidOperationException(exceptionMessage);
                }

                var currentToolKey = sessionIdToLockDictionarySideable.Value(side)[sessionId].ToolKey;
                // Only the tool that acquired the lock may release it; toolKey comparison is
                // ordinal.
                if (currentToolKey != toolKey)
                {
                    string exceptionMessage = $"Lock couldn't be released, because it is owned by another tool ({currentToolKey}) for sessionId={sessionId}, toolKey={toolKey}, side={side}.";
                    this.Log().Warn(exceptionMessage);
                    throw new InvalidOperationException(exceptionMessage);
                }

                sessionIdToLockDictionarySideable.Value(side).Remove(sessionId);
                this.Log().Debug($"Lock was successfully released for sessionId={sessionId}, toolKey={toolKey}, side={side}.");
            }
        }

        /// <summary>
        /// Releases the lock.
        /// </summary>
        /// <param name="sessionId">The session identifier.</param>
        /// <param name="toolKey">The tool key.</param>
        /// <param name="side">The side.</param>
        public bool TryReleaseLock(string sessionId, string toolKey, StrictSide side)
        {
            try
            {
                ReleaseLock(sessionId, toolKey, side);
                return true;
            }
            catch (InvalidOperationException)
            {
                return false;
            }
        }

        /// <summary>
        /// Tries to release the lock for both side.
        /// </summary>
        /// <param name="sessionId">The session identifier.</param>
        /// <param name="toolKey">The tool key.</param>
        /// <param name="sides">The sides.</param>
        public bool TryReleaseLock(string sessionId, string toolKey, IEnumerable<StrictSide> sides)
        {
            // The ownership check and all releases run under one lock so either every side is
            // released or none is.
            lock (lockObject)
            {
                var sidesList = sides.ToList();
                // An empty sides list makes All true, so this returns true and releases nothing.
                if (!sidesList.All(x => HasLockAcquiredByTool(sessionId, x, toolKey)))
                {
                    return false;
                }

                foreach (var side in sidesList)
                {
                    ReleaseLock(sessionId, toolKey, side);
                }

                return true;
            }
        }

        /// <summary>
        /// Determines whether a chip lock is present for the specified session identifier, side and toolKey identifier
        /// </summary>
        /// <param name="sessionId">The session identifier.</param>
        /// <param name="side">The side.</param>
        /// <returns>
        ///   <c>true</c> if the specified session identifier has lock; otherwise, <c>false</c>.
        /// </returns>
        /// <exception cref="System.ArgumentNullException">sessionId</exception>
        public bool HasLock(string sessionId, StrictSide side)
        {
            if (sessionId == null)
            {
                throw new ArgumentNullException(nameof(sessionId));
            }

            lock (lockObject)
            {
                return sessionIdToLockDictionarySideable.Value(side).ContainsKey(sessionId);
            }
        }

        /// <summary>
        /// Determines whether [has lock acquired by tool] [the specified session identifier].
        /// </summary>
        /// <param name="sessionId">The session identifier.</param>
        /// <param name="side">The side.</param>
        /// <param name="toolKey">The tool key.</param>
        /// <returns>
        ///   <c>true</c> if [has lock acquired by tool] [the specified session identifier]; otherwise, <c>false</c>.
        /// </returns>
        /// <exception cref="System.ArgumentNullException">
        /// sessionId
        /// or
        /// toolKey
        /// </exception>
        public bool HasLockAcquiredByTool(string sessionId, StrictSide side, string toolKey)
        {
            if (sessionId == null)
            {
                throw new ArgumentNullException(nameof(sessionId));
            }

            if (toolKey == null)
            {
                throw new ArgumentNullException(nameof(toolKey));
            }

            lock (lockObject)
            {
                if (!sessionIdToLockDictionarySideable.Value(side).ContainsKey(sessionId))
                {
                    return false;
                }

                return sessionIdToLockDictionarySideable.Value(side)[sessionId].ToolKey == toolKey;
            }
        }

        /// <summary>
        /// One entry per held lock; ToolKey identifies the owner checked on release.
        /// </summary>
        private class ChipLock
        {
            private readonly string stackTrace;

            public ChipLock(string toolKey, string stackTrace)
            {
                ToolKey = toolKey ?? throw new ArgumentNullException(nameof(toolKey));
                this.stackTrace = stackTrace ?? throw new ArgumentNullException(nameof(stackTrace));
            }

            public string ToolKey { get; }
        }
    }
}
