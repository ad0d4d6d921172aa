/*
 * Closed set of BlChannel names. The private constructor means callers can only use these five,
 * and each getter builds a new instance on every access.
 */
namespace Syrora.OneApp.Module.RemoteAssistance.Core.Services.Shared.Cloud.Configuration.Channels;

internal class BlChannel : ChannelName
{
    private BlChannel(string name)
        : base(name)
    {
    }

    public static BlChannel TextMessages => new BlChannel("TextMessages");

    public static BlChannel HearingInstrumentsInfo => new BlChannel("HearingInstrumentsInfo");

    public static BlChannel VisitStatus => new BlChannel("VisitStatus");

    public static BlChannel DetectedInstruments => new BlChannel("DetectedInstruments");

    public static BlChannel VideoControl => new BlChannel("VideoControl");
}
