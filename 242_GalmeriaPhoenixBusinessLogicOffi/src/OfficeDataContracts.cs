using System;
using System.Runtime.Serialization;

namespace Galmeria.Phoenix.BusinessLogic.Office
{
    // The office data contracts the office service interfaces pass; members are added as their callers come into the build.

    /// <summary>
    /// The summary of an office client: its id, birth date and latest session.
    /// </summary>
    [DataContract]
    public class OfficeClientSummary
    {
        [DataMember]
        public OfficeClientId ClientId { get; set; }

        [DataMember]
        public DateTime BirthDate { get; set; }

        [DataMember]
        public OfficeSessionSummary LatestSessionSummary { get; set; }
    }

    [DataContract]
    public class DataItem
    {
    }

    [DataContract]
    public class OfficeAudiogramData
    {
    }

    [DataContract]
    public class OfficeCapabilities
    {
    }

    [DataContract]
    public class OfficeClientData
    {
    }

    [DataContract]
    public class OfficeClientRepositorySummary
    {
    }

    [DataContract]
    public class OfficeClientSessionSummary
    {
    }

    [DataContract]
    public class OfficeConfiguration
    {
    }

    [DataContract]
    public class OfficeConnectionParameters
    {
    }

    [DataContract]
    public class OfficeDeviceSummary
    {
    }

    [DataContract]
    public class OfficeHipaaActivityLog
    {
    }

    [DataContract]
    public class OfficeMigratorInfo
    {
    }

    [DataContract]
    public class OfficeMigratorReport
    {
    }

    [DataContract]
    public class OfficeModuleDescriptor
    {
    }

    [DataContract]
    public class OfficeRemData
    {
    }

    [DataContract]
    public class OfficeServerMachineSummary
    {
    }

    [DataContract]
    public class OfficeSessionData
    {
    }

    [DataContract]
    public class ResolvedModule
    {
    }

    [DataContract]
    public class StandaloneDatabaseConfiguration
    {
    }

}
