/*
 * Data contract for one entry of the license list JSON. Each property is a member whose JSON name
 * is the property name, because no Name is given.
 */
using System.Runtime.Serialization;

namespace Galmeria.Phoenix.CommonUI.Support.CrossCutting;

[DataContract]
internal class JsonThirdPartyLicense
{
    [DataMember]
    public string LicenseStoredFullName { get; set; }

    [DataMember]
    public string NupkgVersion { get; set; }

    [DataMember]
    public string LicenseFileName { get; set; }

    [DataMember]
    public string LicenseCopyrightsholder { get; set; }

    [DataMember]
    public string LicenseMD5 { get; set; }

    [DataMember]
    public string LicenseName { get; set; }

    [DataMember]
    public string NupkgUri { get; set; }

    [DataMember]
    public string NupkgName { get; set; }

    [DataMember]
    public string LicenseUri { get; set; }
}
