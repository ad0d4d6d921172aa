/*
 * Version strings for the DLL and the firmware.
 */
namespace Syrora.MpHal.MediumService.Common.HiPro
{
	public interface IHiProVersionInfo
	{
		string DllVersion { get; }
		string FirmwareVersion { get; }
	}
}
