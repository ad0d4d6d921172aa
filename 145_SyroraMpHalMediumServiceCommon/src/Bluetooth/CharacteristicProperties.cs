/*
 * Characteristic property flags, each a distinct power of two, so Read, Write and Notify can
 * combine in one value, for example 26.
 */
using System;

namespace Syrora.MpHal.MediumService.Common.Bluetooth
{
	[Flags]
	public enum CharacteristicProperties
	{
		Broadcast = 1,
		Read = 2,
		WriteWithoutResponse = 4,
		Write = 8,
		Notify = 16,
		Indicate = 32,
		AuthenticatedSignedWrites = 64,
		ExtendedProperties = 128,
		NotifyEncryptionRequired = 256,
		IndicateEncryptionRequired = 512
	}
}
