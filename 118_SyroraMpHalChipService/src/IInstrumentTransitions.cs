using Syrora.MpHal.MediumService;

namespace Syrora.MpHal.ChipService;

/// <summary>
/// Connection lifecycle of instruments, addressed by port.
/// </summary>
internal interface IInstrumentTransitions
{
    /// <summary>
    ///     Establishes a connection with the instrument specified by the port
    /// </summary>
    /// <param name="port">
    ///     The port of the instrument
    /// </param>
    /// <param name="serialNumber">
    ///     The serial number of the instrument.
    /// </param>
    /// <param name="sessionType">
    ///     The session type
    /// </param>
    /// <param name="connectOptions">
    ///     The options given to the connection if relevant
    /// </param>
    /// <returns></returns>
    Task ConnectAsync(string port, string serialNumber, SessionType sessionType, ConnectionOptions connectOptions);

    /// <summary>
    ///     Disconnects from the instrument specified by the port on the provided chip accessor
    /// </summary>
    /// <param name="port">
    ///     The port of the instrument
    /// </param>
    /// <param name="disconnectOptions">
    ///     Options relevant to the disconnect if any
    /// </param>
    /// <returns></returns>
    Task DisconnectAsync(string port, DisconnectOptions disconnectOptions);

    /// <summary>
    ///     Closes the connection with the chip accessors medium service.
    /// </summary>
    /// <param name="port">The port.</param>
    /// <returns>Task</returns>
    Task CloseAsync(string port);

    /// <summary>
    /// The state is read synchronously, without querying the instrument.
    /// </summary>
    ConnectionState GetConnectionState(string port);
}
