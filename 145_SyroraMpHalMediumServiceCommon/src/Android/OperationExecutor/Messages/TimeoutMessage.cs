/*
 * Message raised when a command's timeout elapses, carrying that command's Id.
 * ExecutingExecutorState acts on it only when the Id equals the command still executing.
 */
namespace Syrora.MpHal.MediumService.Common.Android.OperationExecutor.Messages
{
    internal class TimeoutMessage : BluetoothExecutorMessage
    {
        public TimeoutMessage(Guid guid)
        {
            Guid = guid;
        }

        public Guid Guid { get; }

        public override string ToString()
        {
            return FormattableString.Invariant($"Timeout message. Guid: {Guid}");
        }
    }
}
