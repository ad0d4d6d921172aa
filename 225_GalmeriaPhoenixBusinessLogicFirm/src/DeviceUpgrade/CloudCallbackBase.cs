/*
 * Turns a callback-style cloud request into a task that can be awaited. The caller creates a
 * TaskCompletionSource, passes it with the session id into a derived callback, and awaits the task
 * while the data engine reports statuses. A Latency report only sets the session's latency flag
 * on. Any final status sets the flag off and completes the task with that status and its payload.
 * Derived classes only map their interface methods onto HandleCallback.
 */
using System;
using System.Threading.Tasks;

using Galmeria.Phoenix;

namespace Galmeria.Phoenix.BusinessLogic.FirmwareUpgradeManager.DeviceUpgrade
{
    internal abstract class CloudCallbackBase<T>
    {
        private readonly string upgradeSessionId;
        private readonly TaskCompletionSource<CloudResponse<T>> tcs;
        private readonly IDeviceFirmwareUpgradeCallbacks callbacks;

        protected CloudCallbackBase(string upgradeSessionId, TaskCompletionSource<CloudResponse<T>> tcs, IDeviceFirmwareUpgradeCallbacks callbacks)
        {
            this.upgradeSessionId = upgradeSessionId;
            this.tcs = tcs;
            this.callbacks = callbacks;
        }

        public void HandleCallback(CloudResponseStatus status, T response)
        {
            switch (status)
            {
                // Latency is an interim report: the task stays pending, so the awaiting request
                // keeps waiting for a later final status.
                case CloudResponseStatus.Latency:
                    callbacks.RaiseDeviceLatencyStatusChanged(upgradeSessionId, true);
                    break;
                case CloudResponseStatus.Success:
                case CloudResponseStatus.FwNotAvailable:
                case CloudResponseStatus.InternalServerError:
                case CloudResponseStatus.InvalidRequest:
                case CloudResponseStatus.ServerNotAvailable:
                case CloudResponseStatus.ServerIntegrationGuidelinesError:
                case CloudResponseStatus.ClientIntegrationGuidelinesError:
                case CloudResponseStatus.NoResponse:
                case CloudResponseStatus.Error:
                case CloudResponseStatus.Timeout:
                case CloudResponseStatus.BadRequest:
                case CloudResponseStatus.BadResponse:
                case CloudResponseStatus.NotFound:
                case CloudResponseStatus.NotAuthorized:
                case CloudResponseStatus.UnderMaintenance:
                    callbacks.RaiseDeviceLatencyStatusChanged(upgradeSessionId, false);
                    // TrySetResult keeps the first final status, so a repeated callback for the
                    // same request is ignored rather than throwing.
                    tcs.TrySetResult(
                        new CloudResponse<T>
                        {
                            CloudResponseStatus = status,
                            Response = response
                        });
                    break;
                default:
                    // Any status not listed above throws back into whatever code invoked the
                    // callback, and the task is left uncompleted.
                    throw new ArgumentOutOfRangeException(nameof(status), status, null);
            }
        }
    }
}
