/*
 * Gives callers one IDataTransferStrategy for notifications, writes and reads over two different
 * BLE access styles. In one style the characteristic object does the work itself; in the other a
 * device object does it and takes the characteristic as an argument on every call. The factory
 * picks the style by checking runtime types, and checks the device before the characteristic.
 */
using Syrora.MpHal.MediumService.Common.NoahLinkWireless.BleAbstractions;
using System;
using System.Threading.Tasks;

namespace Syrora.MpHal.MediumService.Windows.NoahLinkWireless.NativeImpl
{
    /// <summary>
    /// Enabling and disabling notifications are plain calls on the characteristic, so their tasks
    /// are already complete once the call returns.
    /// </summary>
    public class DataTransferCPD1Strategy : IDataTransferStrategy
    {
        ICharacteristicCPD1Wrapper characteristic;
        public DataTransferCPD1Strategy(ICharacteristicCPD1Wrapper characteristic)
        {
            this.characteristic = characteristic;
        }

        public Task EnableNotificationsAsync(NotificationCallbackWrapper callbackWrapper)
        {
            characteristic.EnableNotification(callbackWrapper);
            return Task.CompletedTask;
        }

        public Task DisableNotificationsAsync()
        {
            characteristic.DisableNotification();
            return Task.CompletedTask;
        }

        public Task WriteValueWithoutResponseAsync(byte[] data)
        {
            return characteristic.WriteValueWithoutResponseAsync(data);
        }

        public Task WriteValueWithResponseAsync(byte[] data)
        {
            return characteristic.WriteValueWithResponseAsync(data);
        }

        public Task<byte[]> ReadCharacteristicValueAsync()
        {
            // Returns the characteristic's current Data property as the result, without making a
            // separate asynchronous read request.
            return Task.FromResult(characteristic.Data);
        }
    }

    /// <summary>
    /// Keeps the characteristic only as a handle to pass to the device, which performs every
    /// operation.
    /// </summary>
    public class DataTransferCPD2Strategy : IDataTransferStrategy
    {
        IBleDeviceCPD2Wrapper device;
        ICharacteristicWrapper characteristicWrapper;

        public DataTransferCPD2Strategy(IBleDeviceCPD2Wrapper device, ICharacteristicWrapper characteristicWrapper)
        {
            this.device = device;
            this.characteristicWrapper = characteristicWrapper;
        }

        public Task EnableNotificationsAsync(NotificationCallbackWrapper callbackWrapper)
        {
            return device.EnableNotificationAsync(characteristicWrapper, callbackWrapper);
        }

        public Task DisableNotificationsAsync()
        {
            return device.DisableNotificationAsync(characteristicWrapper);
        }

        public Task WriteValueWithoutResponseAsync(byte[] data)
        {
            return device.WriteValueWithoutResponseAsync(characteristicWrapper, data);
        }

        public Task WriteValueWithResponseAsync(byte[] data)
        {
            return device.WriteValueWithResponseAsync(characteristicWrapper, data);
        }

        public Task<byte[]> ReadCharacteristicValueAsync()
        {
            return device.ReadCharacteristicValueAsync(characteristicWrapper);
        }
    }

    public class DataTransferStrategyFactory : IDataTransferStrategyFactory
    {
        public IDataTransferStrategy Create(IBleDeviceWrapper device, ICharacteristicWrapper characteristic)
        {
            // Because the device is tested first, a CPD2 device paired with a characteristic that
            // is also a CPD1 wrapper still gets the CPD2 strategy.
            if (device is IBleDeviceCPD2Wrapper cpd2Device)
            {
                return new DataTransferCPD2Strategy(cpd2Device, characteristic);
            }
            else if (characteristic is ICharacteristicCPD1Wrapper cpd1Wrapper)
            {
                return new DataTransferCPD1Strategy(cpd1Wrapper);
            }
            else
            {
                // Reached when the device is not a CPD2 wrapper and the characteristic is not a
                // CPD1 wrapper. The message lists both runtime types received and both accepted
                // interfaces.
                throw new ArgumentException($"Unexpected types received: [{device.GetType()},{characteristic.GetType()}]. One of expected types required: {typeof(IBleDeviceCPD2Wrapper)} or {typeof(ICharacteristicCPD1Wrapper)}");
            }
        }
    }
}
