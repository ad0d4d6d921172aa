/*
 * Signals a notification failure on a characteristic. Unlike the connect, disconnect and MTU
 * exceptions, it derives directly from Exception, so it carries no Reason or GattStatus.
 */
namespace Syrora.MpHal.MediumService.Common.Android.Exceptions
{
    using System;
    using JetBrains.Annotations;

    [Serializable]
    public class MaxCharacteristicNotificationException : Exception
    {
        public MaxCharacteristicNotificationException()
        {
        }

        public MaxCharacteristicNotificationException([CanBeNull] string message)
            : base(message)
        {
        }

        public MaxCharacteristicNotificationException([CanBeNull] string message, [CanBeNull] Exception innerException)
            : base(message, innerException)
        {
        }
    }
}
