using Syrora.MpHal.MediumService.Common.NoahLinkWireless.BleAbstractions;

namespace Syrora.MpHal.MediumService.Common.NoahLinkWireless;

/// <summary>
/// A EventArgs containing a instrument
/// </summary>
public class InstrumentDetectedEventArgs : EventArgs
{
    /// <summary>
    /// The instrument
    /// </summary>
    public IBleDeviceWrapper Instrument { get; }

    /// <summary>
    /// EventArg containing a instrument
    /// </summary>
    /// <param name="instrument">The instrument</param>
    public InstrumentDetectedEventArgs(IBleDeviceWrapper instrument)
    {
        // Stores the detected instrument unchanged for event handlers.
        this.Instrument = instrument;
    }
}
