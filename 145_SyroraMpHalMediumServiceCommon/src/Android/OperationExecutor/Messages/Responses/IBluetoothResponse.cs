namespace Syrora.MpHal.MediumService.Common.Android.OperationExecutor.Messages.Responses
{
    /// <summary>
    /// A response the Bluetooth executor hands to the running command and to the response filters.
    /// </summary>
    public interface IBluetoothResponse
    {
    }
}
