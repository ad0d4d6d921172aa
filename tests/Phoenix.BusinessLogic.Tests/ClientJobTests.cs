/*
 * Checks the clinical data manager end to end. A session is created and committed through session
 * storage with an empty client, and a basic personal profile is written through the manager and
 * read back. The stored patient must then carry a derived language category and personalization
 * rules, and the recording broker must have seen a questionnaire change. RecordingEventBroker and
 * ComposeClientManagement are also used by other test classes.
 */
using Galmeria.Phoenix;
using Galmeria.Phoenix.BusinessLogic;
using Galmeria.Phoenix.BusinessLogic.ClientManager;
using Galmeria.Phoenix.BusinessLogic.EventBroker;
using Galmeria.Phoenix.BusinessLogic.SessionStorage;
using Galmeria.Phoenix.Configuration.ComponentConfiguration;
using Microsoft.Extensions.DependencyInjection;
using Syrora.MpConfig;

namespace Phoenix.BusinessLogic.Tests;

public class ClientJobTests
{
    /// <summary>
    /// Records the element id of each questionnaire change. Every other broker call keeps
    /// AbstractEventBroker's behaviour.
    /// </summary>
    internal sealed class RecordingEventBroker : AbstractEventBroker
    {
        internal List<string> QuestionnaireChanges { get; } = new();

        public override void QuestionnaireChanged(string fittingSessionId, string questionnaireElementId)
        {
            QuestionnaireChanges.Add(questionnaireElementId);
        }
    }

    /// <summary>
    /// Uses the device-layer overload with the RationalePerProgram rationale-assignment variant.
    /// The given broker is added in the caller's step, which ExportComposition populates last.
    /// </summary>
    internal static DryIoc.IContainer ComposeClientManagement(RecordingEventBroker broker) =>
        ExportComposition.Compose(
            model => ProductModels.Describe(model, new Dictionary<string, object>(), new Dictionary<string, string[]>
                {
                    ["FSVM.FittingRationaleAssignment"] = new[] { "FSVM.FittingRationaleAssignment.RationalePerProgram" },
                }),
            services =>
            {
                services.AddSingleton<IFittingEngineEventBroker>(broker);
            });

    [Fact]
    public void NewClientProfileIsStoredAndEditedThroughTheClinicalDataManager()
    {
        var broker = new RecordingEventBroker();
        using var provider = ComposeClientManagement(broker);
        var storage = provider.GetRequiredService<ISessionStorage>();
        // The session must exist and be committed before the manager works on "session-1" through
        // the same storage.
        Assert.True(storage.TryGetOrCreateSessionForWrite("session-1", out var transaction));
        using (transaction)
        {
            transaction.Session.ClientData = new ClientData
            {
                ClinicalPatient = new ClinicalPatient
                {
                    Gender = GenderId.Undefined,
                    LanguageCategory = LanguageCategoryId.NotDefined,
                    SelectedPersonalizationMethod = PersonalizationMethod.AudiogramAndFittingDetails,
                },
                SocialClient = new SocialClient(),
            };
            transaction.Commit();
        }

        var manager = provider.GetRequiredService<IClinicalDataManager>();
        // The profile gives LanguageCode "Chinese", and the patient's LanguageCategory is later
        // expected to be Tonal instead of NotDefined.
        manager.SetBasicPersonalProfile("session-1", new BasicPersonalProfile
        {
            AgeInMonths = 540,
            Gender = GenderId.Female,
            LanguageCode = "Chinese",
            FittingRationale = "FVM.FittingRationale.NALNL2",
            Experience = new Sideable<ClientExperience>(),
        });

        var profile = manager.GetBasicPersonalProfile("session-1");
        // Read straight from storage, so the assertions see what the manager stored and not only
        // what it returns.
        var patient = storage.GetSessionForRead("session-1").ClientData.ClinicalPatient;
        Assert.Equal(540, profile.AgeInMonths);
        Assert.Equal(GenderId.Female, profile.Gender);
        Assert.Equal(LanguageCategoryId.Tonal, patient.LanguageCategory);
        Assert.NotEmpty(patient.PersonalizationRules);
        // Setting the profile must have reported a questionnaire change for the "Root" element to
        // the registered broker.
        Assert.Contains("Root", broker.QuestionnaireChanges);
    }
}
