/*
 * Signals a failed MTU request. It adds nothing to OperationExecutionException and forwards every
 * constructor to the matching base one.
 */
namespace Syrora.MpHal.MediumService.Common.Android.Exceptions
{
    using System;
    using JetBrains.Annotations;
    using Syrora.MpHal.MediumService.Common.Android.BleAbstractions;
    using Syrora.MpHal.MediumService.Common.Android.OperationExecutor;

    [Serializable]
    public class RequestMtuException : OperationExecutionException
    {
        /// <summary>
        /// Reports the failure reason and GATT status. The message stays null, and Reason is set
        /// only by this constructor.
        /// </summary>
        public RequestMtuException(FailureReason reason, BluetoothGattStatus status)
            : base(reason, status)
        {
        }

        public RequestMtuException()
        {
        }

        public RequestMtuException([CanBeNull] string message)
            : base(message)
        {
        }

        public RequestMtuException([CanBeNull] string message, [CanBeNull] Exception innerException)
            : base(message, innerException)
        {
        }
    }
}
