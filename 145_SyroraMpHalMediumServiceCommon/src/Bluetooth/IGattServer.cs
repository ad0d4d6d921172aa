/*
 * GATT server that advertises with settable data, holds services, and raises events for
 * subscriptions, read and write requests, and characteristic updates. Requests are answered
 * through RespondToRequest. Characteristics are found by UUID alone or by service and
 * characteristic UUID, and Internal exposes an underlying object.
 */
using System;
using System.Collections.Generic;

namespace Syrora.MpHal.MediumService.Common.Bluetooth
{
	public interface IGattServer
	{
		object Internal { get; }
		bool IsAdvertising { get; }
		GattAdvertisementData AdvertisementData { get; set; }

		void StartAdvertising();
		void StopAdvertising();

		IReadOnlyList<IGattService> Services { get; }

		void AddService(IGattService service);

		event EventHandler<CharacteristicEventArgs> CharacteristicSubscribed;
		event EventHandler<CharacteristicEventArgs> CharacteristicUnsubscribed;
		event EventHandler<AttributeRequestEventArgs> ReadRequestReceived;
		event EventHandler<AttributeRequestsEventArgs> WriteRequestsReceived;
		event EventHandler<CharacteristicValueChangedEventArgs> CharacteristicUpdated;

		void OnCharacteristicUpdated(IGattCharacteristic characteristic, string connectionId);
		void RespondToRequest(AttributeRequest request);
		IGattCharacteristic FindGattCharacteristic(string characteristicUuid);
		IGattCharacteristic FindGattCharacteristic(string serviceUuid, string characteristicUuid);
	}
}
