/*
 * Read-only descriptor whose UUID is a Guid, unlike the string UUIDs of characteristics.
 */
using System;

namespace Syrora.MpHal.MediumService.Common.Bluetooth
{
	public interface IGattDescriptor
	{
		IGattCharacteristic Characteristic { get; }
		Guid Uuid { get; }
		byte[] Value { get; }
	}
}
