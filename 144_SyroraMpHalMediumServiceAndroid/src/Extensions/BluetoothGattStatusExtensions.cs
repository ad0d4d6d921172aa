/*
 * Converts Android GATT status codes into the platform-neutral BluetoothGattStatus.
 * ToBluetoothGattStatus handles operation results. ToConnectionGattError handles connection-change
 * codes and hands anything it does not list to ToBluetoothGattStatus. A code that neither method
 * lists is matched to the BluetoothGattStatus member with the same numeric value, or becomes
 * Unknown with an error logged.
 */
using System;
using Android.Bluetooth;
using Syrora.MpHal.LoggingInterface;
using Syrora.MpHal.MediumService.Common.Android.BleAbstractions;

namespace Syrora.MpHal.MediumService.Android.Extensions
{
	internal static class BluetoothGattStatusExtensions
	{
		/// <summary>
		/// Raw cases such as (GattStatus)0x8 are matched by numeric value, just like the named
		/// members.
		/// </summary>
		public static BluetoothGattStatus ToBluetoothGattStatus(this GattStatus enumVal, ILogger? logger = null)
		{
			switch (enumVal)
			{
				case GattStatus.Success:
					return BluetoothGattStatus.Success;
				case GattStatus.ReadNotPermitted:
					return BluetoothGattStatus.ReadNotPermitted;
				case GattStatus.WriteNotPermitted:
					return BluetoothGattStatus.WriteNotPermitted;
				case GattStatus.InsufficientAuthentication:
					return BluetoothGattStatus.InsufficientAuthentication;
				case GattStatus.RequestNotSupported:
					return BluetoothGattStatus.RequestNotSupported;
				case GattStatus.InvalidOffset:
					return BluetoothGattStatus.InvalidOffset;
				case (GattStatus)0x8:
					return BluetoothGattStatus.Timeout;
				case GattStatus.InvalidAttributeLength:
					return BluetoothGattStatus.InvalidAttributeLength;
				case GattStatus.InsufficientEncryption:
					return BluetoothGattStatus.InsufficientEncryption;
				case (GattStatus)0x8f:
					return BluetoothGattStatus.AuthenticationOrEncryptionInsufficient;
				// The same raw code 0x101 gives ApplicationRegistrationFailed here but
				// AlreadyConnected in ToConnectionGattError, so the result depends on which method
				// the caller uses.
				case (GattStatus)0x101:
					return BluetoothGattStatus.ApplicationRegistrationFailed;
				default:
					logger?.Debug(() => $"Uncommon GattStatus: {enumVal} trying to parse it to a known one.");
					// Checks the integer against the values BluetoothGattStatus declares. An
					// unlisted Android code is kept only if BluetoothGattStatus has a member with
					// the same number; otherwise the method returns Unknown.
					if (Enum.IsDefined(typeof(BluetoothGattStatus), (int) enumVal))
					{
						var parsedStatus = (BluetoothGattStatus) enumVal;
						logger?.Debug(() => $"Parsed GattStatus: {enumVal} - BluetoothGattStatus: {parsedStatus}");
						return parsedStatus;
					}

					logger?.Error($"Failed to parse GattStatus: {enumVal}", nameof(ToBluetoothGattStatus));
					return BluetoothGattStatus.Unknown;
			}
		}

		/// <summary>
		/// Lists disconnect reasons and connection failures. A code not listed, for example
		/// ReadNotPermitted, is logged as a warning and then converted by ToBluetoothGattStatus,
		/// which may log it again.
		/// </summary>
		public static BluetoothGattStatus ToConnectionGattError(this GattStatus enumVal, ILogger? logger = null)
		{
			switch (enumVal)
			{
				case GattStatus.Success:
					return BluetoothGattStatus.Success;
				case (GattStatus)0x1:
					return BluetoothGattStatus.Failure;
				case (GattStatus)0x8:
					return BluetoothGattStatus.Timeout;
				case (GattStatus)0x13:
					return BluetoothGattStatus.ConnectionTerminatedByPeerUser;
				case (GattStatus)0x16:
					return BluetoothGattStatus.ConnectionTerminatedByLocalHost;
				case (GattStatus)0x22:
					return BluetoothGattStatus.LinkLossConnectionTimeout;
				case (GattStatus)0x3e:
					return BluetoothGattStatus.ConnectionFailedToBeEstablished;
				case (GattStatus)0x3f:
					return BluetoothGattStatus.ConnectionFailedToBeEstablishedClientTerminated;
				case (GattStatus)0x85:
					return BluetoothGattStatus.UnknownL2CapConnectionResult;
				case (GattStatus)0x93:
					return BluetoothGattStatus.ConnectionTerminatedByRemoteDueToPeerUserTermination;
				case (GattStatus)0x100:
					return BluetoothGattStatus.ConnectionCongested;
				case (GattStatus)0x101:
					return BluetoothGattStatus.AlreadyConnected;
				case (GattStatus)0x15:
					return BluetoothGattStatus.ConnectionTerminatedDueToLowResources;
				case (GattStatus)0x90:
					return BluetoothGattStatus.ConnectionTerminatedByRemoteDueToLowResources;
				case (GattStatus)0x91:
					return BluetoothGattStatus.ConnectionTerminatedByRemoteDueToPowerOff;
				case (GattStatus)0x92:
					return BluetoothGattStatus.ConnectionTerminatedByRemoteDueToLowPowerSwitchOf;
				default:
					logger?.Warn($"Unknown Connection GattStatus: {enumVal}, trying with BluetoothGattStatus", nameof(ToConnectionGattError));
					return enumVal.ToBluetoothGattStatus(logger);
			}
		}
	}
}
