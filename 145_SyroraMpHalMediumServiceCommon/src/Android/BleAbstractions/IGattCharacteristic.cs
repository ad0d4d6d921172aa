/*
 * Characteristic with its owning service, descriptor lookup by UUID string, and a settable value
 * and write type.
 */
namespace Syrora.MpHal.MediumService.Common.Android.BleAbstractions
{
	public interface IGattCharacteristic
	{
		string Uuid { get; }
		IGattService Service { get; }

		IBluetoothGattDescriptor GetDescriptor(string uuid);

		byte[] Value { get; set; }
		BluetoothWriteType WriteType { get; set; }
	}
}
