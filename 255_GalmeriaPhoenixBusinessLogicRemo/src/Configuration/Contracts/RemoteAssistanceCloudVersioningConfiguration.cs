/*
 * Data contracts for cloud versioning: a required supported BL versions string and a required list
 * of supported channels. Each channel has a name and a semicolon-separated version list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;

namespace Galmeria.Phoenix.BusinessLogic.RemoteAssistanceManager.Configuration.Contracts
{
    [DataContract(Namespace = "", Name = "RemoteAssistanceCloudVersioningConfiguration")]
    public class RemoteAssistanceCloudVersioningConfiguration
    {
        [DataMember(Name = "SupportedBlVersions", IsRequired = true, Order = 0)]
        public string SupportedBlVersions { get; set; }

        [DataMember(Name = "SupportedChannels", IsRequired = true, Order = 20)]
        public List<SupportedChannel> SupportedChannels { get; set; }
    }

    [DataContract(Namespace = "", Name = "SupportedChannel")]
    public class SupportedChannel
    {
        [DataMember(Name = "Name", IsRequired = true, Order = 0)]
        public string Name { get; set; }

        [DataMember(Name = "SupportedVersions", IsRequired = true, Order = 20)]
        public string SupportedVersionsString { get; set; }

        /// <summary>
        /// Not serialized. The string is parsed again on every access, so "1.0;2.1" gives versions
        /// 1.0 and 2.1. An empty piece, such as one left by a trailing semicolon, or malformed text
        /// makes Version.Parse throw.
        /// </summary>
        [IgnoreDataMember]
        public IEnumerable<Version> SupportedVersions => SupportedVersionsString.Split(';').Select(x => Version.Parse(x)).ToList();
    }
}
