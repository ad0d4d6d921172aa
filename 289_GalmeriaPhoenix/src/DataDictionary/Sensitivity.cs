namespace Galmeria.Phoenix.DataDictionary;

/// <summary>
/// Data classification Enum 1.1
/// </summary>
public enum Sensitivity
{
    /// <summary>
    /// Other MDM Data.
    /// </summary>
    NonPersonalData,

    /// <summary>
    /// Personal Data.
    /// </summary>
    PersonalData,

    // Other names the callers use: an alias where the callers show it is the same value, else a number of its own.
    None = 200, none = 201, No = NonPersonalData, NonPersonal = NonPersonalData, NoPersonalData = NonPersonalData,
    NoPersonalInformation = NonPersonalData, ContainsNoPersonalData = NonPersonalData, NoPII = NonPersonalData, NonPii = NonPersonalData,
    Low = 202, LOW = 203, NonSensitive = 204, NonSensitiveData = 205, NotSensitive = 206,
    NON_SENSITIVE = 207, Normal = 208, Regular = 209, Public = 210, General = 211,
    Anonymous = 212, NotClassified = 213, NotConfidential = 214, OperationData = 215,
    DeviceSensitive = 216, CompanyView = 217, Green = 218, Harmless = 219,
    Indifferent = 220, Plain = 221, PURE = 222,
    Personal = PersonalData, ContainsPatientData = PersonalData, ContainsPIIPatientData = PersonalData, Sensitive = PersonalData,
    Confidential = 223, CorporateConfidential = 224, Restricted = 225, High = PersonalData,
    Medium = PersonalData, Yellow = PersonalData,
}
