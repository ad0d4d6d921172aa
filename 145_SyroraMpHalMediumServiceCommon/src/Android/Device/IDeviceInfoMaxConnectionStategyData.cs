/*
 * Per-device data: bond status, virtual profile state and the time of its last activity.
 */
using System;
using Syrora.MpHal.MediumService.Common.Android.BleAbstractions;

namespace Syrora.MpHal.MediumService.Common.Android.Device
{
	public interface IDeviceInfoMaxConnectionStategyData
	{
		bool IsBonded { get; }
		BluetoothProfileState VirtualDeviceState { get; }
		DateTime VirtualDeviceStateLastActivity { get; }
	}
}
