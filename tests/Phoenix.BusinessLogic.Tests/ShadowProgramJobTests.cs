/*
 * Checks that reselecting a two-sided session with only the right instrument removes the left side
 * and trims the right side's programs. Fitted builds selection data with P1, P2, ShadowInherit and
 * TV setups, all on NAL-NL2. The left P2 uses the auditorium-coil template and the right P2 the
 * shadow-calculated template. After SelectInstruments the right side is expected to keep P1,
 * ShadowInherit and TV in that order.
 */
using Galmeria.Phoenix;
using Galmeria.Phoenix.BusinessLogic;
using Galmeria.Phoenix.BusinessLogic.EventBroker;
using Galmeria.Phoenix.BusinessLogic.InstrumentSelectionManager;
using Microsoft.Extensions.DependencyInjection;

namespace Phoenix.BusinessLogic.Tests;

public class ShadowProgramJobTests
{
    [Fact]
    public void RemovingOneInstrumentDropsTheShadowProgramOfTheOther()
    {
        using var provider = PrescriptionComposition.Compose(new System.Xml.Linq.XElement("ProdRegs"), new Dictionary<string, string[]>
            {
                ["FVM.UserProgramTemplates"] = new[] { "PTM.Template.General" },
                ["PTM.ProgramSlot"] = new[] { "PTM.ProgramSlot.Slot1" },
            }, null, ProductModels.MiniRite, services => services.AddSingleton<IFittingEngineEventBroker>(new ClientJobTests.RecordingEventBroker()));
        // Each use copies the key, so the two sides and the new selection never share one key
        // object.
        var key = InstrumentSelectionJobTests.SelectableKey();
        // Only P2's template differs between the sides.
        InstrumentSelectionData Fitted(string p2Template) => new()
        {
            InstrumentKey = key.Copy(),
            Programs = new ProgramConfiguration
            {
                ProgramSetups = new[]
                {
                    new ProgramSetup { ProgramId = ProgramId.P1, ProgramTemplate = "PTM.Template.General", RationaleName = "FVM.FittingRationale.NALNL2" },
                    new ProgramSetup { ProgramId = ProgramId.P2, ProgramTemplate = p2Template, RationaleName = "FVM.FittingRationale.NALNL2" },
                    new ProgramSetup { ProgramId = ProgramId.ShadowInherit, ProgramTemplate = "PTM.Template.ShadowInherit", RationaleName = "FVM.FittingRationale.NALNL2" },
                    new ProgramSetup { ProgramId = ProgramId.TV, ProgramTemplate = "PTM.Template.TV", RationaleName = "FVM.FittingRationale.NALNL2" },
                },
            },
        };
        var client = FirstFitJobTests.Client();
        // The clinical patient is copied field by field from the shared test client.
        var session = new SessionData
        {
            SessionId = "session-s",
            ClientData = new ClientData { ClinicalPatient = new ClinicalPatient { AgeInMonths = client.AgeInMonths, Gender = client.Gender, FittingRationaleId = client.FittingRationaleId, MeasuredAudiograms = client.MeasuredAudiograms } },
            HcpPreferences = new HcpPreferenceData { AdultDefaultRationale = "FVM.FittingRationale.NALNL2" },
            FittingControlState = new FittingControlState(),
            InstrumentSelection = new Sideable<InstrumentSelectionData> { Left = Fitted("PTM.Template.AuditoriumCoil"), Right = Fitted("PTM.Template.ShadowCalculated") },
        };

        // The requested selection names only the right side, and that omission is what removes the
        // left.
        provider.GetRequiredService<InstrumentSelectionManager>().SelectInstruments(session,
            new Sideable<InstrumentKey> { Right = new InstrumentKey { InstrumentId = key.Copy(), InstrumentGeneration = "1.0" } }, null, "request-1");

        // The session is changed in place, so its selection is read straight after the call.
        Assert.False(session.InstrumentSelection.HasSide(StrictSide.Left));
        // The right P2, the shadow-calculated program, is gone while the remaining programs keep
        // their order.
        Assert.Equal(new[] { ProgramId.P1, ProgramId.ShadowInherit, ProgramId.TV }, session.InstrumentSelection.Right.Programs.ProgramSetups.Select(p => p.ProgramId));
    }
}
