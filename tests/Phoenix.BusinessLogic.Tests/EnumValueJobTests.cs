/*
 * Three checks: the help-rule states at the ACT thresholds, the active program the business
 * logic's program manager reads after an instrument is chosen, and how audio-input program slots
 * map to program ids. CreateSessionWithLeftInstrument builds and commits a session holding the
 * tests' client with an instrument selected for the left ear, so the program-manager test has a
 * session to read.
 */
using Galmeria.Phoenix;
using Galmeria.Phoenix.BusinessLogic;
using Galmeria.Phoenix.BusinessLogic.EventBroker;
using Galmeria.Phoenix.BusinessLogic.InstrumentSelectionManager;
using Galmeria.Phoenix.BusinessLogic.PersonalizationEngine;
using Galmeria.Phoenix.BusinessLogic.ProgramManager;
using Galmeria.Phoenix.BusinessLogic.SessionStorage;
using Microsoft.Extensions.DependencyInjection;
using Syrora.MpConfig;

namespace Phoenix.BusinessLogic.Tests;

public class EnumValueJobTests
{
    [Fact]
    public void ActScoresAtTheHelpRuleThresholdsGiveOneHelpStateEach()
    {
        // Only these four constants and the band frequencies are supplied; the variants are left
        // empty.
        using var provider = ExportComposition.Compose(services =>
        {
            // The combined score is the ACT value itself (coefficients 1, 0, 0, 0).
            services.AddProductModels(new Dictionary<string, object>
            {
                ["ASTHI.GainMPOInterfaceCenterFrequencies"] = FirstFitJobTests.Bands,
                ["CCP.ActCombScoreCoeffs"] = new[] { 1.0, 0, 0, 0 },
                ["CCP.ActMinAge"] = 18.0,
                ["CCP.ActHelpRuleThresh"] = new[] { 10.0, 20, 30, 40 },
            }, new Dictionary<string, string[]>());
        });
        var engine = provider.GetRequiredService<IPersonalizationEngine>();
        var audiogram = FirstFitJobTests.Client().MeasuredAudiograms.Left;

        // Each ACT value sits exactly on one threshold (10, 20, 30, 40), giving VeryLow, Low,
        // Moderate and High in turn. Single() requires exactly one HelpRule in each call's result.
        // Both ears use the same audiogram.
        var states = new[] { 10.0, 20, 30, 40 }.Select(act => engine.GetPersonalizationRules(new ClientData
        {
            ClinicalPatient = new ClinicalPatient
            {
                AgeInMonths = 600, FittingRationaleId = "FVM.FittingRationale.NALNL2",
                SelectedPersonalizationMethod = PersonalizationMethod.AudiogramAndFittingDetails,
                AudibleContrastThreshold = new AudibleContrastThresholdData { ActValue = act },
                MeasuredAudiograms = new Sideable<AudiogramSet> { Left = audiogram, Right = audiogram },
            },
        }, FirstFitJobTests.LeftInstrument()).OfType<HelpRule>().Single().Value.State);

        Assert.Equal(new[] { HelpRuleState.PossibleStates.VeryLow, HelpRuleState.PossibleStates.Low, HelpRuleState.PossibleStates.Moderate,
            HelpRuleState.PossibleStates.High }, states);
    }

    [Fact]
    public void AfterChoosingInstrumentsTheProgramSelectorReadsTheActiveProgram()
    {
        // Variants supply the General template and slot 1, so the selected instrument gets a
        // program in P1. A recording broker fills the broker registration.
        using var provider = PrescriptionComposition.Compose(new System.Xml.Linq.XElement("ProdRegs"), new Dictionary<string, string[]>
            {
                ["FVM.UserProgramTemplates"] = new[] { "PTM.Template.General" },
                ["PTM.ProgramSlot"] = new[] { "PTM.ProgramSlot.Slot1" },
            }, null, ProductModels.MiniRite,
            services => services.AddSingleton<IFittingEngineEventBroker>(new ClientJobTests.RecordingEventBroker()));
        // The session has to be committed with an instrument selected before the program manager
        // can report an active program.
        CreateSessionWithLeftInstrument(provider, "session-p");

        // The program selector's read: the business logic's program manager ("Implementation", under 170's cached layer).
        var manager = DryIoc.Resolver.Resolve<IProgramManager>(provider, "Implementation");

        // With only slot 1 configured, the active program is P1.
        Assert.Equal(ProgramSlot.P1, manager.GetActiveProgram("session-p"));
    }

    /// <summary>The audio input slots name their own programs also where a user program slot would name the active one.</summary>
    [Fact]
    public void TheAudioInputSlotsGiveTheirOwnProgramsBesideAnActiveProgram()
    {
        // P2 is passed as the active program, yet the DAI slots still map to their own program ids
        // rather than to P2.
        Assert.Equal(ProgramId.DAIAndMic, ProgramSlot.DAIAndMic.ToProgramId(ProgramId.P2));
        Assert.Equal(ProgramId.DAI, ProgramSlot.DAI.ToProgramId(ProgramId.P2));
    }

    /// <summary>A session of the tests' client with the tests' instrument chosen for the left ear.</summary>
    internal static void CreateSessionWithLeftInstrument(DryIoc.IContainer provider, string sessionId)
    {
        // Shared with other tests through this internal static helper, with the session id chosen
        // by the caller.
        var storage = provider.GetRequiredService<ISessionStorage>();
        var client = FirstFitJobTests.Client();
        var key = InstrumentSelectionJobTests.SelectableKey();
        Assert.True(storage.TryGetOrCreateSessionForWrite(sessionId, out var transaction));
        using (transaction)
        {
            var session = transaction.Session;
            session.SessionId = sessionId;
            // Only age, gender, rationale and measured audiograms are copied from the tests'
            // client into the new patient.
            session.ClientData = new ClientData { ClinicalPatient = new ClinicalPatient { AgeInMonths = client.AgeInMonths, Gender = client.Gender, FittingRationaleId = client.FittingRationaleId, MeasuredAudiograms = client.MeasuredAudiograms } };
            session.HcpPreferences = new HcpPreferenceData { AdultDefaultRationale = "FVM.FittingRationale.NALNL2" };
            session.FittingControlState = new FittingControlState();
            // Only the left ear gets an instrument. The third argument is null and "request-1" is
            // passed as the request id.
            provider.GetRequiredService<InstrumentSelectionManager>().SelectInstruments(session,
                new Sideable<InstrumentKey> { Left = new InstrumentKey { InstrumentId = key, InstrumentGeneration = "1.0" } }, null, "request-1");
            // Committing stores the selection, so later reads of this session id see the chosen
            // instrument.
            transaction.Commit();
        }
    }
}
