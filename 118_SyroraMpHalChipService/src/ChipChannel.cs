/*
 * Keeps one core chip accessor per port, made by the factory only after the medium service reports
 * a successful connect, and a memory accessor built lazily on top of it. Both accessor fields are
 * read and replaced under accessorLock and are cleared together, so a memory accessor is never
 * handed out for a core accessor that has been replaced. Connecting creates the accessor and
 * subscribes to its events; disconnecting, closing and disposing detach the handler before the old
 * accessor is closed or disposed. ExecuteOnConnectedAsync reconnects when needed before running
 * the caller's work.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using Syrora.MpHal.HearingInstrumentContracts;
using Syrora.MpHal.LoggingInterface;
using Syrora.MpHal.MediumService;
using Syrora.MpHal.Ninjago.Logical;
using Syrora.MpHal.Ninjago.Protocol.UTL;

namespace Syrora.MpHal.ChipService;

/// <summary>
/// The connection of one port of a medium session to its hearing instrument: the medium connection
/// through the medium service, and on top of it the chip accessors that speak the instrument's
/// protocol. Events the instrument sends are passed on with the port filled in.
/// </summary>
internal sealed class ChipChannel : IChipChannel
{
    private readonly ILogger logger;
    private readonly IChipAccessorFactory chipAccessorFactory;
    private readonly IMediumService mediumService;
    private readonly IHICommandEventFactoryProvider commandEventFactoryProvider;
    private readonly IUtlMetadataHandlerSwitch utlMetadataHandlerSwitch;
    private readonly string sessionId;
    private readonly MediumConnection mediumConnection;
    /// <summary>
    /// Guards coreChipAccessor and memoryChipAccessor; every await happens outside the lock, since
    /// C# does not allow await inside a lock block.
    /// </summary>
    private readonly object accessorLock = new();
    private ICoreChipAccessor coreChipAccessor;
    /// <summary>
    /// Null until the first GetOrCreateMemoryChipAccessor call, and reset to null whenever the core
    /// accessor is replaced or dropped.
    /// </summary>
    private IMemoryChipAccessor memoryChipAccessor;
    /// <summary>
    /// Makes a second Dispose call return at once.
    /// </summary>
    private bool disposed;

    public ChipChannel(ILoggerProvider loggerProvider, IChipAccessorFactory chipAccessorFactory, IMediumService mediumService,
        IHICommandEventFactoryProvider commandEventFactoryProvider, IUtlMetadataHandlerSwitch utlMetadataHandlerSwitch, string sessionId,
        string mediumConnectionString, string port, int applicationId, Version applicationVersion)
    {
        // The logger stays null without a provider, which is why it is only used through ?. below.
        this.logger = loggerProvider?.GetLogger(GetType().ToString());
        this.chipAccessorFactory = chipAccessorFactory ?? throw new ArgumentNullException(nameof(chipAccessorFactory));
        this.mediumService = mediumService ?? throw new ArgumentNullException(nameof(mediumService));
        this.commandEventFactoryProvider = commandEventFactoryProvider;
        this.utlMetadataHandlerSwitch = utlMetadataHandlerSwitch;
        this.sessionId = sessionId;
        // A null connection string is passed on as empty, so a MediumConnection is always built.
        this.mediumConnection = new MediumConnection(mediumConnectionString ?? string.Empty);
        Port = port;
        ApplicationId = applicationId;
        ApplicationVersion = applicationVersion;
    }

    public event EventHandler<EventDataReceivedEventArgs> OnDataReceived;

    public int ApplicationId { get; set; }

    public Version ApplicationVersion { get; set; }

    public string Port { get; }

    /// <summary>
    /// A null medium name gives false; the match is a case-insensitive substring test, so a name
    /// such as "Phone iOS Bridge" matches.
    /// </summary>
    public bool IsIosMedium => mediumConnection.MediumName?.Contains("iOS", StringComparison.OrdinalIgnoreCase) ?? false;

    public bool IsAndroidMedium => mediumConnection.MediumName?.Contains("Android", StringComparison.OrdinalIgnoreCase) ?? false;

    /// <summary>
    /// Unsupported release packages are refused unless the medium connection enables the flow for
    /// missing release packages.
    /// </summary>
    public bool IsReleasePackageSupportedFlow()
    {
        // Returns false only when the flag equals "True" in any letter case; for example, "true"
        // gives false, while null or "yes" gives true.
        return !string.Equals(mediumConnection.IsMissingReleasePackageFlowEnabled, bool.TrueString, StringComparison.OrdinalIgnoreCase);
    }

    public IMemoryChipAccessor GetOrCreateMemoryChipAccessor()
    {
        lock (accessorLock)
        {
            if (memoryChipAccessor == null)
            {
                // The memory accessor can only wrap an existing core accessor, so asking before a
                // connect throws.
                if (coreChipAccessor == null)
                {
                    throw new ChipServiceException(ErrorId.InstrumentNotConnected, false, $"No chip accessor on port {Port}: the instrument is not connected.");
                }

                // Created inside the lock, so concurrent callers share one instance.
                memoryChipAccessor = chipAccessorFactory.Create(coreChipAccessor);
            }

            return memoryChipAccessor;
        }
    }

    public async Task ConnectMediumConnectionAsync(ConnectOptions? connectionOptions = null)
    {
        // The accessor is only created once the medium reports a successful connect; a false
        // result throws ConnectionLost.
        if (!await mediumService.ConnectAsync(sessionId, Port, connectionOptions).ConfigureAwait(false))
        {
            throw new ChipServiceException(ErrorId.ConnectionLost, true, $"The medium could not connect to the instrument on port {Port}.");
        }

        await CreateChipAccessor().ConfigureAwait(false);
    }

    public async Task DisconnectMediumConnectionAsync()
    {
        await CloseChipAccessor().ConfigureAwait(false);
        if (await mediumService.IsConnectedAsync(sessionId, Port).ConfigureAwait(false))
        {
            await mediumService.DisconnectAsync(sessionId, Port).ConfigureAwait(false);
        }
    }

    public async Task CreateChipAccessor()
    {
        // Closing first detaches the old accessor's handler and disposes it before the replacement
        // is made.
        await CloseChipAccessor().ConfigureAwait(false);
        var accessor = await chipAccessorFactory.Create(mediumService, commandEventFactoryProvider, utlMetadataHandlerSwitch, sessionId, Port).ConfigureAwait(false);
        // The handler is attached before the accessor is stored, so events from the moment of
        // creation are relayed.
        accessor.OnDataReceived += CoreChipAccessorOnDataReceived;
        lock (accessorLock)
        {
            coreChipAccessor = accessor;
            // The previous memory accessor wrapped the old core accessor, so it is dropped and
            // rebuilt on demand.
            memoryChipAccessor = null;
        }
    }

    public async Task CloseChipAccessor()
    {
        ICoreChipAccessor accessor;
        lock (accessorLock)
        {
            // The fields are cleared under the lock, and the close is awaited afterwards, outside
            // it.
            accessor = coreChipAccessor;
            coreChipAccessor = null;
            memoryChipAccessor = null;
        }

        if (accessor != null)
        {
            // Detached before closing, so events raised while closing are not relayed.
            accessor.OnDataReceived -= CoreChipAccessorOnDataReceived;
            try
            {
                await accessor.CloseAsync().ConfigureAwait(false);
            }
            finally
            {
                // Runs in finally, so a failing CloseAsync still disposes the accessor before its
                // exception propagates.
                accessor.Dispose();
            }
        }
    }

    /// <summary>
    /// Connects the medium first when the instrument is not connected.
    /// </summary>
    public async Task<T> ExecuteOnConnectedAsync<T>(Func<Task<T>> function)
    {
        await EnsureConnectedAsync().ConfigureAwait(false);
        return await function().ConfigureAwait(false);
    }

    public async Task ExecuteOnConnectedAsync(Func<Task> function)
    {
        await EnsureConnectedAsync().ConfigureAwait(false);
        await function().ConfigureAwait(false);
    }

    public Task UpdateBondingAsync(BondingOption option)
    {
        return mediumService.UpdateBondingAsync(sessionId, Port, option);
    }

    public void BindSideToPort(InstrumentSide side)
    {
        mediumService.BindSideToPort(sessionId, Port, side);
    }

    public Task<string> GetMediumProtocolAsync()
    {
        return Task.FromResult(mediumConnection.DesiredProtocol ?? string.Empty);
    }

    public Task<bool> IsConnectedAsync()
    {
        return mediumService.IsConnectedAsync(sessionId, Port);
    }

    /// <summary>
    /// A legacy instrument answers the identification read with its device id bytes.
    /// </summary>
    public async Task<Dictionary<string, string>> ReadLegacyInstrumentDeviceIdAsync()
    {
        var response = await mediumService.ReadIdentificationAsync(sessionId, Port, 0).ConfigureAwait(false);
        // A null response also fails this test, because response?.Status is then null.
        if (response?.Status != MediumResponseStatus.Success)
        {
            throw new ChipServiceException(ErrorId.CommunicationError, true, $"Identification read failed on port {Port}: {response?.StatusDescription}");
        }

        return new Dictionary<string, string>
        {
            { "DeviceId", Convert.ToHexString(response.Data ?? Array.Empty<byte>()) },
        };
    }

    /// <summary>
    /// Drops the connection and connects again, after the initial delay; a timeout (milliseconds)
    /// above zero bounds the new connect.
    /// </summary>
    public async Task ReconnectAsync(int initialDelay = 0, int timeout = 0)
    {
        // Disconnecting also closes the current chip accessor.
        await DisconnectMediumConnectionAsync().ConfigureAwait(false);
        if (initialDelay > 0)
        {
            await Task.Delay(initialDelay).ConfigureAwait(false);
        }

        var connect = ConnectMediumConnectionAsync();
        if (timeout > 0)
        {
            // WaitAsync throws a TimeoutException once the time runs out, for example after 5 s
            // with a timeout of 5000, but the connect task itself keeps running.
            await connect.WaitAsync(TimeSpan.FromMilliseconds(timeout)).ConfigureAwait(false);
        }
        else
        {
            await connect.ConfigureAwait(false);
        }

        logger?.Debug(() => string.Format(CultureInfo.InvariantCulture, "Reconnected port {0}, session {1}", Port, sessionId));
    }

    public Task<ICollection<ServiceInfo>> ServiceDiscovery()
    {
        ICoreChipAccessor accessor;
        lock (accessorLock)
        {
            // Taken under the lock; the discovery call itself is made after the lock is released.
            accessor = coreChipAccessor ?? throw new ChipServiceException(ErrorId.InstrumentNotConnected, false, $"No chip accessor on port {Port}: the instrument is not connected.");
        }

        return accessor.ServiceDiscovery();
    }

    public Task<int> GetRssiAsync(string sessionId, string port)
    {
        // Queries the session and port passed in, not this channel's own sessionId and Port.
        return mediumService.Gatt.GetRssiAsync(sessionId, port);
    }

    /// <summary>
    /// Unlike CloseChipAccessor, this only disposes the accessor without awaiting CloseAsync, and
    /// it leaves the medium connection as it is.
    /// </summary>
    public void Dispose()
    {
        if (disposed)
        {
            return;
        }

        disposed = true;
        ICoreChipAccessor accessor;
        lock (accessorLock)
        {
            accessor = coreChipAccessor;
            coreChipAccessor = null;
            memoryChipAccessor = null;
        }

        if (accessor != null)
        {
            accessor.OnDataReceived -= CoreChipAccessorOnDataReceived;
            accessor.Dispose();
        }
    }

    private async Task EnsureConnectedAsync()
    {
        bool hasAccessor;
        lock (accessorLock)
        {
            hasAccessor = coreChipAccessor != null;
        }

        // A reconnect happens when there is no accessor or when the medium reports the port as
        // down; a port that is up but has no accessor still goes through ConnectAsync.
        if (!hasAccessor || !await IsConnectedAsync().ConfigureAwait(false))
        {
            await ConnectMediumConnectionAsync().ConfigureAwait(false);
        }
    }

    private void CoreChipAccessorOnDataReceived(object sender, Ninjago.Protocol.EventDataReceivedEventArgs e)
    {
        // The protocol-level event args are copied into this namespace's type with Port added, and
        // the sender becomes this channel instead of the accessor.
        OnDataReceived?.Invoke(this, new EventDataReceivedEventArgs
        {
            Port = Port,
            ServiceId = e.ServiceId,
            EventId = e.EventId,
            SequenceNumber = e.SequenceNumber,
            Output = e.Output,
        });
    }
}
