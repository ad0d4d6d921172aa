/*
 * Base handler that runs a request only after an overridable check passes, telling the caller
 * whether it ran.
 */
using System.Threading.Tasks;

namespace Syrora.OneApp.Lib.WatchIntegration.Contracts
{
    public abstract class WatchIntentHandlerBase<T> : IWatchIntentHandler<T>
        where T: RequestData
    {
        /// <summary>
        /// Awaits the check first and calls Handle only when it returns true; exceptions from
        /// either call reach the caller.
        /// </summary>
        public virtual async Task<bool> TryHandle(T requestData)
        {
            var canBeHandled = await CanBeHandled(requestData);
            if (canBeHandled)
            {
                await Handle(requestData);
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Defaults to true, so a subclass that doesn't override it handles every request.
        /// </summary>
        protected virtual Task<bool> CanBeHandled(T requestData) => Task.FromResult(true);

        protected abstract Task Handle(T requestData);
    }
}
