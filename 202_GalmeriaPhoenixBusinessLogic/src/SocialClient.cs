/*
 * Groups a client's worksheets, personalization questionnaires and remote assistance data into one
 * data contract and produces a copy through Copy. Each present member is copied by calling its own
 * Copy rather than reusing its reference, and null members stay null.
 */
#nullable enable
using System;

using System.Runtime.Serialization;

using Galmeria.Phoenix.DataDictionary;

namespace Galmeria.Phoenix.BusinessLogic;

[DataContract, SessionDataContract]
[DataDictionary(DataSensitivity = Sensitivity.Regular, Type = "Data", Service = "Godzilla")]
public class SocialClient
{
    [DataMember(Order = 10), DataDictionary(ValidFrom = "20.2",
        Comment = "This piece of data is anonymized before sending, i.e. deleted from sent data",
        DataSensitivity = Sensitivity.Low)]
    public Worksheet Cosi { get; set; } = null!;

    [DataMember(Order = 20), DataDictionary(ValidFrom = "20.2",
        Comment = "This piece of data is anonymized before sending, i.e. deleted from sent data",
        DataSensitivity = Sensitivity.Low)]
    public Worksheet Cow { get; set; } = null!;

    [DataMember(Order = 30), DataDictionary(ValidFrom = "20.2")]
    public QuestionnaireElement[] PersonalizationQuestionnaires { get; set; } = null!;

    [DataMember(Order = 40), DataDictionary(ValidFrom = "20.2",
        Comment = "Issues were raised regarding this, to determine exact type of content and sensitivities. Investigation was carried out and none of it is sent with elements that make it personal data")]
    public RemoteAssistanceData RemoteAssistanceData { get; set; } = null!;

    public SocialClient Copy()
    {
        // Cow and Cosi are copied inline with null checks because both start as null.
        var result = new SocialClient {
            Cow = Cow is null ? null! : Cow.Copy(),
            Cosi = Cosi is null ? null! : Cosi.Copy()
        };

        // Questionnaire entries keep their positions and null entries stay null. An array of
        // length 3 with a null in the middle copies to an array of length 3 with a null in the
        // middle.
        if (PersonalizationQuestionnaires is not null) {
            result.PersonalizationQuestionnaires = new QuestionnaireElement[PersonalizationQuestionnaires.Length];
            for (int i = 0; i < PersonalizationQuestionnaires.Length; i++) {
                result.PersonalizationQuestionnaires[i] =
                    (PersonalizationQuestionnaires[i] is not null) ? PersonalizationQuestionnaires[i].Copy() : null!;
            }
        }
        
        // RemoteAssistanceData.Copy yields a new instance that holds the same id.
        result.RemoteAssistanceData = RemoteAssistanceData?.Copy()!;

        return result;
    }
}
