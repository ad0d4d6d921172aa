/*
 * Tests trimmer reads and writes against a fitted left instrument. It is the assistant tests'
 * session extended with further general units and composed through TrimmerTests.ComposeFitted.
 * Each test builds its own container under its own session id and reads trimmers by locator path.
 * It then writes through the trimmer manager or the program manager and checks the underlying
 * registers directly with Register. Paths are either left-side, built on the Left prefix, or
 * WholeSystem.
 */
using Galmeria.Phoenix;
using Galmeria.Phoenix.BusinessLogic;
using Galmeria.Phoenix.BusinessLogic.ProgramManager;
using Galmeria.Phoenix.BusinessLogic.SessionStorage;
using Galmeria.Phoenix.BusinessLogic.TrimmerManager;
using Microsoft.Extensions.DependencyInjection;

namespace Phoenix.FineTuning.Tests;

/// <summary>
/// The fine-tuning trimmers the fitting screens, the program manager and the volume-control and DAI screens ask the trimmer
/// manager for, on the trimmer engine's shipped configuration.
/// </summary>
public class FineTuningTrimmerTests
{
    /// <summary>
    /// Builds a general unit holding only string registers, one per name and value pair, in the
    /// order given.
    /// </summary>
    private static ProdRegsUnit Unit(string name, params (string Name, string Value)[] values) => new()
    {
        Name = name, StringValue = values.Select(v => new StringProdRegs { Name = v.Name, Value = v.Value }).ToArray(),
    };

    /// <summary>
    /// A fitted left instrument with the general units 248's prescription writes: the adaptation manager (manual, steps 1 to
    /// 3 at 7 days), the volume control's fitter range, data logging, the local controls, the program labels, the direct
    /// audio input's program rules and the binaural coordination.
    /// </summary>
    private static SessionData Fitted(string id)
    {
        // Starts from the assistant tests' fitted session and edits its left general units in
        // place.
        var session = FineTuningAssistantTests.Fitted(id);
        var left = session.HISystemConfiguration.HIProdRegs.Left;
        var adaptation = left.GeneralUnits.Single(u => u.Name == "AdaptationManagerGlobal");
        // Replaces the base unit's doubles rather than adding to them, so CurrentStep 0 and
        // EndStep 0 are gone. The unit now holds start 1, end 3, current 1, 7 days per step and
        // session 1.
        adaptation.DoubleValue = new[] { ("StartStep", 1.0), ("EndStep", 3.0), ("CurrentStep", 1.0), ("AdaptationTimePerStep", 7.0), ("SessionId", 1.0) }
            .Select(v => new DoubleProdRegs { Name = v.Item1, Value = v.Item2 }).ToArray();
        var volumeControl = left.GeneralUnits.Single(u => u.Name == "VolumeControlGlobal");
        // The HCP limits -5 and 5 are what the range test reads back. The base unit's ReserveGain
        // "5dB" and Type "SmallLinear" strings stay as they were.
        volumeControl.DoubleValue = new[] { new DoubleProdRegs { Name = "VolumeControlMinLimitHCP", Value = -5 }, new DoubleProdRegs { Name = "VolumeControlMaxLimitHCP", Value = 5 } };
        var logging = Unit("LoggingAndLearning", ("Config", "Off"));
        // SessionId starts at 0 so the logging test can see it become positive once logging is
        // switched on.
        logging.DoubleValue = new[] { new DoubleProdRegs { Name = "SessionId", Value = 0 } };
        // Concat builds a new array that keeps the four base units first and appends the five new
        // ones after them.
        left.GeneralUnits = left.GeneralUnits.Concat(new[]
        {
            logging,
            Unit("LocalControl", ("LocalVolumeControlEnable", "Enable"), ("LocalProgramChangeEnable", "Enable"), ("LocalMuteEnable", "Disable"), ("ControlDirection", "Up"), ("LocalCallControlEnable", "Disable")),
            Unit("ProgramLabels", ("LabelP1", ""), ("LabelP2", ""), ("LabelP3", ""), ("LabelP4", ""), ("LabelTv", ""), ("LabelRemoteMic", ""), ("LabelDefault", "")),
            Unit("ProgramControlRestrictions", ("DAIProgramChange", "Enable"), ("DAIStartupProgram", "DAIAndM")),
            Unit("BinauralCoordination", ("BinauralMasterControl", "Enable"), ("BinauralVolumeControl", "Enable"), ("BinauralProgramSelection", "Disable"), ("BinauralMuteControl", "Enable"), ("BinauralTinnitusVolumeControl", "Disable")),
        }).ToArray();
        // Runs again after the units were added, since the base session generated its locators
        // before these units existed.
        session.HISystemConfiguration.GenerateLocators();
        return session;
    }

    /// <summary>
    /// Each call builds a new session and a new container, so the tests share no state.
    /// </summary>
    private static IServiceProvider Compose(string id) => TrimmerTests.ComposeFitted(Fitted(id));

    /// <summary>
    /// Reads the register straight from storage, bypassing the trimmers. Single throws if the unit
    /// or register name is missing or repeated.
    /// </summary>
    private static ProdRegsValue Register(IServiceProvider provider, string id, string unit, string name) =>
        provider.GetRequiredService<ISessionStorage>().GetSessionForRead(id).HISystemConfiguration.HIProdRegs.Left.GeneralUnits
            .Single(u => u.Name == unit).ProdRegs().Single(r => r.Name == name);

    private const string Left = @"SystemPart=HearingInstrument\Side=Left";

    [Fact]
    public void TheAdaptationManagersStepsAreReadAndTheManualStepSetsTheStartStep()
    {
        var provider = Compose("adaptation");
        var trimmers = provider.GetRequiredService<ITrimmerManager>();

        // All three trimmers come back from one call in request order, which the value comparison
        // below relies on. The 7-day step duration is expected to read as "OneWeek".
        var steps = trimmers.GetTrimmers("adaptation", new[] { "ManualStep", "EndStep", "StepDuration" }.Select(name => $@"{Left}\Unit=AdaptationManager\Name={name}").ToArray());
        Assert.Equal(new[] { "1", "3", "OneWeek" }, steps.Select(t => t.Value));
        Assert.Equal(new[] { "1", "2", "3" }, steps[0].PossibleValues);
        // With the current step at 1, the progress matrix reads 1 in its first cell.
        Assert.Equal(1, Assert.Single(trimmers.GetMatrixTrimmers("adaptation", new[] { $@"{Left}\Unit=AdaptationManager\Name=Progress" })).Value[0][0]);

        trimmers.ModifyTrimmer("adaptation", new[] { new Trimmer { Path = $@"{Left}\Unit=AdaptationManager\Name=ManualStep", Value = "2" } });

        // The manual step is the start step; a new step starts a new adaptation session.
        Assert.Equal(2, ((DoubleProdRegs)Register(provider, "adaptation", "AdaptationManagerGlobal", "StartStep")).Value);
        Assert.Equal(2, ((DoubleProdRegs)Register(provider, "adaptation", "AdaptationManagerGlobal", "SessionId")).Value);
    }

    [Fact]
    public void AProgramLabelIsWrittenThroughTheProgramManager()
    {
        var provider = Compose("labels");
        // Uses the same keyed DryIoc resolution as the assistant test, with the same cast
        // requirement.
        var manager = DryIoc.Resolver.Resolve<IProgramManager>((DryIoc.IResolver)provider, "Implementation");

        // Slot Program1 writes the LabelP1 register. The label then shows both in the register and
        // through the left-side trimmer path.
        Assert.True(manager.SetSlotDescriptions("labels", new SlotDescription { SlotId = ProgramSlot.Program1, Label = "Restaurant" }));

        Assert.Equal("Restaurant", ((StringProdRegs)Register(provider, "labels", "ProgramLabels", "LabelP1")).Value);
        Assert.Equal("Restaurant", Assert.Single(provider.GetRequiredService<ITrimmerManager>().GetTrimmers("labels", new[] { $@"{Left}\Unit=ProgramLabels\Name=LabelP1" })).Value);
    }

    [Fact]
    public void TheFittersVolumeControlRangeIsWidenedOnTheInstrument()
    {
        var provider = Compose("range");
        var trimmers = provider.GetRequiredService<ITrimmerManager>();
        // A WholeSystem path rather than a side-specific one, although the register it maps to
        // lives on the left unit.
        const string path = @"SystemPart=WholeSystem\Unit=VolumeControl\Name=VolumeControlRangeHCP";
        var range = Assert.Single(trimmers.GetMatrixTrimmers("range", new[] { path }));
        // Small linear steps of 1 dB: the fitter's range -5 ... 5 steps, within -10 ... 10.
        Assert.Equal(new double[] { -5, 5 }, range.Value[0]);

        // StepNumber -2 with only the first cell selected moves the minimum down two 1 dB steps,
        // from -5 to -7. The unselected maximum stays at 5.
        trimmers.ModifyMatrixTrimmer("range", new[] { new MatrixTrimmerDelta { Path = range.Path, Grid = range.Grid, StepNumber = -2, GridSelection = new[] { new[] { true, false } } } });

        Assert.Equal(-7, ((DoubleProdRegs)Register(provider, "range", "VolumeControlGlobal", "VolumeControlMinLimitHCP")).Value);
        Assert.Equal(new double[] { -7, 5 }, Assert.Single(trimmers.GetMatrixTrimmers("range", new[] { path })).Value[0]);
    }

    [Fact]
    public void DataLoggingIsSwitchedOnAndTheDirectAudioInputsProgramChangeOff()
    {
        var provider = Compose("logging");
        var trimmers = provider.GetRequiredService<ITrimmerManager>();
        // The trimmer's unit name DataLoggingAndLearning differs from the register unit
        // LoggingAndLearning. Config "Off" is expected to read as "Disable".
        var logging = $@"{Left}\Unit=DataLoggingAndLearning\Name=DataLoggingOnOff";
        const string startup = @"SystemPart=WholeSystem\Unit=DAIFM\Name=DAIStartupProgram", change = @"SystemPart=WholeSystem\Unit=DAIFM\Name=DAIProgramChange";
        var read = trimmers.GetTrimmers("logging", new[] { logging, startup });
        // The DAI startup trimmer reads "DAIAndM" from the ProgramControlRestrictions unit set up
        // in Fitted.
        Assert.Equal(new[] { "Disable", "DAIAndM" }, read.Select(t => t.Value));
        Assert.Equal(new[] { "Enable", "Disable" }, read[0].PossibleValues);

        // One call writes both a left-side path and a WholeSystem path.
        trimmers.ModifyTrimmer("logging", new[] { new Trimmer { Path = logging, Value = "Enable" }, new Trimmer { Path = change, Value = "Disable" } });

        // Logging on starts a logging session (its id the seconds since 2015).
        Assert.Equal("Logging", ((StringProdRegs)Register(provider, "logging", "LoggingAndLearning", "Config")).Value);
        Assert.True(((DoubleProdRegs)Register(provider, "logging", "LoggingAndLearning", "SessionId")).Value > 0);
        Assert.Equal("Disable", ((StringProdRegs)Register(provider, "logging", "ProgramControlRestrictions", "DAIProgramChange")).Value);
    }
}
