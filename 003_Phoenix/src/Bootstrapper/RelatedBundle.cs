/*
 * Identifies a related bundle by BundleId and Version; CompareTo orders by Version through VerUtil
 * with allowNull: true.
 */
using System;
using WixToolset.BootstrapperApplicationApi;

namespace Phoenix.Bootstrapper
{
    public class RelatedBundle
    {
        public string BundleId { get; set; }
        public string Version { get; set; }

        public int CompareTo(RelatedBundle other)
        {
            return VerUtil.CompareStringVersions(this.Version, other.Version, allowNull: true);
        }
    }
}
