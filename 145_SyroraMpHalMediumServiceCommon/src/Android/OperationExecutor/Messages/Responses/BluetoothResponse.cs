namespace Syrora.MpHal.MediumService.Common.Android.OperationExecutor.Messages.Responses
{
    /// <summary>
    /// Base class for all responses from the BluetoothExecutor
    /// </summary>
    public abstract class BluetoothResponse : BluetoothExecutorMessage, IBluetoothResponse
    {
    }
}
