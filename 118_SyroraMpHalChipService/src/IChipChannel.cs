using Syrora.MpHal.HearingInstrumentContracts;
using Syrora.MpHal.MediumService;
using Syrora.MpHal.Ninjago.Logical;

namespace Syrora.MpHal.ChipService;

/// <summary>
/// Channel to one instrument; connect the medium before requesting the memory accessor.
/// </summary>
internal interface IChipChannel : IDisposable
{
    /// <summary>
    /// Creates or returns a <see cref="IMemoryChipAccessor"/> used for accessing a HI's HiApiInterface items.
    /// </summary>
    /// <returns>An instance of a <see cref="IMemoryChipAccessor"/>.</returns>
    /// <remarks>Connection to the Hi must be established before calling this method. Use <see cref="ConnectMediumConnectionAsync"/>.</remarks>
    IMemoryChipAccessor GetOrCreateMemoryChipAccessor();

    /// <summary>
    ///     Event to inform that we got new data from Hi
    /// </summary>
    event EventHandler<EventDataReceivedEventArgs> OnDataReceived;

    /// <summary>
    /// The application ID. Obtained when DFI is written to, read from or loaded
    /// during connect. Can be written by higher level code while connected.
    /// </summary>
    int ApplicationId { get; }

    /// <summary>
    /// The application SW version number. Obtained when DFI is written to, read from or loaded
    /// during connect. Can be written by higher level code while connected.
    /// </summary>
    Version ApplicationVersion { get; }

    /// <summary>
    ///     The port of the medium service
    /// </summary>
    string Port { get; }

    /// <summary>
    /// Platform flags that callers use to pick medium specific behaviour.
    /// </summary>
    bool IsIosMedium { get; }

    bool IsAndroidMedium { get; }
    /// <summary>
    /// Decides whether the release package flow applies to the connected instrument.
    /// </summary>
    bool IsReleasePackageSupportedFlow();


    /// <summary>
    ///     Connects the medium service with the Hi
    /// </summary>
    /// <remarks>
    ///     Can be used to change an existing medium service connection
    /// </remarks>
    /// <param name="connectionOptions">A setting that are passed on to the medium service when connecting</param>
    Task ConnectMediumConnectionAsync(ConnectOptions? connectionOptions = null);

    /// <summary>
    ///     Disconnects the connection to the medium service
    ///     In case medium service is not connected, this method will do no operation.
    /// </summary>
    Task DisconnectMediumConnectionAsync();

    /// <summary>
    ///     Creates the chip accessor to be used for NinjagoProtocol commands to HI.
    /// </summary>
    Task CreateChipAccessor();

    /// <summary>
    ///     Closes the chip accessor and opens the medium, if it is closed
    /// </summary>
    Task CloseChipAccessor();

    /// <summary>
    /// Runs the function only while connected and passes its result through.
    /// </summary>
    Task<T> ExecuteOnConnectedAsync<T>(Func<Task<T>> function);
    Task ExecuteOnConnectedAsync(Func<Task> function);

    /// <summary>
    ///     Update the bonding information for the HI connected to the channel
    /// </summary>
    /// <param name="option">Bonding option</param>
    Task UpdateBondingAsync(BondingOption option);

    /// <summary>
    /// Binds an instrument side to this channel's port.
    /// </summary>
    void BindSideToPort(InstrumentSide side);

    /// <summary>
    ///     Gets the medium protocol used by the medium. Possible medium protocols are defined in <see cref="MediumProtocol"/>.
    /// </summary>
    /// <returns>A medium protocol.</returns>
    Task<string> GetMediumProtocolAsync();

    /// <summary>
    /// Queries the connection state of the medium at call time.
    /// </summary>
    Task<bool> IsConnectedAsync();

    /// <summary>
    /// Reads the instrument device ID from the chip using the Legacy protocol.
    ///
    /// The Legacy protocol, together with the V1 Chip-to-NX flow, provides a fallback way of reading the unique id of an HI.
    /// </summary>
    /// <returns>The device ID in the form of a dictionary of 'hex_encoded_value' key/value pairs.</returns>
    Task<Dictionary<string, string>> ReadLegacyInstrumentDeviceIdAsync();

    /// <summary>
    /// Reconnects to the chip currently connected. All values written to the HI that were not stored to NVRAM will be lost.
    /// </summary>
    /// <param name="initialDelay">Will wait this number of milliseconds before starting to try connect the accessor.</param>
    /// <param name="timeout">The maximum time to wait in milliseconds before a send or receive communication will timeout.
    /// Setting this value to 0 ensure the medium will use default.</param>
    Task ReconnectAsync(int initialDelay = 0, int timeout = 0);

    /// <summary>
    /// A service discovery which can be used by the Remote Assistance Service to obtain information about
    /// which services the connected HI maintains.
    /// </summary>
    /// <returns>A collection of <see cref="ServiceInfo"/> providing the information.</returns>
    Task<ICollection<ServiceInfo>> ServiceDiscovery();
        
    /// <summary>
    /// The session id and port are passed explicitly rather than taken from the channel.
    /// </summary>
    Task<int> GetRssiAsync(string sessionId, string port);
}
