using Syrora.AudiologyService;

namespace Galmeria.Phoenix.BusinessLogic.PersonalizationEngine
{
    /// <summary>
    /// Personalization of the fitting: the rules from the client's questionnaire answers (or the
    /// audible contrast threshold), and the questionnaires to ask.
    /// </summary>
    public interface IPersonalizationEngine
    {
        PersonalizationRule[] GetPersonalizationRules(ClientData clientData, Sideable<InstrumentSelectionData> instruments);

        string[] GetQuestionnaireIds(int ageInMonths, Sideable<ClientExperience> experience, string severity);

        QuestionnaireElement[] GetQuestionnaires(SessionData sessionData);

        bool IsPersonalizationDone(SessionData sessionData);
    }

    /// <summary>
    /// Personalization rules from the audible contrast threshold measurement.
    /// </summary>
    public interface IAudibleContrastThresholdEngine
    {
        PersonalizationRule[] GetPersonalizationRules(ClientData clientData, Sideable<InstrumentSelectionData> instruments);

        bool CanCalculateRules(ClientData clientData, Sideable<InstrumentSelectionData> instruments);

        bool InstrumentSupportingPersonalizationMethod(Syrora.MpConfig.HearingDeviceConfiguration deviceConfig);
    }
}
