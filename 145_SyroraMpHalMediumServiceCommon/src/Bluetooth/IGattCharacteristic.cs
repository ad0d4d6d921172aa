/*
 * Characteristic inside an IGattService, with properties, permissions, descriptors and a value
 * that changes through UpdateValue. The write type and connection id of UpdateValue are optional,
 * and ValueChanged and Notify relate to value changes.
 */
using System;
using System.Collections.Generic;

namespace Syrora.MpHal.MediumService.Common.Bluetooth
{
	public interface IGattCharacteristic
	{
		IGattService Service { get; }
		string Uuid { get; }
		byte[] Value { get; }

		void UpdateValue(byte[] newValue, CharacteristicWriteType writeType = default, string connectionId = null);

		CharacteristicProperties Properties { get; }
		AttributePermissions Permissions { get; }
		IReadOnlyList<IGattDescriptor> Descriptors { get; }

		void AddDescriptor(IGattDescriptor descriptor);
		void Notify();

		event EventHandler<CharacteristicValueChangedEventArgs> ValueChanged;
	}
}
