/*
 * Bundles the clinical, social and technical parts of a client into one data contract and produces
 * a copy of it. Copy calls each part's own Copy instead of reusing its reference, and a part that
 * is null in the source stays null in the copy.
 */
#nullable enable
using System;

using System.Runtime.Serialization;

using Galmeria.Phoenix.DataDictionary;

namespace Galmeria.Phoenix.BusinessLogic;

[DataContract, SessionDataContract]
[DataDictionary(DataSensitivity = Sensitivity.Regular, Type = "Data", Service = "Godzilla")]
public class ClientData
{
    /// <summary>
    /// All three parts start as null despite their non-nullable types, so callers and Copy must
    /// allow for any of them being unset.
    /// </summary>
    [DataMember(Order = 10), DataDictionary(
        ValidFrom = "20.2",
        Comment = "Issues were raised regarding this, to determine exact type of content and sensitivities. Investigation was carried out and none of it is sent with elements that make it personal data")]
    public ClinicalPatient ClinicalPatient { get; set; } = null!;

    [DataMember(Order = 20), DataDictionary(
        ValidFrom = "20.2",
        Comment = "Issues were raised regarding this, to determine exact type of content and sensitivities. Investigation was carried out and none of it is sent with elements that make it personal data")]
    public SocialClient SocialClient { get; set; } = null!;

    [DataMember(Order = 30), DataDictionary(
        ValidFrom = "20.2",
        Comment = "Issues were raised regarding this, to determine exact type of content and sensitivities. Investigation was carried out and none of it is sent with elements that make it personal data")]
    public TechnicalData TechnicalData { get; set; } = null!;

    public ClientData Copy()
    {
        // The null checks are needed because the properties start out null; the ?. on
        // TechnicalData gives the same null-or-copy result as the two conditionals above it.
        return new ClientData {
            ClinicalPatient = ClinicalPatient is null ? null! : ClinicalPatient.Copy(),
            SocialClient = SocialClient is null ? null! : SocialClient.Copy(),
            TechnicalData = TechnicalData?.Copy()!
        };
    }
}
