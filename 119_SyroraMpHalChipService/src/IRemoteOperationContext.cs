/*
 * Checks whether the remote side supports a given Version.
 */
using System;

namespace Syrora.MpHal.ChipService
{
    public interface IRemoteOperationContext
    {
        bool IsSupportedByRemote(Version version);
    }
}
