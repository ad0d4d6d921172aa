/*
 * Carries the selected hearing-instrument pair given to the constructor; the value is stored as
 * passed, with no null check, and cannot be replaced because the property has no setter.
 */
namespace Syrora.OneApp.Module.RemoteAssistance.Core.Services.Shared.Cloud.Contracts.ChannelCommunicationEvents.SelectedHearingInstruments;

using Syrora.OneApp.Module.RemoteAssistance.Core.Services.Shared.Cloud.Contracts.HearingInstruments;

internal class SelectedHearingInstrumentsInfoEventData : SelectedHearingInstrumentsEventData
{
    public SelectedHearingInstrumentsInfoEventData(SelectedPair selectedHearingInstrumentPair)
    {
        SelectedHearingInstrumentPair = selectedHearingInstrumentPair;
    }

    public SelectedPair SelectedHearingInstrumentPair { get; }
}
