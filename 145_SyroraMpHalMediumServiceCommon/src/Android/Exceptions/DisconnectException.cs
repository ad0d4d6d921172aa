/*
 * Signals a failed disconnect operation. All four constructors forward unchanged to
 * OperationExecutionException, so callers can catch either type.
 */
namespace Syrora.MpHal.MediumService.Common.Android.Exceptions
{
    using System;
    using JetBrains.Annotations;
    using Syrora.MpHal.MediumService.Common.Android.BleAbstractions;
    using Syrora.MpHal.MediumService.Common.Android.OperationExecutor;

    [Serializable]
    public class DisconnectException : OperationExecutionException
    {
        /// <summary>
        /// Carries the failure reason and GATT status with a null message. The message-based
        /// constructors leave GattStatus at None.
        /// </summary>
        public DisconnectException(FailureReason reason, BluetoothGattStatus status)
            : base(reason, status)
        {
        }

        public DisconnectException()
        {
        }

        public DisconnectException([CanBeNull] string message)
            : base(message)
        {
        }

        public DisconnectException([CanBeNull] string message, [CanBeNull] Exception innerException)
            : base(message, innerException)
        {
        }
    }
}
