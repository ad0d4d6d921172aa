/*
 * Starts bonding with a device through a shared serial executor and completes from bond state
 * changes. Execute hands the device and this command's ResultTask to createBondSerialExecutor.
 * OnResponse matches BondStateChangedResponse by device address, not through the device and
 * connection checks the other commands use.
 */
using System;
using System.Threading.Tasks;
using Syrora.MpHal.MediumService.Common.Android.BleAbstractions;
using Syrora.MpHal.MediumService.Common.Android.OperationExecutor.Messages.Responses;

namespace Syrora.MpHal.MediumService.Common.Android.OperationExecutor.Messages.Commands
{
    internal sealed class CreateBondCommand : BluetoothCommand<bool>
    {
        /// <summary>
        /// In seconds; TimeSpan.FromSeconds turns it into the base class timeout, so 20 gives a
        /// 20-second limit.
        /// </summary>
        private const int createBondCommandTimeout = 20;

        private readonly ICreateBondCommandSerialExecutor createBondSerialExecutor;

        public CreateBondCommand(IBleDevice device, ICreateBondCommandSerialExecutor createBondSerialExecutor)
            : base(device, 
                  new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously),
                  TimeSpan.FromSeconds(createBondCommandTimeout))
        {
            this.createBondSerialExecutor = createBondSerialExecutor;
        }

        public override bool RequiresConnection => false;

        public override ExecutionStatus Execute() =>
            ExecuteAndWaitResponse(() => createBondSerialExecutor.EnqueueCreateBond(Device, ResultTask));

        public override ResponseProcessingStatus OnResponse(IBluetoothResponse response) =>
            On<BondStateChangedResponse>(response, bondStateChangedResponse =>
            {
                // Bonding is an intermediate state and is left unmatched, so the command keeps
                // waiting for a final state.
                if (!bondStateChangedResponse.Address.Equals(Device.Address) || bondStateChangedResponse.BondState == BluetoothBond.Bonding)
                    return ResponseProcessingStatus.NoMatch;

                if (bondStateChangedResponse.BondState == BluetoothBond.Bonded)
                    SetResult(true);

                // Bond state None after the request means bonding ended without a bond, which is
                // reported as FailureReason.Other.
                if (bondStateChangedResponse.BondState == BluetoothBond.None)
                    Fail(FailureReason.Other, BluetoothGattStatus.None);

                return ResponseProcessingStatus.MatchedCommand;
            }).Status;

        public override string ToString() => FormattableString.Invariant($"Bond command.");
    }
}
