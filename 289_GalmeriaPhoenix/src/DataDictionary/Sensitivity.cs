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
    PersonalData
}
