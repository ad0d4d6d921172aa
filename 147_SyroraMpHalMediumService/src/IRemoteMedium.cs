/*
 * Raises RemoteMediumError, carrying the medium's name and an ErrorId.
 */
using System;

namespace Syrora.MpHal.MediumService
{
    public interface IRemoteMedium
    {
        event EventHandler<RemoteMediumErrorEventArgs>? RemoteMediumError;
    }
}
