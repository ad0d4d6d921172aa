/*
 * Supplies the current Bluetooth state asynchronously, as IBluetoothAdapter also does.
 */
using System.Threading.Tasks;

namespace Syrora.MpHal.MediumService.Common.Android.BleAbstractions
{
	public interface IBluetoothStateProvider
	{
		Task<BluetoothState> GetBluetoothStateAsync();
	}
}
