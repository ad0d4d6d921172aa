/*
 * Converts chip-service error details into this layer's type by copying the GATT status,
 * description and context of a Bluetooth error into a new object.
 */
using System;
using Syrora.MpHal.ChipService;

namespace Syrora.MpHal.HIConnectionManager;

public static class CommunicationErrorExtension
{
    public static AdditionalErrorInformation Convert(this global::Syrora.MpHal.ChipService.AdditionalErrorInformation additionalErrorInformation)
    {
        if (additionalErrorInformation is ChipService.BluetoothErrorInformation bluetoothErrorInformation)
        {
            return new BluetoothErrorInformation()
            {
                GattStatusCode = bluetoothErrorInformation.GattStatus,
                GattErrorDescription = bluetoothErrorInformation.GattErrorDescription,
                Context = bluetoothErrorInformation.Context
            };
        }

        // Every other subtype ends here, and so does a null argument, because the type pattern
        // does not match null.
        throw new NotSupportedException("The type of error information is not supported");
    }
}
