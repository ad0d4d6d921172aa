/*
 * Connection type flags. NotSpecified is 0, the empty combination.
 */
using System;

namespace Syrora.MpHal.MediumService.Common.HiPro
{
	[Flags]
	public enum ConnectionTypes
	{
		NotSpecified = 0,
		ComPort = 1,
		USB = 2,
		HighSpeedUSB = 4
	}
}
