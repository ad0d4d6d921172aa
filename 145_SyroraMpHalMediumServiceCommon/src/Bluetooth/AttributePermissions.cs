/*
 * Bit flags for attribute access, combined with bitwise OR.
 */
using System;

namespace Syrora.MpHal.MediumService.Common.Bluetooth
{
	[Flags]
	public enum AttributePermissions
	{
		Read = 1,
		ReadEncrypted = 4,
		Write = 2,
		WriteEncrypted = 8
	}
}
