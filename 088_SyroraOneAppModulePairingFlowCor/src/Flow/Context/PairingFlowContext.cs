/*
 * Holds the mutable state of the pairing flow: the detected and selected instrument groups, flags
 * for unsupported, paired, companion-not-found and connected, and the connectivity-issues trigger.
 */
namespace Syrora.OneApp.Module.PairingFlow.Core.Flow.Context;

using Lib.Hal.Session.Contracts.HearingInstrument.HiGroup;

public class PairingFlowContext
{
    public InstrumentsGroup? DetectedInstruments { get; set; }
   
    public InstrumentsGroup? SelectedInstruments { get; set; }

    public bool IsUnsupportedHiDetected { get; set; }

    public bool IsHearingInstrumentPaired { get; set; }

    public bool IsCompanionNotFoundConfirmed { get; set; }

    public bool AreHearingAidsConnected { get; set; }

    public ConnectivityIssuesTrigger ConnectivityIssuesTrigger { get; set; }
}
