using System;
using Galmeria.RemoteAssistance.Common;

namespace Syrora.OneApp.Module.RemoteAssistance.Core.Services.Shared.Cloud.Configuration;

internal interface IBlRemoteVersionProvider
{
    /// <summary>
    /// Range of remote versions accepted.
    /// </summary>
    Range<Version> SupportedVersions { get; }
}
