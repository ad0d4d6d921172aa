/*
 * Returns the negotiated Version from a single parameterless call.
 */
using System;

namespace Syrora.MpHal.HardwareAbstractionInterfaces
{
    public interface IRemoteNegotiatedVersionProvider
    {
        Version GetNegotiatedVersion();
    }
}
