/*
 * Requests service discovery on the device's open connection and completes with the service list
 * carried by ServicesDiscoveredResponse. OnResponse first runs
 * EnsureCorrectDeviceAndFailOnConnectionLost, then hands the matching response either to the
 * success lambda or to FailFromResponse.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Syrora.MpHal.MediumService.Common.Android.BleAbstractions;
using Syrora.MpHal.MediumService.Common.Android.OperationExecutor.Messages.Responses;

namespace Syrora.MpHal.MediumService.Common.Android.OperationExecutor.Messages.Commands
{
    internal class DiscoverServicesCommand : BluetoothCommand<IList<IGattService>>
    {
        public override bool RequiresConnection => true;

        public DiscoverServicesCommand(IBleDevice device)
            : base(device, new TaskCompletionSource<IList<IGattService>>(TaskCreationOptions.RunContinuationsAsynchronously))
        {
        }

        public override ExecutionStatus Execute() =>
            ExecuteAndWaitResponse(() => Connection.DiscoverServices());

        /// <summary>
        /// The result is r.GattConnection.Services from the response, not a list read from this
        /// command's Connection.
        /// </summary>
        public override ResponseProcessingStatus OnResponse(IBluetoothResponse response) => EnsureCorrectDeviceAndFailOnConnectionLost(response)
            .OnConnectionResponse<ServicesDiscoveredResponse>(response, r => { SetResult(r.GattConnection.Services); }, FailFromResponse).Status;

        public override string ToString() => FormattableString.Invariant($"Discover services command.");
    }
}
