namespace Galmeria.Phoenix.BusinessLogic;

/// <summary>
/// How the settings are personalized for the client.
/// </summary>
public enum PersonalizationMethod
{
    ACT,
    Act,
    ActBased,
    AudiogramAndFittingDetails,
    Audiometry,
    BrainWave,
    Noah,
    None,
    Ple,
    Questionnaire,
    QuestionnaireBased,
    UsePersonalizationRule,
}
