/*
 * Maps a hardware-layer connection state onto the Phoenix connection state with the same name,
 * covering twenty values one to one. The switch matches exact values only, so no combined or
 * derived state is produced. Any hardware value outside the list, including a numeric value with
 * no named member, comes back as null rather than raising an exception.
 */
using Galmeria.Phoenix.BusinessLogic.HIConnection;

namespace Galmeria.Phoenix.BusinessLogic.HardwareAbstractionFacade;

/// <summary>
/// Extensions for ConnectionState conversion.
/// </summary>
internal static class ConnectionStateExtensions
{
    /// <summary>
    /// Convert MPHAL enum to phoenix enum.
    /// </summary>
    /// <param name="connectionState">MPHAL enum.</param>
    /// <returns>Phoenix enum.</returns>
    internal static ConnectionState? ToPhoenixType(this global::Syrora.MpHal.HIConnectionManager.ConnectionState connectionState)
    {
        // Arms pair members by name, not by underlying number, so the two enums may number their
        // members differently without breaking the mapping. A state added to the hardware enum
        // needs a new arm here; otherwise it falls through to the discard, and the caller receives
        // null and must decide how to treat it. Example: a hardware InstrumentNotPresent returns
        // Phoenix InstrumentNotPresent, while a value cast from an unused integer returns null.
        return connectionState switch
        {
            global::Syrora.MpHal.HIConnectionManager.ConnectionState.Initialized => ConnectionState.Initialized,
            global::Syrora.MpHal.HIConnectionManager.ConnectionState.Connected => ConnectionState.Connected,
            global::Syrora.MpHal.HIConnectionManager.ConnectionState.Disconnected => ConnectionState.Disconnected,
            global::Syrora.MpHal.HIConnectionManager.ConnectionState.Closed => ConnectionState.Closed,
            global::Syrora.MpHal.HIConnectionManager.ConnectionState.Error => ConnectionState.Error,
            global::Syrora.MpHal.HIConnectionManager.ConnectionState.Disconnecting => ConnectionState.Disconnecting,
            global::Syrora.MpHal.HIConnectionManager.ConnectionState.Closing => ConnectionState.Closing,
            global::Syrora.MpHal.HIConnectionManager.ConnectionState.Open => ConnectionState.Open,
            global::Syrora.MpHal.HIConnectionManager.ConnectionState.InitializedWTaget => ConnectionState.InitializedWTaget,
            global::Syrora.MpHal.HIConnectionManager.ConnectionState.DeviceUpdate => ConnectionState.DeviceUpdate,
            global::Syrora.MpHal.HIConnectionManager.ConnectionState.OK => ConnectionState.OK,
            global::Syrora.MpHal.HIConnectionManager.ConnectionState.InstrumentCommunicationFailure => ConnectionState.InstrumentCommunicationFailure,
            global::Syrora.MpHal.HIConnectionManager.ConnectionState.NotListeningForInstrument => ConnectionState.NotListeningForInstrument,
            global::Syrora.MpHal.HIConnectionManager.ConnectionState.InstrumentNotPresent => ConnectionState.InstrumentNotPresent,
            global::Syrora.MpHal.HIConnectionManager.ConnectionState.OnlyPartialInstrumentPresent => ConnectionState.OnlyPartialInstrumentPresent,
            global::Syrora.MpHal.HIConnectionManager.ConnectionState.IncompatibleInstrument => ConnectionState.IncompatibleInstrument,
            global::Syrora.MpHal.HIConnectionManager.ConnectionState.ConnectionFailed => ConnectionState.ConnectionFailed,
            global::Syrora.MpHal.HIConnectionManager.ConnectionState.NotConnected => ConnectionState.NotConnected,
            global::Syrora.MpHal.HIConnectionManager.ConnectionState.CommunicationFaulted => ConnectionState.CommunicationFaulted,
            global::Syrora.MpHal.HIConnectionManager.ConnectionState.CommunicationModuleFaulted => ConnectionState.CommunicationModuleFaulted,
            _ => null
        };
    }
}
