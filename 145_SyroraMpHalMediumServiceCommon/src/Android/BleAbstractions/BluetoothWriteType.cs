/*
 * GATT write modes. Default is 2, so default(BluetoothWriteType), which is 0, has no name.
 */
namespace Syrora.MpHal.MediumService.Common.Android.BleAbstractions
{
	public enum BluetoothWriteType
	{
		Default = 2,
		NoResponse = 1,
		Signed = 4
	}
}
