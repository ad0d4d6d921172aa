/*
 * Disposable, port-bound controller for connection, bonding and data exchange without a port
 * argument. Reads and exchanges return raw byte arrays, and GATT service ids come back as a string
 * array, where IMediumController returns MediumResponse types.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Syrora.MpHal.MediumService.Common;

public interface IMediumPortController : IDisposable
{
    Task<bool> IsConnectedAsync();

    Task<bool> ConnectAsync(ConnectOptions? connectOptions = null);

    Task<bool> DisconnectAsync();

    Task UpdateBondingAsync(BondingOption bondingOption);

    Task<byte[]> ReadDetectInfoAsync(byte[]? payload = null);

    Task<byte[]> ReadIdentificationAsync(int readSize);

    Task<byte[]> SendReceiveAsync(byte[] writeData, int readSize);

    Task<IReadOnlyDictionary<string, string>> ReadGattCharacteristicsAsync();

    Task<string[]> GetGattServiceUidsAsync();
}
