namespace Galmeria.Phoenix.UsageLogging;

/// <summary>
/// Simulated is logged apart from Connected, so fittings without hardware can be told apart.
/// </summary>
public enum InstrumentStatus
{
    NoInstrument,
    Simulated,
    Connected
}

/// <summary>
/// Fitting level change is the only reason that can be logged at present.
/// </summary>
public enum DisconnectionReason
{
    FittingLevelChanged,
    // 179's InstrumentSelectionViewModel logs the disconnect of smart speaker module sides whose type is no longer
    // available for the selection (own value: a reason of its own in the log)
    TypeNotAvailable
}
