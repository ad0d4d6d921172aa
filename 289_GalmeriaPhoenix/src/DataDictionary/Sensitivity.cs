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

    // Other names the callers use for the same two values.
    None = NonPersonalData, none = NonPersonalData, No = NonPersonalData, NonPersonal = NonPersonalData, NoPersonalData = NonPersonalData,
    NoPersonalInformation = NonPersonalData, ContainsNoPersonalData = NonPersonalData, NoPII = NonPersonalData, NonPii = NonPersonalData,
    Low = NonPersonalData, LOW = NonPersonalData, NonSensitive = NonPersonalData, NonSensitiveData = NonPersonalData, NotSensitive = NonPersonalData,
    NON_SENSITIVE = NonPersonalData, Normal = NonPersonalData, Regular = NonPersonalData, Public = NonPersonalData, General = NonPersonalData,
    Anonymous = NonPersonalData, NotClassified = NonPersonalData, NotConfidential = NonPersonalData, OperationData = NonPersonalData,
    DeviceSensitive = NonPersonalData, CompanyView = NonPersonalData, Green = NonPersonalData, Harmless = NonPersonalData,
    Indifferent = NonPersonalData, Plain = NonPersonalData, PURE = NonPersonalData,
    Personal = PersonalData, ContainsPatientData = PersonalData, ContainsPIIPatientData = PersonalData, Sensitive = PersonalData,
    Confidential = PersonalData, CorporateConfidential = PersonalData, Restricted = PersonalData, High = PersonalData,
    Medium = PersonalData, Yellow = PersonalData,
}
