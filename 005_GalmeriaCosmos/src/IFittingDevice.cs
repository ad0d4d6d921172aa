/*
 * Declares a fitting device. Status reads return a bool and pass the value through an out
 * parameter, Connect and Disconnect manage the link, GetFitting hands out the IFittingNearlink
 * channel, and battery, neckloop, power and connection changes arrive as events.
 */
namespace Galmeria.Cosmos
{
    public interface IFittingDevice
    {
        bool GetStatus(out string error);
        string GetTransportName();
        bool ReadBatteryStatus(out BatteryStatus status);
        bool ReadConnectionStatus(out DeviceConnection status);
        bool ReadNeckloopStatus(out bool connected);
        bool GetSerialNumber(out int serial);
        bool Connect(out EConnectStatus ConnectStatus);
        bool Disconnect();
        bool IsOn(out bool isOn);
        bool IsOff(out bool isOff);
        IFittingNearlink GetFitting();
        event BatteryChanged BatteryChanged;
        event NeckloopChanged NeckloopChanged;
        event PowerChanged PowerChanged;
        event ConnectionChanged ConnectionChanged;
    }
}
