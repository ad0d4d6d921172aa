// Stand-in for the FTDI D2XX driver: the FTDI USB chips attached here (by default the one of the HI-PRO 2 box).
using System;
using System.Collections.Generic;
using System.Linq;
using Syrora.MpHal.MediumService.Common.HiPro;

namespace HiProDriver.StandIn
{
    /// <summary>
    /// FTDI devices by serial number; a device can be opened once until it is closed again.
    /// </summary>
    public sealed class Ftd2xxDriver : ISafeFtd2xxNativeMethods
    {
        private readonly object sync = new object();
        private readonly List<string> deviceIds;
        private readonly Dictionary<nint, string> openHandles = new Dictionary<nint, string>();
        private nint nextHandle = 0x100;

        public Ftd2xxDriver(params string[] deviceIds)
        {
            this.deviceIds = (deviceIds == null || deviceIds.Length == 0 ? new[] { "FT4HP2A7" } : deviceIds).ToList();
        }

        public string[] GetAllIdsOfClosedDevices()
        {
            lock (sync)
            {
                return deviceIds.Where(id => !openHandles.ContainsValue(id)).ToArray();
            }
        }

        public bool OpenDeviceById(string deviceId, out nint handle)
        {
            lock (sync)
            {
                handle = IntPtr.Zero;
                if (!deviceIds.Contains(deviceId) || openHandles.ContainsValue(deviceId))
                {
                    return false;
                }

                handle = nextHandle++;
                openHandles.Add(handle, deviceId);
                return true;
            }
        }

        public bool CloseDevice(nint handle)
        {
            lock (sync)
            {
                return openHandles.Remove(handle);
            }
        }

        public bool GetNumberOfFtdDevices(out int numberOfDevices)
        {
            lock (sync)
            {
                numberOfDevices = deviceIds.Count;
                return true;
            }
        }

        public void Dispose()
        {
            lock (sync)
            {
                openHandles.Clear();
            }
        }
    }
}
