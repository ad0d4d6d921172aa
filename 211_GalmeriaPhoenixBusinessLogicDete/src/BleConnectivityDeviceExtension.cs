namespace Galmeria.Phoenix.BusinessLogic.DetectConnectManager;

using DeviceType = Galmeria.Phoenix.BusinessLogic.DeviceType;

internal static class BleConnectivityDeviceExtension
{
    /// <summary>
    /// Copies the type, address, side and index of a paired device into the connectivity device.
    /// </summary>
    /// <param name="deviceUI">Device to update</param>
    /// <param name="deviceBL">Source device to read from and convert</param>
    /// <returns>The device object</returns>
    internal static BleConnectivityDevice Convert(this BleConnectivityDevice deviceUI, BlePairedDevice deviceBL)
    {
        deviceUI.DeviceType = deviceBL.DeviceType.ToDetectConnectDeviceType();
        deviceUI.BluetoothAddress = deviceBL.BluetoothAddress;

        // Use only the side field as input, ignore other values here.
        deviceUI.Sides = new[] { deviceBL.Side };
        // The index is stored only for the device's side; the other side keeps the default of
        // Sideable.
        var sidableIndex = new Sideable<int>();
        sidableIndex.Assign(deviceBL.Side, deviceBL.Index);
        deviceUI.SidableIndex = sidableIndex;

        return deviceUI;
    }
}
