/*
 * Gets or adds a private token per serial number, and removes it.
 */
using Syrora.MpHal.ChipService.PreConnection;

namespace Syrora.MpHal.ChipService;

internal interface IPrivateTokenProvider
{
    int GetOrAddPrivateTokenForDevice(SerialNumber serial);
    void RemoveToken(SerialNumber serial);
}
