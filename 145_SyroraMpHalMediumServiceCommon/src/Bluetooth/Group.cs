/*
 * Message groups. Numbering jumps from CoreDump at 4 to ErrorsAndWarnings at 31.
 */
namespace Syrora.MpHal.MediumService.Common.Bluetooth
{
	public enum Group
	{
		None = 0,
		VersionAndStatusInformation = 1,
		Authentication = 2,
		LinkManagement = 3,
		CoreDump = 4,
		ErrorsAndWarnings = 31
	}
}
