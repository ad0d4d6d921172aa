/*
 * Describes a per-port chip controller that exposes its port and chip channel and runs chip
 * commands in a chosen command mode. It connects, disconnects and closes, reports its connection
 * state and raises data-received events. It also combines the state-change, uninitialize,
 * command-processing and notifier contracts, and it is disposable.
 */
using Syrora.MpHal.ChipService.StateMachine;
using Syrora.MpHal.MediumService;
using Syrora.MpHal.Ninjago.Logical;

namespace Syrora.MpHal.ChipService;

internal interface IAuroraChipController : IStateChange, IUninitializeController, ICommandProcessing,
    INotifyStateChanged<ChipControllerEventArgs>, IStateChangedNotifierAndUninitializer, IDisposable
{
    string Port { get; }
    IChipChannel ChipChannel { get; }

    event EventHandler<EventDataReceivedEventArgs> DataReceivedEvent;

    Task<ChipCommand[]> ExecuteChipCommandsAsync(CommandMode commandMode, ChipCommand[] chipCommands);

    Task ConnectAsync(string serialNumber, SessionType sessionType, ConnectionOptions connectOptions);
    Task DisconnectAsync(DisconnectOptions disconnectOptions);
    Task CloseAsync();
    ConnectionState GetConnectionState();

    void TryResolveGattError(AttMediumException attMediumException);
}
