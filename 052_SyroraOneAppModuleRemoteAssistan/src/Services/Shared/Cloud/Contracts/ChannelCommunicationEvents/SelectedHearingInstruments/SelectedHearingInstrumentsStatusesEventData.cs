/*
 * Carries a selected-instruments connection status fixed at construction; the getter-only property
 * returns exactly what the constructor received, with no validation.
 */
namespace Syrora.OneApp.Module.RemoteAssistance.Core.Services.Shared.Cloud.Contracts.ChannelCommunicationEvents.SelectedHearingInstruments;

using Syrora.OneApp.Module.RemoteAssistance.Core.Services.Shared.Cloud.Contracts.HearingInstruments;

internal class SelectedHearingInstrumentsStatusesEventData : SelectedHearingInstrumentsEventData
{
    public SelectedHearingInstrumentsStatusesEventData(SelectedInstrumentsConnectionStatus connectionStatus)
    {
        ConnectionStatus = connectionStatus;
    }

    public SelectedInstrumentsConnectionStatus ConnectionStatus { get; }
}
