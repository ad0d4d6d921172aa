/*
 * Exception for a failed connect operation. It adds nothing to OperationExecutionException, and
 * each constructor forwards its arguments to the matching base constructor.
 */
namespace Syrora.MpHal.MediumService.Common.Android.Exceptions
{
    using System;
    using JetBrains.Annotations;
    using Syrora.MpHal.MediumService.Common.Android.BleAbstractions;
    using Syrora.MpHal.MediumService.Common.Android.OperationExecutor;

    [Serializable]
    public class ConnectException : OperationExecutionException
    {
        /// <summary>
        /// This is the only constructor here that sets Reason and GattStatus. The others leave
        /// GattStatus at None.
        /// </summary>
        public ConnectException(FailureReason reason, BluetoothGattStatus status)
            : base(reason, status)
        {
        }

        public ConnectException()
        {
        }

        public ConnectException([CanBeNull] string message)
            : base(message)
        {
        }

        public ConnectException([CanBeNull] string message, [CanBeNull] Exception innerException)
            : base(message, innerException)
        {
        }
    }
}
