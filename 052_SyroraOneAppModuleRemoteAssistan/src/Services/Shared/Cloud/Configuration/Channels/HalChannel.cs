/*
 * Closed set of HalChannel names. Because the constructor is private, only these six are
 * available, and each property returns a newly built instance on every read.
 */
namespace Syrora.OneApp.Module.RemoteAssistance.Core.Services.Shared.Cloud.Configuration.Channels;

internal class HalChannel : ChannelName
{
    private HalChannel(string name)
        : base(name)
    {
    }

    public static HalChannel Channel1 => new HalChannel("HAL1");

    public static HalChannel Channel2 => new HalChannel("HAL2");

    public static HalChannel Control => new HalChannel("HALControl");

    public static HalChannel DetectMaster => new HalChannel("HALDetectMaster");

    public static HalChannel DetectSlave => new HalChannel("HALDetectSlave");

    public static HalChannel DetectPort => new HalChannel("HalDetectPort");
}
