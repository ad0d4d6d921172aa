using System;

namespace Syrora.MpHal.MediumService.Common.Bluetooth
{
	/// <summary>
	/// A notification (or indication) of a characteristic value from the device.
	/// </summary>
	public class NotificationReceivedEventArgs : EventArgs
	{
		public NotificationReceivedEventArgs(byte[] data, string serviceUuid, string characteristicUuid)
		{
			Data = data;
			ServiceUuid = serviceUuid;
			CharacteristicUuid = characteristicUuid;
		}

		public byte[] Data { get; }

		public string ServiceUuid { get; }

		public string CharacteristicUuid { get; }
	}

	/// <summary>
	/// The device's connection went to a new status.
	/// </summary>
	public class DeviceConnectionStatusChangedEventArgs : EventArgs
	{
		public DeviceConnectionStatusChangedEventArgs(ConnectionStatus newConnectionStatus)
		{
			NewConnectionStatus = newConnectionStatus;
		}

		public ConnectionStatus NewConnectionStatus { get; }
	}

	/// <summary>
	/// A GATT operation of the device failed.
	/// </summary>
	public class DeviceGattErrorEventArgs : EventArgs
	{
		public DeviceGattErrorEventArgs(int gattStatusCode, string gattErrorDescription, ErrorId errorId, string context, string port)
		{
			GattStatusCode = gattStatusCode;
			GattErrorDescription = gattErrorDescription;
			ErrorId = errorId;
			Context = context;
			Port = port;
		}

		public int GattStatusCode { get; }

		public string GattErrorDescription { get; }

		public ErrorId ErrorId { get; }

		public string Context { get; }

		public string Port { get; }
	}

	/// <summary>
	/// Status of the instrument firmware as the fitting service reports it.
	/// </summary>
	public class StatusInformation
	{
		public int FwState0 { get; set; }

		public int FwState1 { get; set; }
	}

	public class StatusInformationEventArgs : EventArgs
	{
		public StatusInformationEventArgs(StatusInformation statusInformation)
		{
			StatusInformation = statusInformation;
		}

		public StatusInformation StatusInformation { get; }
	}

	/// <summary>
	/// Protocol and firmware versions as the fitting service reports them.
	/// </summary>
	public class VersionInformation
	{
		public byte FittingProtocolVersion { get; set; }

		public byte FittingMessageProtocolVersion { get; set; }

		public byte FittingTransportVersion { get; set; }

		public byte NvramFileNumber { get; set; }

		public byte FwVersion { get; set; }
	}

	/// <summary>
	/// Advertisement a GATT server sends while advertising.
	/// </summary>
	public class GattAdvertisementData
	{
	}

	/// <summary>
	/// A client (un)subscribed to a characteristic of a GATT server.
	/// </summary>
	public class CharacteristicEventArgs : EventArgs
	{
	}

	/// <summary>
	/// A read or write request a GATT server must respond to.
	/// </summary>
	public class AttributeRequest
	{
	}

	public class AttributeRequestEventArgs : EventArgs
	{
	}

	public class AttributeRequestsEventArgs : EventArgs
	{
	}
}
