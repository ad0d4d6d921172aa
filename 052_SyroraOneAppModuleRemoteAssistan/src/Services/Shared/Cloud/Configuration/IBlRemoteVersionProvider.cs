/*
 * Exposes the supported version range as a Range of Version from the common remote assistance
 * library.
 */
using System;
using GALMERIA.RemoteAssistance.Common;

namespace Syrora.OneApp.Module.RemoteAssistance.Core.Services.Shared.Cloud.Configuration;

internal interface IBlRemoteVersionProvider
{
    GALMERIA.RemoteAssistance.Common.Range<Version> SupportedVersions { get; }
}
