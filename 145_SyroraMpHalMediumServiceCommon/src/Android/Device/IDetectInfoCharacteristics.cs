/*
 * Groups the three DetectInfo characteristics: version, data request and data response.
 */
using Syrora.MpHal.MediumService.Common.Android.BleAbstractions;

namespace Syrora.MpHal.MediumService.Common.Android.Device
{
	public interface IDetectInfoCharacteristics
	{
		IGattCharacteristic DetectInfoVersionCharacteristic { get; }
		IGattCharacteristic DetectInfoDataReqCharacteristic { get; }
		IGattCharacteristic DetectInfoDataRespCharacteristic { get; }
	}
}
