using Syrora.MpHal.MediumService.Common.Android.BleAbstractions;
using Syrora.MpHal.MediumService.Common.Android.OperationExecutor.Messages.Responses;

namespace Syrora.MpHal.MediumService.Common.Android.OperationExecutor.Messages.Commands
{
    /// <summary>
    /// One Bluetooth command. A command can be either synchronous (no need to wait response) or asynchronous (need to wait first response).
    /// </summary>
    public abstract class BluetoothCommand : BluetoothExecutorMessage
    {
        /// <summary>
        /// Timeout in seconds used when a subclass passes none.
        /// </summary>
        private const int BluetoothCommandTimeout = 10;

        protected BluetoothCommand(IBleDevice device) : this(device, TimeSpan.FromSeconds(BluetoothCommandTimeout))
        {
        }

        protected BluetoothCommand(IBleDevice device, TimeSpan timeout)
        {
            // A new Guid per instance gives each command its own identity for equality and for
            // timeout messages.
            Id = Guid.NewGuid();
            Device = device ?? throw new ArgumentNullException(nameof(device));
            Timeout = timeout;
        }

        /// <summary>
        /// An unique identifier that identifies <see cref="BluetoothCommand">Bluetooth Commands</see>
        /// </summary>
        public Guid Id { get; }
        
        /// <summary>
        /// The device this command is associated with.
        /// </summary>
        public IBleDevice Device { get; }
        
        /// <summary>
        /// The GATT connection that this command is associated with.
        /// </summary>
        public IGattConnection? Connection { get; set; }
        
        /// <summary>
        /// The max time allowed between <see cref="Execute"/> is first called and until  <see cref="OnResponse"/> returns <see cref="ResponseProcessingStatus.MatchedCommand"/>.
        /// </summary>
        public TimeSpan Timeout { get; }

        /// <summary>
        /// Specifies if this command requires a connection before it can be executed.
        /// </summary>
        /// <remarks>
        /// Note, some command may need an active connection before it can be executed.
        /// </remarks>
        public abstract bool RequiresConnection { get; }

        /// <summary>
        /// Starts execution of Bluetooth Command.
        /// </summary>
        /// <returns>Specifies if the <see cref="OnResponse"/> needs to be called before the command is considered completed.</returns>
        public abstract ExecutionStatus Execute();
        
        /// <summary>
        /// Called on every new incoming Bluetooth Response. 
        /// </summary>
        /// <returns>Specifies if the response matched this command.</returns>
        public abstract ResponseProcessingStatus OnResponse(IBluetoothResponse response);
        
        /// <summary>
        /// Called when a BluetoothCommand fails.
        /// </summary>
        public abstract void Fail(FailureReason reason, BluetoothGattStatus status);

        /// <summary>
        /// Equality uses Id only, so two commands with identical fields but created separately are
        /// never equal.
        /// </summary>
        public override bool Equals(object? obj)
        {
            return obj is BluetoothCommand command &&
                   Id.Equals(command.Id);
        }

        public override int GetHashCode()
        {
            // The hash derives only from Id, which keeps it consistent with Equals.
            return 2108858624 + EqualityComparer<Guid>.Default.GetHashCode(Id);
        }
    }
}
