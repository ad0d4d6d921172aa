/*
 * Common base for the selected hearing-instrument events; it can be created on its own and adds no
 * members.
 */
namespace Syrora.OneApp.Module.RemoteAssistance.Core.Services.Shared.Cloud.Contracts.ChannelCommunicationEvents.SelectedHearingInstruments;

internal class SelectedHearingInstrumentsEventData : CloudCommunicationEventData
{
    public SelectedHearingInstrumentsEventData() { }
}
