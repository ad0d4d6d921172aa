/*
 * Converts the four Android BLE scan failure codes to BluetoothScanFailure, with InternalError
 * becoming Internal. Any other code throws ArgumentOutOfRangeException, so the caller gets an
 * exception rather than a default value.
 */
using System;
using Android.Bluetooth.LE;
using Syrora.MpHal.MediumService.Common.Android.Detection;

namespace Syrora.MpHal.MediumService.Android.Extensions
{
	internal static class BluetoothScanFailureExtensions
	{
		public static BluetoothScanFailure ToBluetoothScanFailure(this ScanFailure enumVal)
		{
			switch (enumVal)
			{
				case ScanFailure.AlreadyStarted:
					return BluetoothScanFailure.AlreadyStarted;
				case ScanFailure.ApplicationRegistrationFailed:
					return BluetoothScanFailure.ApplicationRegistrationFailed;
				case ScanFailure.InternalError:
					return BluetoothScanFailure.Internal;
				case ScanFailure.FeatureUnsupported:
					return BluetoothScanFailure.FeatureUnsupported;
				default:
					throw new ArgumentOutOfRangeException(nameof(enumVal), enumVal, null);
			}
		}
	}
}
