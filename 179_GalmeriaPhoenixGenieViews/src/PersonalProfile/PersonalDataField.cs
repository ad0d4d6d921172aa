namespace Galmeria.Phoenix.GenieViews.PersonalProfile;

/// <summary>
/// Represents a temporary indication of a personal information
/// entered by user
/// </summary>
public enum PersonalDataField
{
    /// <summary>
    /// Basic personal details - name, gender, dob, etc...
    /// </summary>
    BasicPersonalProfile,

    /// <summary>
    /// ACT value
    /// </summary>
    ActValue,

    /// <summary>
    /// Personalization Method
    /// </summary>
    PersonalizationMethod,

    /// <summary>
    /// Questionnaire dialog
    /// </summary>
    Questionnaire,
}
