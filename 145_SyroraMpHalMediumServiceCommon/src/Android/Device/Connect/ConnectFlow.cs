/*
 * Runs one direct GATT connect sequence through the operation executor: connect without
 * autoConnect, request the MTU, discover services, request connection priority when needed, and
 * require one of three known services. On success it returns a ConnectedState built from the
 * service list and the negotiated MTU. The phase variable records how far the sequence got, so
 * that an OperationExecutionException can decide whether to disconnect. The exception is always
 * rethrown.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Syrora.MpHal.MediumService.Common.Android.BleAbstractions;
using Syrora.MpHal.MediumService.Common.Android.Device.State;
using Syrora.MpHal.MediumService.Common.Android.Exceptions;
using Syrora.MpHal.MediumService.Common.Android.OperationExecutor;
using Syrora.MpHal.LoggingInterface;

namespace Syrora.MpHal.MediumService.Common.Android.Device.Connect
{
    public class ConnectFlow : IConnectFlow
    {
        public async Task<ConnectedState> ConnectAsync(IBluetoothLEOperationExecutor operationExecutor, IBleDevice bleDevice,
            BluetoothGattConnectionPriority gattConnectionPriority, int requestedMtuSize, TimeSpan connectionAndRetrySpan, IStreamingCompability streamingCompability, IBleReconnectionStrategyContainer reconnectionStrategyContainer, ILoggerProvider loggerProvider, ILogger? logger = null)
        {
            var phase = ConnectingPhase.NotConnected;

            try
            {
                phase = ConnectingPhase.TryingToConnect;
                await operationExecutor.ConnectAsync(bleDevice, autoConnect: false, connectionAndRetrySpan).ConfigureAwait(false);
                phase = ConnectingPhase.NegotiatingConnectionParameters;
                var negotiatedMtuSize = await operationExecutor.RequestMtuAsync(bleDevice, requestedMtuSize).ConfigureAwait(false);

                phase = ConnectingPhase.DiscoveringServices;
                var discoveredServiceList = await operationExecutor.DiscoverServicesAsync(bleDevice).ConfigureAwait(false);

                phase = ConnectingPhase.SettingUpServices;
                // Priority is skipped only when the strategy is not UTL and the streaming type is
                // Asha. For example, a non-UTL device on a phone supporting ASHA but not LE Audio
                // skips it.
                if (reconnectionStrategyContainer.GetBleReconnectionStrategy(bleDevice.Address) == BleReconnectionStrategy.UTL ||
                    GetStreamingConnectionType(bleDevice, discoveredServiceList, streamingCompability) != StreamingConnnectionType.Asha)
                {
                    await operationExecutor.RequestConnectionPriorityAsync(bleDevice, gattConnectionPriority).ConfigureAwait(false);
                }

                // Any one of the three services is enough; the UUID comparison ignores case.
                if (IsServiceAvailable(discoveredServiceList, "14293049-77D7-4244-AE6A-D3873E4A3184") ||
                    IsServiceAvailable(discoveredServiceList, "BA50125D-0806-42AB-8BF1-22E0B954A8FA") ||
                    IsServiceAvailable(discoveredServiceList, "4F6CF751-176C-4DE1-A25E-D218F1901CCF"))
                {
                    phase = ConnectingPhase.Connected;
                    return new ConnectedState(discoveredServiceList, negotiatedMtuSize, loggerProvider);
                }
                // Thrown inside the try, so the catch below applies the same disconnect decision
                // to this failure.
                throw new OperationExecutionException("Neither Galmeria Fitting Service or Utl Service can be found");
            }
            catch (OperationExecutionException exception)
            {
                logger?.Error($"[BluetoothLEDevice::DisconnectedState] " +
                                          $"Exception thrown when trying to connect in phase: {phase}. {exception.Message}, {exception.StackTrace}");

                // Disconnects after a failure in any later phase, unless the reason is
                // NoConnection or BluetoothTurnedOff, and also after a timeout while connecting.
                // The flag is true unless the reason is Timeout, except for a Timeout with
                // GattStatus Error. For example, a Timeout in TryingToConnect with status Error
                // passes true.
                if (ErrorsOccurAfterConnect(phase, exception.Reason) ||
                    TimeoutOccursWhileConnecting(phase, exception.Reason))
                {
                    var isTimeoutGattError = exception.Reason == OperationExecutor.FailureReason.Timeout && exception.GattStatus == BluetoothGattStatus.Error;
                    await operationExecutor.DisconnectAsync(bleDevice, !exception.Reason.Equals(OperationExecutor.FailureReason.Timeout) || isTimeoutGattError).ConfigureAwait(false);
                }
                // A bare throw keeps the original stack trace for the caller.
                throw;
            }
        }

        private enum ConnectingPhase
        {
            NotConnected,
            TryingToConnect,
            NegotiatingConnectionParameters,
            DiscoveringServices,
            SettingUpServices,
            Connected
        }

        /// <summary>
        /// LE Audio is checked first, so it wins when both sides support both types. If neither
        /// pair matches, the result is None.
        /// </summary>
        private StreamingConnnectionType GetStreamingConnectionType(
            IBleDevice bleDevice,
            IList<IGattService> discoveredServiceList,
            IStreamingCompability streamingCompability)
        {
            var phoneSupportsAsha = streamingCompability.PhoneSupportsAsha;
            var instrumentSupportsAsha = IsServiceAvailable(
                discoveredServiceList, "0000FDF0-0000-1000-8000-00805F9B34FB");
            var phoneSupportsLeAudio = streamingCompability.PhoneSupportsLeAudio;
            var instrumentSupportsLeAudio = IsServiceAvailable(
                discoveredServiceList, "00001846-0000-1000-8000-00805F9B34FB");

            if (phoneSupportsLeAudio && instrumentSupportsLeAudio)
            {
                return StreamingConnnectionType.LeAudio;
            }
            if (phoneSupportsAsha && instrumentSupportsAsha)
            {
                return StreamingConnnectionType.Asha;
            }

            return StreamingConnnectionType.None;
        }

        private enum StreamingConnnectionType
        {
            None,
            Asha,
            LeAudio
        }

        private static bool TimeoutOccursWhileConnecting(
            ConnectingPhase connectingPhase,
            OperationExecutor.FailureReason reason)
        {
            return connectingPhase == ConnectingPhase.TryingToConnect &&
                   reason == OperationExecutor.FailureReason.Timeout;
        }

        private static bool ErrorsOccurAfterConnect(
            ConnectingPhase connectingPhase,
            OperationExecutor.FailureReason reason)
        {
            // Relies on the declaration order of ConnectingPhase. Reordering that enum changes
            // which phases count as after connect.
            return connectingPhase > ConnectingPhase.TryingToConnect &&
                   reason != OperationExecutor.FailureReason.NoConnection &&
                   reason != OperationExecutor.FailureReason.BluetoothTurnedOff; // User turned of BLE
        }

        /// <summary>
        /// An empty service list yields false.
        /// </summary>
        private static bool IsServiceAvailable(IList<IGattService> discoveredServiceList, string serviceToFind)
        {
            return discoveredServiceList.Any(service =>
                string.Equals(service.Uuid, serviceToFind, StringComparison.OrdinalIgnoreCase));
        }
    }
}
