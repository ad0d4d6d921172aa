/*
 * A detected-instruments event with no fields; only its type tells handlers what happened.
 */
namespace Syrora.OneApp.Module.RemoteAssistance.Core.Services.Shared.Cloud.Contracts.ChannelCommunicationEvents.DetectedInstruments;

internal sealed class DetectedInstrumentsEventData : CloudCommunicationEventData
{
    public DetectedInstrumentsEventData() { }
}
