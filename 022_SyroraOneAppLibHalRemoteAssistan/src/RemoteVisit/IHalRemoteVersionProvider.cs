/*
 * Exposes a nullable range of Version values for a provider.
 */
using System;
using Syrora.OneApp.Lib.InternalFramework;

namespace Syrora.OneApp.Lib.Hal.RemoteAssistance.Contracts.RemoteVisit;

public interface IHalRemoteVersionProvider
{
    Range<Version>? SupportedVersions { get; }
}
