using System;

namespace Syrora.MpConfig.PackageUpdates
{
    /// <summary>
    /// Software configuration requested by a configuration client .
    /// Configuration clients must post this to the remote host in the body when requesting configuration updates.
    /// </summary>
    public class PcsConfiguration
    {
        /// <summary>
        /// The remote address of the PCS host to retrieve configuration updates from
        /// </summary>
        public Uri ConfigurationUrl { get; set; }

        /// <summary>
        /// Update level. (e.g. Local)
        /// </summary>
        public string UpdateLevel { get; set; }

        /// <summary>
        /// P8 specific. Which branch configuration to use.
        /// </summary>
        public string BranchTag { get; set; }

        /// <summary>
        /// Which client that must be updated (Flex, CMS)
        /// </summary>
        public string ClientId { get; set; }

        /// <summary>
        /// The version of the client to update
        /// </summary>
        public string ClientVersion { get; set; }

        /// <summary>
        /// Implements value equality against objects of the same type
        /// </summary>
        public override bool Equals(object obj)
        {
            // Requires the exact runtime type, so a derived instance never equals a base instance.
            if (obj == null || GetType() != obj.GetType())
            {
                return false;
            }
            var configuration = (PcsConfiguration)obj;

            // UpdateLevel and BranchTag use == and ClientId and ClientVersion use ordinal
            // comparison; both are case-sensitive, so "Local" and "local" differ.
            return Equals(ConfigurationUrl, configuration.ConfigurationUrl) &&
                UpdateLevel == configuration.UpdateLevel &&
                BranchTag == configuration.BranchTag &&
                String.Equals(ClientId, configuration.ClientId, StringComparison.Ordinal) &&
                String.Equals(ClientVersion, configuration.ClientVersion, StringComparison.Ordinal);
        }

        /// <summary>
        /// Generates a hash code, which is dependent on all members
        /// </summary>
        public override int GetHashCode()
        {
            // Each null member counts as 0, and each step multiplies the running total by 23. With
            // only ClientVersion set, the result is that string's hash code.
            return ((((ConfigurationUrl?.GetHashCode() ?? 0) * 23 +
                   (UpdateLevel?.GetHashCode() ?? 0)) * 23 +
                   (BranchTag?.GetHashCode() ?? 0)) * 23 +
                   (ClientId?.GetHashCode() ?? 0)) * 23 +
                   (ClientVersion?.GetHashCode() ?? 0);
        }
    }
}
