/*
 * Write-only property for storing a negotiated version, which may be null.
 */
using System;

namespace Syrora.OneApp.Lib.Hal.RemoteAssistance.Contracts.RemoteVisit;

public interface IRemoteNegotiatedVersionProviderSetter
{
    Version? NegotiatedVersion { set; }
}
