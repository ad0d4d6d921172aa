namespace Syrora.MpHal.MediumService.Common.Android.OperationExecutor.Messages
{
    /// <summary>
    /// Base of all messages (commands and responses) to the executor
    /// </summary>
    public class BluetoothExecutorMessage
    {
        /// <summary>
        /// Common base so commands, responses and timeouts can travel through one message stream.
        /// </summary>
        public BluetoothExecutorMessage()
        {
        }
    }
}
