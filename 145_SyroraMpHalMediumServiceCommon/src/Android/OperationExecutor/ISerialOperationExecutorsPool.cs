using Syrora.MpHal.MediumService.Common.Android.OperationExecutor.Messages;

namespace Syrora.MpHal.MediumService.Common.Android.OperationExecutor
{
	/// <summary>
	/// One serial operation executor per device; messages from the Bluetooth stack are posted to the
	/// executor of the device they concern.
	/// </summary>
	public interface ISerialOperationExecutorsPool : IBluetoothLEOperationExecutor
	{
		void PostMessage(BluetoothExecutorMessage message);

		string GetContext(string port);
	}
}
