namespace Syrora.OneApp.Module.RemoteAssistance.Core.Services.Shared.Cloud.Configuration
{

    using System;
    using GALMERIA.RemoteAssistance.Common;

    internal class BlRemoteVersionProvider : IBlRemoteVersionProvider
    {
        public GALMERIA.RemoteAssistance.Common.Range<Version> SupportedVersions { get; } = new GALMERIA.RemoteAssistance.Common.Range<Version>(new Version(2, 0, 0, 0), new Version(2, 1, 0, 0));
    }
}
