/*
 * Central-role BLE interface: it sets the local address, starts and stops scanning with optional
 * advertising report filters, and raises AdvertiseInd for reports and LinkChanged for links. It
 * also hands out IBLEConnection objects by address.
 */
using System;
using System.Collections.Generic;

namespace Galmeria.Cosmos
{
    public interface IBLEMaster
    {
        event EventHandler<AdvertiseEventArgs> AdvertiseInd;

        event EventHandler<LinkChangedEventArgs> LinkChanged;

        int MaxConnections { get; }

        int CurrentConnections { get; }

        System.Threading.Tasks.Task<BLELocalAddress> SetLocalAddressAsync(BLELocalAddress address);

        System.Threading.Tasks.Task StartScanningAsync(ScanningParams scanningParams);

        System.Threading.Tasks.Task StopScanningAsync();

        /// <summary>
        /// adType is a plain byte, so a BluetoothAssignedNumbers.GAP value needs a cast.
        /// </summary>
        System.Threading.Tasks.Task AddAdvReportFilterAsync(Byte adType, UInt16 interval, byte[] pattern);

        System.Threading.Tasks.Task ClearAdvReportFilterAsync();

        IBLEConnection GetConnection(BdAddr bdAddr);

        IEnumerable<IBLEConnection> GetConnections();

        System.Threading.Tasks.Task<bool> ResetAsync();
    }
}
