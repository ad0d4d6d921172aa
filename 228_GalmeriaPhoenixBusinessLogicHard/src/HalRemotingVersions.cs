namespace Galmeria.Phoenix.BusinessLogic.HardwareAbstractionFacade
{
    using System;

    /// <summary>
    /// Version information used to verify that the remote and local host version are supported
    /// </summary>
    public class HalRemotingVersions
    {
        /// <summary>
        /// Local host Hal version
        /// </summary>
        public Version CurrentVersion { get; set; }

        /// <summary>
        /// Minimum supported remote Hal version
        /// </summary>
        public Version MinimumSupportedRemoteVersion { get; set; }
    }
}
