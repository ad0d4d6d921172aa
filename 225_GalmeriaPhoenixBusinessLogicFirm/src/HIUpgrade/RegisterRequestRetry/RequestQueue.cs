/*
 * Keeps a persistent queue of register requests for retry, where each operation goes through the
 * file handler: Add creates a request, Remove deletes one by update ID, and GetAllRequests reads
 * them all back. It is exported as a singleton. A null request or a null or empty ID is logged as
 * an error and does not throw.
 */
using System.IO;
using System.Reflection;
using Galmeria.Phoenix.ApplicationService.LoggingService;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.BusinessLogic.FirmwareUpgradeManager.HIUpgrade.RegisterRequestRetry
{
    [Export(typeof (IRegisterRequestRetryQueue), IsSingleton = true)]
    public class RequestQueue : IRegisterRequestRetryQueue, ILoggable
    {
        private readonly IRequestFileHandler requestFileHandler;

        /// <summary>
        /// Set from an optional import whose default is null, so it may be null when no logger is
        /// supplied.
        /// </summary>
        public ILogging Logging { get; private set; }

        [ImportingConstructor]
        internal RequestQueue(
            IRequestFileHandler requestFileHandler,
            [Instance(IsOptional = true)] ILogging<RequestQueue> logging = null)
        {
            this.Logging = logging;
            this.requestFileHandler = requestFileHandler;
        }

        public void Add(RegisterRequest registerRequest)
        {
            if (registerRequest != null)
            {
                this.requestFileHandler.Create(registerRequest);
            }
            else
            {
                this.LogNullRequest(MethodBase.GetCurrentMethod().Name);
            }
        }

        /// <summary>
        /// An empty ID is treated like null and logs the same "RegisterRequest is null" message.
        /// </summary>
        public void Remove(string updateId)
        {
            if (!string.IsNullOrEmpty(updateId))
            {
                this.requestFileHandler.Delete(updateId);
            }
            else
            {
                this.LogNullRequest(MethodBase.GetCurrentMethod().Name);
            }
        }

        public RegisterRequest[] GetAllRequests()
        {
            // Returns an array snapshot of everything the file handler reads at the time of the
            // call.
            return this.requestFileHandler.ReadAll().ToArray();
        }

        private void LogNullRequest(string methodName)
        {
            this.Log().Error($"{nameof (RequestQueue)}.{methodName}: RegisterRequest is null");
        }
    }
}
