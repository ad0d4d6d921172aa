/*
 * Blocks a queue context when constructed and unblocks it through UnblockQueue or Dispose, so a
 * using block bounds the blocked span.
 */
using System;
using System.Diagnostics;
using Galmeria.Phoenix.ApplicationService.LoggingService;

namespace Galmeria.Phoenix.BusinessLogic.ActionQueue {
    public class QueueBlocker : IDisposable, ILoggable {
        public ILogging Logging { get; private set; }
        private readonly IActionQueueBlockingController queue;
        private readonly string context;

        public QueueBlocker(IActionQueueBlockingController queue, string context, ILogging logging) {
            this.queue = queue;
            this.context = context;
            Logging = logging;
            this.Log().Debug("Locking context " + context);
            // No waitForQueueIdle is passed, so the default of true is used.
            queue.BlockContext(context);
        }

        public void UnblockQueue() {
            queue.UnblockContext(context);
            this.Log().Debug("Unlocking context " + context + " explicitly");
        }

        /// <summary>
        /// Unblocks unconditionally, so calling UnblockQueue and then disposing sends
        /// UnblockContext to the controller twice.
        /// </summary>
        public void Dispose() {
            queue.UnblockContext(context);
            this.Log().Debug("Unlocking context " + context + " via IDisposable");
            GC.SuppressFinalize(this);
        }
    }
}
