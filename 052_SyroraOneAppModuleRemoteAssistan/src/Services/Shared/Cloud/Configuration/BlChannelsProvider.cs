/*
 * Lists the channel names for the business-logic layer; every read of SupportedChannels builds a
 * new fixed-size array.
 */
namespace Syrora.OneApp.Module.RemoteAssistance.Core.Services.Shared.Cloud.Configuration;

internal class BlChannelsProvider : IBlChannelsProvider
{
    public IList<string> SupportedChannels => new[]
    {
        "TextMessages",
        "HearingInstrumentsInfo",
        "VisitStatus",
        "DetectedInstruments",
        "VideoControl"
    };
}
