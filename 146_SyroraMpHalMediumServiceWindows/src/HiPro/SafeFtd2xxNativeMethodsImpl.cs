/*
 * Wraps the FTDI D2XX library through P/Invoke and identifies each device by the serial number
 * read from its info entry. Each query first rebuilds the device info list, which the detail call
 * then reads by index. Open and close report only whether the library returned its OK status. The
 * handle from opening is the one CloseDevice expects.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.InteropServices;
using System.Text;
using Syrora.MpHal.MediumService.Common.HiPro;

namespace Syrora.MpHal.MediumService.Windows.HiPro;

/// <summary>
/// FTDI D2XX driver calls (ftd2xx, installed with the FTDI driver); devices are told apart by
/// their serial number.
/// </summary>
[ExcludeFromCodeCoverage]
internal sealed class SafeFtd2xxNativeMethodsImpl : ISafeFtd2xxNativeMethods
{
    private const string Ftd2xxLibrary = "ftd2xx";
    private const uint FtOk = 0;
    private const uint FtOpenBySerialNumber = 1;
    private const uint FtFlagsOpened = 1;

    public string[] GetAllIdsOfClosedDevices()
    {
        var ids = new List<string>();
        // If the list cannot be built, the result is an empty array rather than an error.
        if (NativeMethods.FT_CreateDeviceInfoList(out uint count) != FtOk)
        {
            return ids.ToArray();
        }

        for (uint index = 0; index < count; index++)
        {
            // Fresh buffers for each entry; the library writes a NUL-terminated ASCII string into
            // each.
            var serialNumber = new byte[16];
            var description = new byte[64];
            // An entry whose details cannot be read, or whose opened flag bit is set, is left out,
            // so only devices free to open are returned.
            if (NativeMethods.FT_GetDeviceInfoDetail(index, out uint flags, out _, out _, out _, serialNumber, description, out _) == FtOk
                && (flags & FtFlagsOpened) == 0)
            {
                // Trailing NUL padding is removed, so a 16-byte buffer holding "A1B2" gives
                // "A1B2".
                ids.Add(Encoding.ASCII.GetString(serialNumber).TrimEnd('\0'));
            }
        }

        return ids.ToArray();
    }

    public bool OpenDeviceById(string deviceId, out nint handle)
        => NativeMethods.FT_OpenEx(deviceId, FtOpenBySerialNumber, out handle) == FtOk;

    public bool CloseDevice(nint handle) => NativeMethods.FT_Close(handle) == FtOk;

    public bool GetNumberOfFtdDevices(out int numberOfDevices)
    {
        // Counts every connected device, opened or not, unlike GetAllIdsOfClosedDevices; on
        // failure the count is 0.
        var ok = NativeMethods.FT_CreateDeviceInfoList(out uint count) == FtOk;
        numberOfDevices = ok ? (int)count : 0;
        return ok;
    }

    public void Dispose()
    {
    }

    private static class NativeMethods
    {
        [DllImport(Ftd2xxLibrary)] internal static extern uint FT_CreateDeviceInfoList(out uint numberOfDevices);
        [DllImport(Ftd2xxLibrary)] internal static extern uint FT_GetDeviceInfoDetail(uint index, out uint flags, out uint type, out uint id, out uint locationId, byte[] serialNumber, byte[] description, out nint handle);
        [DllImport(Ftd2xxLibrary, CharSet = CharSet.Ansi)] internal static extern uint FT_OpenEx(string serialNumber, uint flags, out nint handle);
        [DllImport(Ftd2xxLibrary)] internal static extern uint FT_Close(nint handle);
    }
}
