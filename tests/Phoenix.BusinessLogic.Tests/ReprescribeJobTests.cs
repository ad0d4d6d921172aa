/*
 * Drives the represcribe manager over a session whose left instrument's program 1 was prescribed,
 * stored and then had its gain map cleared to zeros. ComposeFittedSession builds that session.
 * Each test may first add general units to a copy of the product register map or edit the stored
 * session, then calls ReprescribePrograms or ReprescribeGainForProgramSlots and reads the stored
 * session back. A nonzero or rising gain map proves the program was prescribed anew, while general
 * units written before the call show what the represcription keeps. Completion reports are
 * captured by a broker registered in the container.
 */
using Galmeria.Phoenix;
using Galmeria.Phoenix.BusinessLogic;
using Galmeria.Phoenix.BusinessLogic.ClientManager;
using Galmeria.Phoenix.BusinessLogic.EventBroker;
using Galmeria.Phoenix.BusinessLogic.PrescriptionEngine;
using Galmeria.Phoenix.BusinessLogic.ReprescribeManager;
using Galmeria.Phoenix.BusinessLogic.SessionStorage;
using Microsoft.Extensions.DependencyInjection;
using Phoenix.Serialize;
using System.Xml.Linq;

namespace Phoenix.BusinessLogic.Tests;

public class ReprescribeJobTests
{
    /// <summary>
    /// Records each represcription completion by parsing the XML info string into a
    /// ReprescriptionCompletedResult, while every other broker event keeps the base class behavior.
    /// One instance is registered per container, so its list holds only that test's reports.
    /// </summary>
    private sealed class ReprescriptionBroker : AbstractEventBroker
    {
        internal List<ReprescriptionCompletedResult> Completed { get; } = new();

        public override void ReprescriptionCompleted(string fittingSessionId, string info) =>
            Completed.Add(info.FromXmlString<ReprescriptionCompletedResult>());
    }

    /// <summary>
    /// After a change to the client's data, the represcription (as 174's ReprescriptionHelperBase asks the program's
    /// represcribe manager for the programs of a side) prescribes the program's gain anew in the stored session and reports it.
    /// </summary>
    [Fact]
    public void ReprescriptionAfterAChangePrescribesTheProgramsGainAnew()
    {
        var broker = new ReprescriptionBroker();
        using var provider = ComposeFittedSession(broker);
        var storage = provider.GetRequiredService<ISessionStorage>();

        provider.GetRequiredService<IReprescribeManager>().ReprescribePrograms("session-1", ReprescriptionCause.AudiogramChanged,
            new Sideable<ProgramSlot[]> { Left = new[] { ProgramSlot.Program1 } }, new ReprescriptionOptions());

        // Map reads the left P1 gain map. Since the fitted session cleared every row to zero, a
        // strict rise across it can only come from new gain.
        var map = Map(storage.GetSessionForRead("session-1"));
        // More loss at 4 kHz than at 250 Hz: more soft gain there, as the first fit prescribes.
        Assert.True(map[0][12] > map[0][0]);
        // Exactly one completion report is expected for one represcription call.
        var completed = Assert.Single(broker.Completed);
        Assert.Equal(ReprescriptionCause.AudiogramChanged, completed.Cause);
        Assert.Contains(ProgramSlot.Program1, completed.ReprescribedPrograms.Left);
    }

    /// <summary>
    /// A RECD measured on the RECD screen (stored as it stores it) is prescribed with: the represcription it suggests
    /// prescribes the program anew.
    /// </summary>
    [Fact]
    public void ReprescriptionWithAMeasuredRecdPrescribesTheProgramAnew()
    {
        var broker = new ReprescriptionBroker();
        using var provider = ComposeFittedSession(broker);
        var manager = provider.GetRequiredService<IClinicalDataManager>();
        var recd = manager.GetClientRECDData("session-1");
        // The measured RECD replaces the left side's screen data and is selected as Measured
        // before being written back, leaving the right side unset.
        recd.Left.Measured = new RECDData { Data = new Spectrum { Frequencies = new double[] { 250, 500, 1000, 2000, 4000 }, Values = new double[] { 5, 8, 10, 14, 18 } } };
        recd.Left.SelectedDataOrigin = RealEarDataOrigin.Measured;
        manager.SetClientRECDData("session-1", new Sideable<ClientRECDData> { Left = recd.Left });

        provider.GetRequiredService<IReprescribeManager>().ReprescribePrograms("session-1", ReprescriptionCause.RECDChanged,
            new Sideable<ProgramSlot[]> { Left = new[] { ProgramSlot.Program1 } }, new ReprescriptionOptions());

        Assert.Contains(ProgramSlot.Program1, Assert.Single(broker.Completed).ReprescribedPrograms.Left);
        // Column 12 of the cleared map is above zero only if the RECD-driven represcription wrote
        // gain.
        Assert.True(Map(provider.GetRequiredService<ISessionStorage>().GetSessionForRead("session-1"))[0][12] > 0);
    }

    /// <summary>
    /// A represcription keeps the global volume control settings the instrument holds (a general unit of its product model
    /// that nothing prescribes from the client's data).
    /// </summary>
    [Fact]
    public void ReprescriptionKeepsTheInstrumentsGlobalVolumeControl()
    {
        // XElement's copy constructor deep-copies the shared map, so adding units here leaves
        // GainJobTests.ProdRegsMap unchanged for other tests.
        var prodRegsMap = new XElement(GainJobTests.ProdRegsMap);
        // The global volume control is declared as a general unit with two string properties.
        // ComposeFittedSession stores it with ReserveGain set to Dynamic, the value checked after
        // the call.
        prodRegsMap.Element("Units").Add(XElement.Parse("<Unit Name='VolumeControlGlobal' ProdRegsScope='General'><Properties>" +
            "<Property Name='ReserveGain' Type='String'/><Property Name='Type' Type='String'/></Properties></Unit>"));
        using var provider = ComposeFittedSession(new ReprescriptionBroker(), prodRegsMap);

        provider.GetRequiredService<IReprescribeManager>().ReprescribePrograms("session-1", ReprescriptionCause.AudiogramChanged,
            new Sideable<ProgramSlot[]> { Left = new[] { ProgramSlot.Program1 } }, new ReprescriptionOptions());

        var units = provider.GetRequiredService<ISessionStorage>().GetSessionForRead("session-1").HISystemConfiguration.HIProdRegs.Left.GeneralUnits;
        Assert.Equal("Dynamic", units.Single(u => u.Name == "VolumeControlGlobal").StringValue.Single(v => v.Name == "ReserveGain").Value);
    }

    /// <summary>
    /// A represcription after an audiogram change keeps the feedback limit the fitter measured and the program's label (general
    /// units of the instrument's model, as the product has them), while the program's gain is prescribed anew.
    /// </summary>
    [Fact]
    public void ReprescriptionAfterAnAudiogramChangeKeepsTheMeasuredFeedbackLimitAndTheProgramLabel()
    {
        var prodRegsMap = new XElement(GainJobTests.ProdRegsMap);
        // FeedbackLimit becomes a general unit and every unit linked to it is removed, so the
        // limit lives once among the instrument's general units.
        prodRegsMap.Element("Units").Elements().Single(u => (string)u.Attribute("Name") == "FeedbackLimit").SetAttributeValue("ProdRegsScope", "General");
        prodRegsMap.Descendants("Unit").Where(u => (string)u.Attribute("Link") == "FeedbackLimit").Remove();
        // ProgramLabels adds a general string property holding a label for program 1.
        prodRegsMap.Element("Units").Add(XElement.Parse("<Unit Name='ProgramLabels' ProdRegsScope='General'><Properties><Property Name='LabelP1' Type='String'/></Properties></Unit>"));
        using var provider = ComposeFittedSession(new ReprescriptionBroker(), prodRegsMap);
        var storage = provider.GetRequiredService<ISessionStorage>();
        // One 30 dB value per prescription band, so the stored vector has the length the map
        // expects.
        var measured = Enumerable.Repeat(30.0, PrescriptionComposition.Bands.Length).ToArray();
        Assert.True(storage.TryGetOrCreateSessionForWrite("session-1", out var transaction));
        using (transaction)
        {
            // The measured limit, its flag and the label are written into the fitted session's
            // left general units before the represcription.
            var units = transaction.Session.HISystemConfiguration.HIProdRegs.Left.GeneralUnits;
            var feedbackLimit = units.Single(u => u.Name == "FeedbackLimit");
            feedbackLimit.VectorDouble.Single(v => v.Name == "GainLimitFor0dBLoopgain").Value = measured;
            feedbackLimit.StringValue.Single(v => v.Name == "LimitHasBeenMeasured").Value = "True";
            units.Single(u => u.Name == "ProgramLabels").StringValue.Single(v => v.Name == "LabelP1").Value = "Restaurant";
            transaction.Commit();
        }

        provider.GetRequiredService<IReprescribeManager>().ReprescribePrograms("session-1", ReprescriptionCause.AudiogramChanged,
            new Sideable<ProgramSlot[]> { Left = new[] { ProgramSlot.Program1 } }, new ReprescriptionOptions());

        var session = storage.GetSessionForRead("session-1");
        var general = session.HISystemConfiguration.HIProdRegs.Left.GeneralUnits;
        Assert.Equal(measured, general.Single(u => u.Name == "FeedbackLimit").VectorDouble.Single(v => v.Name == "GainLimitFor0dBLoopgain").Value);
        Assert.Equal("True", general.Single(u => u.Name == "FeedbackLimit").StringValue.Single(v => v.Name == "LimitHasBeenMeasured").Value);
        Assert.Equal("Restaurant", general.Single(u => u.Name == "ProgramLabels").StringValue.Single(v => v.Name == "LabelP1").Value);
        // The gain must still be prescribed anew from the cleared map while the general units
        // written above stay as they were.
        Assert.True(Map(session)[0][12] > Map(session)[0][0]);
    }

    /// <summary>
    /// A represcription of an instrument whose adaptation manager the fitter set by hand (manual mode, the second step, two
    /// weeks a step) keeps the fitter's steps: the merge applies the earlier fitting's step trimmers to the new prescription.
    /// </summary>
    [Fact]
    public void ReprescriptionKeepsTheFittersManualAdaptationSteps()
    {
        var prodRegsMap = new XElement(GainJobTests.ProdRegsMap);
        // AdaptationManagerGlobal is declared with mode, step range, current step, time per step
        // and a session id, and is read back through the unit's DoubleValue entries.
        prodRegsMap.Element("Units").Add(XElement.Parse("<Unit Name='AdaptationManagerGlobal' ProdRegsScope='General'><Properties><Property Name='Mode' Type='String'/>" +
            "<Property Name='StartStep' Type='Int'/><Property Name='EndStep' Type='Int'/><Property Name='CurrentStep' Type='Int'/>" +
            "<Property Name='AdaptationTimePerStep' Type='Int'/><Property Name='SessionId' Type='Int'/></Properties></Unit>"));
        using var provider = ComposeFittedSession(new ReprescriptionBroker(), prodRegsMap);
        var storage = provider.GetRequiredService<ISessionStorage>();
        DoubleProdRegs Adaptation(SessionData session, string name) => session.HISystemConfiguration.HIProdRegs.Left.GeneralUnits
            .Single(u => u.Name == "AdaptationManagerGlobal").DoubleValue.Single(v => v.Name == name);
        // The session already exists from ComposeFittedSession, so it is opened directly for
        // writing.
        using (var transaction = storage.GetSessionForWrite("session-1"))
        {
            Adaptation(transaction.Session, "StartStep").Value = 2;
            Adaptation(transaction.Session, "AdaptationTimePerStep").Value = 14;
            transaction.Commit();
        }

        provider.GetRequiredService<IReprescribeManager>().ReprescribePrograms("session-1", ReprescriptionCause.AudiogramChanged,
            new Sideable<ProgramSlot[]> { Left = new[] { ProgramSlot.Program1 } }, new ReprescriptionOptions());

        var represcribed = storage.GetSessionForRead("session-1");
        // Both hand-set values survive the represcription unchanged.
        Assert.Equal(2, Adaptation(represcribed, "StartStep").Value);
        Assert.Equal(14, Adaptation(represcribed, "AdaptationTimePerStep").Value);
    }

    /// <summary>
    /// Carrying program 1's fine-tuning over to another program (a represcription based on P1) of an instrument that holds no
    /// fitting to represcribe changes nothing and reports no represcription.
    /// </summary>
    [Fact]
    public void ReprescriptionBasedOnProgramOneWithoutAFittingReportsNothing()
    {
        var broker = new ReprescriptionBroker();
        using var provider = ComposeFittedSession(broker);
        using (var transaction = provider.GetRequiredService<ISessionStorage>().GetSessionForWrite("session-1"))
        {
            transaction.Session.HISystemConfiguration.HIProdRegs = new Sideable<HIProdRegs>();
            transaction.Commit();
        }

        provider.GetRequiredService<IReprescribeManager>().ReprescribeGainForProgramSlots("session-1", new[] { StrictSide.Left },
            new Sideable<ProgramSlot[]> { Left = new[] { ProgramSlot.Program2 } }, null, true);

        // An empty list shows the broker received no completion at all, not even one with an empty
        // program list.
        Assert.Empty(broker.Completed);
    }

    /// <summary>A session whose left instrument's program 1 was fitted and fine-tuned to 0 dB gain before a change.</summary>
    private static DryIoc.IContainer ComposeFittedSession(ReprescriptionBroker broker, XElement prodRegsMap = null)
    {
        // Starts from the shared constants and overrides the threshold table with a flat 40 dB at
        // six frequencies from 250 Hz to 8 kHz.
        var constants = PrescriptionComposition.Constants();
        constants["CCP.AudiogramThresholdAFB"] = new[] { new double[] { 250, 500, 1000, 2000, 4000, 8000 }, new double[] { 40, 40, 40, 40, 40, 40 } };
        // Each configuration key gets a single value, such as the general template in slot 1 and
        // pediatric, tinnitus and frequency lowering set to NotAvailable. The test's broker is
        // registered as the event broker singleton so represcription reports reach it.
        var provider = PrescriptionComposition.Compose(constants, prodRegsMap ?? GainJobTests.ProdRegsMap, new Dictionary<string, string[]>
        {
            ["FVM.UserProgramTemplates"] = new[] { "PTM.Template.General" },
            ["PTM.ProgramSlot"] = new[] { "PTM.ProgramSlot.Slot1" },
            ["PTM.MicPathInputGain"] = new[] { "PTM.MicPathInputGain.Off" },
            ["FSVM.PediatricSettings"] = new[] { "FSVM.PediatricSettings.NotAvailable" },
            ["FVM.TinnitusTreatment"] = new[] { "FVM.TinnitusTreatment.NotAvailable" },
            ["FVM.FrequencyLowering"] = new[] { "FVM.FrequencyLowering.NotAvailable" },
        }, null, null, services => services.AddSingleton<IFittingEngineEventBroker>(broker));
        var engine = provider.GetRequiredService<IPrescriptionEngine>();
        var client = FirstFitJobTests.Client();
        var preferences = new HcpPreferenceData { AdultDefaultRationale = "FVM.FittingRationale.NALNL2" };
        var instruments = FirstFitJobTests.LeftInstrument();
        var key = instruments.Left.InstrumentKey;
        // The instrument key is rebuilt with its hearing device type property replaced, keeping
        // every other property, before programs are prescribed from it.
        key.Properties = key.Properties.Select(p => p.Name == "HIPC.HearingDeviceType" ? new StringProperty { Name = p.Name, Value = "HIPC.HearingDeviceType.BAHS" } : p).ToArray();
        // Programs are prescribed for the left side only and stored on the left instrument.
        instruments.Left.Programs = engine.PrescribePrograms(client, preferences, new Sideable<HipcConfiguration> { Left = key }).Left;

        var storage = provider.GetRequiredService<ISessionStorage>();
        Assert.True(storage.TryGetOrCreateSessionForWrite("session-1", out var transaction));
        using (transaction)
        {
            // The session's clinical patient copies the test client's age, gender, rationale and
            // audiograms, so represcription reads the same client the programs were prescribed
            // for.
            transaction.Session.ClientData = new ClientData { ClinicalPatient = new ClinicalPatient { AgeInMonths = client.AgeInMonths, Gender = client.Gender, FittingRationaleId = client.FittingRationaleId, MeasuredAudiograms = client.MeasuredAudiograms } };
            transaction.Session.InstrumentSelection = instruments;
            transaction.Session.HcpPreferences = preferences;
            // Product registers are prescribed from the same client, instruments and preferences,
            // giving the left program and general units the tests read.
            transaction.Session.HISystemConfiguration = engine.PrescribeProdRegs(client, instruments, preferences);
            transaction.Session.FittingControlState = new FittingControlState();
            // The fitting read from the instrument carries its global volume control settings and its (unmeasured) feedback limit.
            var left = transaction.Session.HISystemConfiguration.HIProdRegs.Left;
            // Any prescribed VolumeControlGlobal is removed before the seeded one is appended,
            // since the tests look it up with Single, which throws on duplicates. A null unit list
            // counts as empty.
            left.GeneralUnits = (left.GeneralUnits ?? Array.Empty<ProdRegsUnit>()).Where(u => u.Name != "VolumeControlGlobal").Append(new ProdRegsUnit
            {
                Name = "VolumeControlGlobal",
                StringValue = new[] { new StringProdRegs { Name = "ReserveGain", Value = "Dynamic" }, new StringProdRegs { Name = "Type", Value = "Standard" } },
            }).ToArray();
            // An empty FeedbackLimit unit is added only when the prescription produced none, so a
            // prescribed one is kept as is.
            if (left.GeneralUnits.All(u => u.Name != "FeedbackLimit"))
            {
                left.GeneralUnits = left.GeneralUnits.Append(new ProdRegsUnit { Name = "FeedbackLimit" }).ToArray();
            }

            // The program's gain as fine-tuned before the change.
            foreach (var row in Map(transaction.Session))
            {
                // Rows are cleared in place: Map returns the stored arrays, so zeroing them
                // changes the session committed below.
                Array.Clear(row);
            }

            transaction.Commit();
        }

        return provider;
    }

    /// <summary>
    /// Returns the left program 1 gain unit's Map matrix as rows of doubles, indexed by callers as
    /// map[row][column]. Single throws if the program, unit or matrix is missing or repeated.
    /// </summary>
    private static double[][] Map(SessionData session) =>
        session.HISystemConfiguration.HIProdRegs.Left.ProgramUnits.Single(p => p.ProgramId == ProgramId.P1).ProgramUnits
            .Single(u => u.Name == "Gain").MatrixDouble.Single(m => m.Name == "Map").Value;
}
