/*
 * Settings read by the connection service for its connection cap and bond-while-detecting flag,
 * and passed whole to each DeviceInfo it creates.
 */
namespace Syrora.MpHal.MediumService.Common.Android.Device;

public class DeviceConnectionParameters
{
    public int MaximumConcurrentBleConnections { get; set; }
    public bool EnableBondWhileDetecting { get; set; }
    public bool DelayedDisconnect { get; set; }
    public int BondReleaseTimeout { get; set; }
    public bool IsParallelExecutionEnabled { get; set; }
}
