/*
 * Base exception for failed operations, carrying a FailureReason and a BluetoothGattStatus along
 * with the usual message. The connect, disconnect and MTU exceptions derive from it and forward to
 * these constructors.
 */
namespace Syrora.MpHal.MediumService.Common.Android.Exceptions
{
    using System;
    using JetBrains.Annotations;
    using Syrora.MpHal.MediumService.Common.Android.BleAbstractions;
    using Syrora.MpHal.MediumService.Common.Android.OperationExecutor;

    [Serializable]
    public class OperationExecutionException : Exception
    {
        public OperationExecutionException()
        {
            // Every constructor without a status sets None explicitly, so GattStatus reads None
            // unless a status was passed in.
            this.GattStatus = BluetoothGattStatus.None;
        }

        /// <summary>
        /// The only constructor that assigns Reason. The message defaults to null, in which case
        /// Exception supplies its own default text.
        /// </summary>
        public OperationExecutionException(FailureReason reason, BluetoothGattStatus status, [CanBeNull] string message = null)
            : base(message)
        {
            this.Reason = reason;
            this.GattStatus = status;
        }

        public OperationExecutionException([CanBeNull] string message)
            : base(message)
        {
            this.GattStatus = BluetoothGattStatus.None;
        }

        public OperationExecutionException([CanBeNull] string message, [CanBeNull] Exception innerException)
            : base(message, innerException)
        {
            this.GattStatus = BluetoothGattStatus.None;
        }

        public FailureReason Reason { get; }

        public BluetoothGattStatus GattStatus { get; }
    }
}
