/*
 * Turns failed office calls into retry tokens, each keyed by a fresh GUID string, and reports
 * every failure through IOfficeSystemCallback with an error from OfficeErrorInfoProvider.
 * Synchronous actions go in one dictionary, and async commands and queries go in another. The
 * caller of an async add gets a task that stays pending until a later Retry succeeds or Cancel
 * completes it with a default value. Retry and Cancel use the id passed to the callback. A
 * successful retry removes the token and its stored error and fires the success callback, while a
 * failed retry reports a new error under the same id.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Galmeria.Phoenix.ApplicationService.LoggingService;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.BusinessLogic.Office
{
    [Export("Implementation", typeof(IOfficeErrorManager), IsSingleton = true)]
    [Export("Implementation", typeof(IOfficeRetryStorage), IsSingleton = true)]
    public class OfficeErrorManager : IOfficeErrorManager, IOfficeRetryStorage, ILoggable
    {
        private abstract class RetryTokenBase
        {
            /// <summary>
            /// This id keys all three dictionaries and is the retryId handed to the callbacks.
            /// </summary>
            public string Id { get; } = Guid.NewGuid().ToString();
            public string CalleeName { get; }
            public OfficeConnectionKey ConnectionKey { get; }

            protected RetryTokenBase(string calleeName, OfficeConnectionKey connectionKey)
            {
                CalleeName = calleeName;
                ConnectionKey = connectionKey;
            }
        }

        private class RetryToken : RetryTokenBase
        {
            private Action command;

            public RetryToken(Action command, string calleeName, OfficeConnectionKey connectionKey) : base(calleeName, connectionKey)
            {
                if (command == null)
                    throw new ArgumentNullException(nameof(command));
                this.command = command;
            }

            /// <summary>
            /// A throw here reaches ExecuteRetry, which leaves the token registered.
            /// </summary>
            public void Retry() => command();
        }

        private abstract class AsyncRetryToken : RetryTokenBase
        {
            public abstract Task Task { get; }
            public abstract Task RetryAsync();
            public abstract void Cancel();

            public AsyncRetryToken(string calleeName, OfficeConnectionKey connectionKey) : base(calleeName, connectionKey) { }
        }

        private abstract class AsyncRetryTokenBaseTyped<T> : AsyncRetryToken
        {
            /// <summary>
            /// Typed per token, so a query completes with its T result and a command with true,
            /// while Task exposes it untyped.
            /// </summary>
            protected TaskCompletionSource<T> tcs;

            public override Task Task => tcs.Task;

            public AsyncRetryTokenBaseTyped(string calleeName, OfficeConnectionKey connectionKey) : base(calleeName, connectionKey)
            {
                tcs = new TaskCompletionSource<T>();
            }

            /// <summary>
            /// Completes the waiting task with default(T), false for a command, so awaiting callers
            /// resume without an exception.
            /// </summary>
            public override void Cancel() => tcs.SetResult(default(T));
        }

        private class AsyncCommandRetryToken : AsyncRetryTokenBaseTyped<bool>
        {
            private Func<Task> command;

            public AsyncCommandRetryToken(Func<Task> command, string commandName, OfficeConnectionKey connectionKey) : base(commandName, connectionKey)
            {
                if (command == null)
                    throw new ArgumentNullException(nameof(command));
                this.command = command;
            }

            /// <summary>
            /// If the command throws, TrySetResult is skipped and the waiting task stays pending, so a
            /// later retry or cancel can still complete it.
            /// </summary>
            public override async Task RetryAsync()
            {
                await command();
                tcs.TrySetResult(true);
            }
        }

        private class AsyncQueryRetryToken<T> : AsyncRetryTokenBaseTyped<T>
        {
            private Func<Task<T>> query;

            public AsyncQueryRetryToken(Func<Task<T>> query, string queryName, OfficeConnectionKey connectionKey) : base(queryName, connectionKey)
            {
                if (query == null)
                    throw new ArgumentNullException(nameof(query));
                this.query = query;
            }

            public override async Task RetryAsync()
            {
                T result = await query();
                // TrySetResult leaves a task already completed by Cancel as it is.
                tcs.TrySetResult(result);
            }
        }

        private readonly Lazy<IOfficeSystemCallback> callbacks;
        private readonly Lazy<ILogging<OfficeErrorManager>> logging;

        public ILogging Logging => logging?.Value;

        private readonly OfficeErrorInfoProvider errorInfoProvider;

        private Dictionary<string, AsyncRetryToken> retryAsyncTokens = new Dictionary<string, AsyncRetryToken>();
        private Dictionary<string, RetryToken> retryTokens = new Dictionary<string, RetryToken>();
        /// <summary>
        /// Holds the error last reported for each id; the success callback reads it, and a failed
        /// retry overwrites it.
        /// </summary>
        private Dictionary<string, OfficeError> officeErrors = new Dictionary<string, OfficeError>();

        [ImportingConstructor]
        public OfficeErrorManager(OfficeErrorInfoProvider errorInfoProvider, Lazy<IOfficeSystemCallback> callbacks, [Instance(IsOptional = true)] Lazy<ILogging<OfficeErrorManager>> logging = null)
        {
            this.errorInfoProvider = errorInfoProvider;
            this.callbacks = callbacks;
            this.logging = logging;
        }

        public Task AddCommandAsync(Func<Task> command, string commandName, OfficeConnectionKey connectionKey, Exception ex)
        {
            AsyncRetryToken asyncRetryToken = new AsyncCommandRetryToken(command, commandName, connectionKey);
            return AddAsyncRetryToken(asyncRetryToken, ex);
        }

        public Task<T> AddQueryAsync<T>(Func<Task<T>> query, string queryName, OfficeConnectionKey connectionKey, Exception ex)
        {
            AsyncRetryToken asyncRetryToken = new AsyncQueryRetryToken<T>(query, queryName, connectionKey);
            // The cast holds because the token's completion source is typed with T, so its Task is
            // really a Task<T>.
            return (Task<T>)AddAsyncRetryToken(asyncRetryToken, ex);
        }

        public void AddCommand(Action command, string queryName, OfficeConnectionKey connectionKey, Exception ex)
        {
            RetryToken retryToken = new RetryToken(command, queryName, connectionKey);
            AddRetryToken(retryToken, ex);
        }

        public void Retry(OfficeConnectionKey connectionKey, string retryId)
        {
            LogRetry(retryId);
            RetryTokenBase retryToken;
            // Async tokens are checked first; an id in neither dictionary, such as one already
            // retried or cancelled, throws ArgumentException.
            if (retryAsyncTokens.ContainsKey(retryId))
                retryToken = retryAsyncTokens[retryId];
            else if (retryTokens.ContainsKey(retryId))
                retryToken = retryTokens[retryId];
            else
                throw new ArgumentException("invalid retry token " + retryId);
            // ExecuteRetry is async void, so Retry returns before an async retry finishes, and a
            // failure is reported through the callback, not thrown to the caller.
            ExecuteRetry(retryToken, retryId);
        }

        private async void ExecuteRetry(object token, string retryId)
        {
            RetryTokenBase retryToken = (RetryTokenBase)token;
            try
            {
                if (retryToken is AsyncRetryToken)
                {
                    await (token as AsyncRetryToken).RetryAsync();
                    // If Cancel removed the token while the retry ran, the success callback is
                    // skipped.
                    if (!retryAsyncTokens.Remove(retryId))
                        return;
                }
                else
                {
                    (token as RetryToken).Retry();
                    // Reached only when Retry did not throw, so a failing synchronous token stays
                    // registered for another try.
                    retryTokens.Remove(retryId);
                }
                callbacks.Value.OfficeErrorRetrySuccessful(retryToken.ConnectionKey, retryToken.CalleeName, officeErrors[retryId], retryId);
                officeErrors.Remove(retryId);
            }
            catch (Exception ex)
            {
                LogException(ex);
                // The same token and id are reported again with a fresh error and CanRetry result,
                // so retry or cancel can be asked for once more.
                OnError(retryToken, ex);
            }
        }

        public void Cancel(OfficeConnectionKey connectionKey, string retryId)
        {
            LogCancel(retryId);
            if (retryAsyncTokens.ContainsKey(retryId))
            {
                // Cancel first completes the waiting task with a default result and then drops the
                // token; a synchronous token is just dropped.
                retryAsyncTokens[retryId].Cancel();
                retryAsyncTokens.Remove(retryId);
            }
            else if (retryTokens.ContainsKey(retryId))
                retryTokens.Remove(retryId);
            else
                throw new ArgumentException("invalid retry token " + retryId);
        }

        private Task AddAsyncRetryToken(AsyncRetryToken asyncRetryToken, Exception ex)
        {
            // The token is stored before the callback fires, so a Retry or Cancel made from inside
            // OfficeErrorOccured already finds it.
            retryAsyncTokens[asyncRetryToken.Id] = asyncRetryToken;
            LogException(ex);
            OnError(asyncRetryToken, ex);
            // This task never faults here; it completes only on a successful retry or on Cancel.
            return asyncRetryToken.Task;
        }

        private void AddRetryToken(RetryToken retryToken, Exception ex)
        {
            retryTokens[retryToken.Id] = retryToken;
            LogException(ex);
            OnError(retryToken, ex);
        }

        private void OnError(RetryTokenBase retryToken, Exception ex)
        {
            OfficeError officeError = errorInfoProvider.GetError(ex);
            // The token is registered even when CanRetry is false, so Cancel can still clear it.
            bool canRetry = errorInfoProvider.CanRetry(ex);
            officeErrors[retryToken.Id] = officeError;
            callbacks.Value.OfficeErrorOccured(retryToken.ConnectionKey, retryToken.CalleeName, officeError, canRetry, retryToken.Id);
        }

        private void LogException(Exception ex)
        {
            this.Log().Error("An error occurred during communication with OAS: " + ex.Message, ex);
            // The inner exception gets its own entry, one level deep only.
            if (ex.InnerException != null)
            {
                this.Log().Error("Details: " + ex.InnerException.Message, ex.InnerException);
            }
        }

        private void LogRetry(string retryId)
        {
            this.Log().Info($"Retrying command/query with ID = '{retryId}'");
        }

        private void LogCancel(string retryId)
        {
            this.Log().Info($"Cancelling command/query with ID = '{retryId}'");
        }
    }
}
