/*
 * Immutable link in a response-handling chain. Each step returns a new wrapper, or the same one,
 * carrying the match status and whether later steps may run. On steps call their handler only
 * while the chain is open, no earlier step has matched, and the response is of the requested type.
 * Ensure steps change only the open flag. Once a step yields MatchedCommand, every later On step
 * returns the wrapper unchanged, so the first matching handler decides the result.
 */
using Syrora.MpHal.MediumService.Common.Android.BleAbstractions;
using Syrora.MpHal.MediumService.Common.Android.OperationExecutor.Messages.Commands;
using Syrora.MpHal.MediumService.Common.Android.OperationExecutor.Messages.Responses;

namespace Syrora.MpHal.MediumService.Common.Android.OperationExecutor.Messages
{
    /// <summary>
    /// Class used for chaining evaluation and processing of Bluetooth Responses.
    /// </summary>
    internal class StatusWrapper
    {
        /// <summary>
        /// When false, later On steps are skipped even if Status is still NoMatch.
        /// </summary>
        private readonly bool continueChain;

        public StatusWrapper(ResponseProcessingStatus status, bool continueChain)
        {
            Status = status;
            this.continueChain = continueChain;
        }

        public ResponseProcessingStatus Status { get; }

        /// <summary>
        /// The new open flag depends only on the predicate and not on the current flag. Status is
        /// carried over unchanged.
        /// </summary>
        public StatusWrapper Ensure(IBluetoothResponse response, Func<IBluetoothResponse, bool> predicate)
        {
            if (predicate(response))
            {
                return new StatusWrapper(Status, true);
            }
            else
            {
                return new StatusWrapper(Status, false);
            }
        }

        public StatusWrapper On<U>(IBluetoothResponse response, Func<U, ResponseProcessingStatus> onMatch) where U : BluetoothResponse
        {
            // For example, after FailOnBluetoothOff has matched, a following
            // ConnectionStateChangeResponse handler is never invoked.
            if (!continueChain || Status == ResponseProcessingStatus.MatchedCommand) { return this; }
            var typedResponse = response as U;
            if (typedResponse != null)
            {
                // The handler's result replaces the status, so a handler that returns NoMatch lets
                // later steps try the same response.
                return new StatusWrapper(onMatch(typedResponse), continueChain);
            }

            return this;
        }

        /// <summary>
        /// If the response is a connection response, <paramref name="onSuccess"/> will be called on successful connection attempts or <paramref name="onFailure"/> will be called if the attempt failed.
        /// </summary>
        public StatusWrapper OnConnectionResponse<U>(IBluetoothResponse response, Action<U> onSuccess, Action<U> onFailure) where U : BluetoothConnectionResponse
        {
            // A GATT status of Success calls onSuccess, and any other status calls onFailure. Both
            // count as matched, so the command completes either way.
            return On(response, (U r) =>
            {
                if (r.GattStatus == BluetoothGattStatus.Success)
                {
                    onSuccess(r);
                }
                else
                {
                    onFailure(r);
                }

                return ResponseProcessingStatus.MatchedCommand;
            });
        }
    }
}
