namespace Galmeria.Phoenix.BusinessLogic.ClientEngine;

/// <summary>
/// The clinical data engine: the client's basic personal profile (age, gender, experience,
/// language, rationale) and the represcriptions a change of it causes.
/// </summary>
public interface IClinicalDataEngine
{
    BasicPersonalProfile? GetBasicPersonalProfile(SessionData? sessionData);

    ReprescriptionCase[] SetBasicPersonalProfile(SessionData? sessionData, BasicPersonalProfile? personalProfile);

    bool IsChild(int ageInMonths);

    bool IsChild(ClientData? clientData);

    bool IsChild(ClinicalPatient? clinicalPatient);

    ReprescriptionCase[] GetReprescriptionCasesForAgeAndGenderChange(SessionData? sessionData, int previousAge, GenderId previousGender);

    void CheckIfMeasurementRecdShallBeReevaluated(SessionData sessionData, int originalAge);

    bool UpdateRationaleFromAdultToChild(SessionData sessionData);

    Sideable<bool> UpdateUseBcAudiogram(SessionData sessionData, bool use);
}
