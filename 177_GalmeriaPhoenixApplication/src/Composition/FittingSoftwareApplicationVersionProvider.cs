/*
 * Exposes, as the application version, the injected Phoenix market version string parsed into a
 * Version, or null when it does not parse.
 */
using Galmeria.Phoenix.Application.ApplicationCore;
using System;
using Galmeria.Phoenix.Configuration;
using Syrora.MpConfig.Composition;

namespace Galmeria.Phoenix.Application.Composition
{
    class FittingSoftwareApplicationVersionProvider : IApplicationVersionProvider
    {
        public Version ApplicationVersion { get; private set; }

        [ImportingConstructor]
        public FittingSoftwareApplicationVersionProvider(IPhoenixVersion phoenixVersion)
        {
            // TryParse wants two to four numeric parts: "4.2" parses, "4" gives null.
            ApplicationVersion = Version.TryParse(phoenixVersion.MarketVersion, out var version)
                                     ? version
                                     : null;
        }
    }
}
