/*
 * Answers OfficeNotStarted errors by retrying automatically with growing delays, and cancels after
 * ten retries for the same retry id. ExecuteHandler makes sure a counter exists for the id, then
 * on a pool thread increments it, waits and calls Retry. A successful-retry event removes the
 * counter, so a task that has not yet read it returns without retrying. The counter dictionary is
 * shared by those threads and the event handler, so every access locks on it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.BusinessLogic.Office;
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.Application.BusinessTierFacade;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.CommonUI.Support.CrossCutting.ApplicationModules.OfficeIntegration
{
    /// <summary>
    /// Performs automatic retry for some errors.
    /// </summary>
    [Export(typeof(IOfficeErrorHandler), typeof(IPhoenixModule), IsSingleton = true)]
    public class OfficeErrorRetryHandler : OfficeErrorHandlerBase
    {

        private readonly Lazy<IOfficeErrorManager> officeErrorManager;

        private const int baseDelayToRetry = 100;
        private const int maxRetries = 10;

        /// <summary>
        /// Maps a retry id to the number of retries already scheduled; the entry disappears on
        /// success or when the limit is reached.
        /// </summary>
        private IDictionary<string, int> retryCounter = new Dictionary<string, int>();

        protected override IEnumerable<OfficeError> HandledOfficeErrors => new[] { OfficeError.OfficeNotStarted };

        /// <summary>
        /// Initializes a new instance of the <see cref="OfficeErrorRetryHandler"/> class.
        /// </summary>
        [ImportingConstructor]
        public OfficeErrorRetryHandler(IModuleSupport moduleSupport, Lazy<IOfficeErrorManager> officeErrorManager, Lazy<IUsageLoggingCommon> usageLogger) : base(moduleSupport, usageLogger)
        {
            this.officeErrorManager = officeErrorManager;
        }

        protected override void OnOfficeErrorRetrySuccessful(OfficeErrorRetrySuccessfulEvent e)
        {
            base.OnOfficeErrorRetrySuccessful(e);

            if (HandledOfficeErrors.Contains(e.OfficeError))
            {
                lock (retryCounter)
                {
                    retryCounter.Remove(e.RetryId);
                }
            }
        }

        /// <inheritdoc/>
        protected override void ExecuteHandler(OfficeError officeError, OfficeConnectionKey key, bool canRecover, string retryId, string source)
        {
            lock (retryCounter)
            {
                if (!retryCounter.ContainsKey(retryId))
                {
                    // Only a new id starts at zero, so repeated errors for the same id keep
                    // counting up toward the limit.
                    retryCounter[retryId] = 0;
                }
            }

            Task.Run(() =>
            {
                int count;
                lock (retryCounter)
                {
                    if (!retryCounter.TryGetValue(retryId, out count))
                    {
                        return;
                    }
                    // On the eleventh call for an id the count equals maxRetries, so the entry is
                    // dropped and the operation is cancelled instead of retried.
                    if (count == maxRetries)
                    {
                        retryCounter.Remove(retryId);
                    }
                    else
                    {
                        retryCounter[retryId] = count + 1;
                    }
                }
                if (count == maxRetries)
                {
                    officeErrorManager.Value.Cancel(key, retryId);
                    return;
                }
                // The delay is 2^count times 100 ms: 100 ms before the first retry, 200 ms before
                // the second, up to 51,200 ms before the tenth.
                Thread.Sleep((int)Math.Pow(2, count) * baseDelayToRetry);
                officeErrorManager.Value.Retry(key, retryId);
            });
        }
    }
}
