/*
 * Reads serial port entries from the registry key HARDWARE\DEVICEMAP\SERIALCOMM: Ports returns its
 * value names, and GetPortValue returns the data stored under one name.
 */
using System;
using Syrora.MpHal.MediumService.Common.HiPro;
using Microsoft.Win32;

namespace Syrora.MpHal.MediumService.Windows.HiPro
{
    class PortsProvider : IPortsProvider
    {

#region Implementation of IPortsProvider

        public string[] Ports
        {
            get
            {
                var serialCommKey = Registry.LocalMachine.OpenSubKey("HARDWARE\\DEVICEMAP\\SERIALCOMM");
                // An absent key yields an empty array, never null.
                var ports = Array.Empty<string>();
                if (serialCommKey != null)
                {
                    ports = serialCommKey.GetValueNames();
                }
                return ports;
            }
        }

        public string GetPortValue(string portName)
        {
            var serialCommKey = Registry.LocalMachine.OpenSubKey("HARDWARE\\DEVICEMAP\\SERIALCOMM");
            if (serialCommKey != null)
            {
                // A missing value name gives null here, whereas a missing key gives an empty
                // string below.
                return serialCommKey.GetValue(portName)?.ToString();
            }
            return string.Empty;
        }

#endregion
    }
}
