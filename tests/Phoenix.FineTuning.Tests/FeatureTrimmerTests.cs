/*
 * Stores a left-only session whose registers are given as prescription units, then works one
 * trimmer through the trimmer manager. Each test reads the trimmer by its locator path, checks its
 * value and value set, modifies it, and reads the raw register back from storage. Unit and
 * InputSource build the register units, Compose commits the session and returns storage and
 * trimmer manager from one provider, and Register looks a register up by program, unit and name.
 * Trimmer paths often name other units or properties than the registers (Cros against InputSource,
 * GainRelaxSideable against GainRelax), so each test checks both sides of that mapping.
 */
using Galmeria.Phoenix;
using Galmeria.Phoenix.BusinessLogic;
using Galmeria.Phoenix.BusinessLogic.SessionStorage;
using Galmeria.Phoenix.BusinessLogic.TrimmerManager;
using Microsoft.Extensions.DependencyInjection;
using Syrora.MpConfig;

namespace Phoenix.FineTuning.Tests;

/// <summary>
/// The frequency lowering, bimodal, CROS, indicator and DECS trimmers of the shipped trimmer configuration, read and
/// changed through the trimmer manager on a left instrument that holds the registers as the prescription writes them.
/// </summary>
public class FeatureTrimmerTests
{
    /// <summary>
    /// Pairs are split by runtime type: strings become StringValue registers and doubles become
    /// DoubleValue registers. A value of any other type, an int for instance, is kept in neither,
    /// so numbers must be passed as double.
    /// </summary>
    internal static ProdRegsUnit Unit(string name, params (string Name, object Value)[] values) => new ProdRegsUnit
    {
        Name = name,
        StringValue = values.Where(v => v.Value is string).Select(v => new StringProdRegs { Name = v.Name, Value = (string)v.Value }).ToArray(),
        DoubleValue = values.Where(v => v.Value is double).Select(v => new DoubleProdRegs { Name = v.Name, Value = (double)v.Value }).ToArray(),
    };

    /// <summary>The prescription's input sources of a program (microphone, auxiliary input, CROS source and stream balance).</summary>
    internal static ProdRegsUnit InputSource(string microphone = "Default", string auxiliary = "Off", string crosSource = "MicOnly", double crosBalance = 0) =>
        Unit("InputSource", ("MicrophoneInput", microphone), ("AuxiliaryInput", auxiliary), ("WirelessSoundQuality", "Default"), ("CrosSourceMixing", crosSource), ("CrosStreamBalance", crosBalance));

    /// <summary>The installed instrument model (its fitting bands and program templates) the trimmers' value sets read.</summary>
    internal static HipcConfiguration Model(params PropertyBase[] properties) => new HipcConfiguration { Properties =
    [
        new StringProperty("HIPC.InternalInstrumentModel", global::Phoenix.BusinessLogic.Tests.ProductModels.InternalInstrumentModel),
        new VersionProperty { Name = "ReleasePackageVersion", Value = global::Phoenix.BusinessLogic.Tests.ProductModels.ReleasePackageVersion },
        .. properties,
    ] };

    /// <summary>
    /// Every call builds its own provider with an empty configuration dictionary. The left
    /// instrument has program P1 on the General template with the VACPlus rationale. The general
    /// units go to the instrument's GeneralUnits and the program1 units to P1.
    /// </summary>
    private static (ISessionStorage Storage, ITrimmerManager Trimmers) Compose(string sessionId, ProdRegsUnit[] general, params ProdRegsUnit[] program1)
    {
        var provider = Composition.DeviceBusinessLogic(new RecordingEventBroker(), new Dictionary<(string, string), System.Xml.Linq.XElement>(), FineTuningAssistantTests.Variants()).Services;
        var storage = provider.GetRequiredService<ISessionStorage>();
        Assert.True(storage.TryGetOrCreateSessionForWrite(sessionId, out var create));
        using (create)
        {
            create.Session.SessionId = sessionId;
            create.Session.InstrumentSelection = new Sideable<InstrumentSelectionData> { Left = new InstrumentSelectionData
            {
                InstrumentKey = Model(),
                Programs = new ProgramConfiguration { ProgramSetups = [new ProgramSetup { ProgramId = ProgramId.P1, ProgramTemplate = "PTM.Template.General", RationaleName = "FVM.FittingRationale.VACPlus" }] },
            } };
            // GenerateLocators is called on the new configuration, and its result is what the
            // session stores.
            create.Session.HISystemConfiguration = new SystemProdRegs
            {
                BinauralUnits = [],
                HIProdRegs = new Sideable<HIProdRegs> { Left = new HIProdRegs { GeneralUnits = general, ProgramUnits = [new ProgramProdRegs { ProgramId = ProgramId.P1, ProgramUnits = program1 }] } },
            }.GenerateLocators();
            create.Commit();
        }

        // Both services come from the same provider, so the trimmer manager works on the session
        // just committed.
        return (storage, provider.GetRequiredService<ITrimmerManager>());
    }

    /// <summary>
    /// A null program reads the general units, otherwise the units of that program. Single requires
    /// exactly one matching program, unit and register name. Doubles are formatted with the
    /// invariant culture, so 0 gives "0". A register of any other type fails the cast to
    /// StringProdRegs.
    /// </summary>
    private static string Register(ISessionStorage storage, string sessionId, ProgramId? program, string unit, string name)
    {
        var instrument = storage.GetSessionForRead(sessionId).HISystemConfiguration.HIProdRegs.Left;
        var units = program is { } id ? instrument.ProgramUnits.Single(p => p.ProgramId == id).ProgramUnits : instrument.GeneralUnits;
        var register = units.Single(u => u.Name == unit).ProdRegs().Single(r => r.Name == name);
        return register is DoubleProdRegs number ? number.Value.ToString(System.Globalization.CultureInfo.InvariantCulture) : ((StringProdRegs)register).Value;
    }

    /// <summary>Frequency lowering switched on in program 1: the program's FrequencyLoweringEnable Active register.</summary>
    [Fact]
    public void FrequencyLoweringIsSwitchedOnInAProgram()
    {
        // No general units; program 1 holds the enable register, set Off, and the default input
        // source.
        var (storage, trimmers) = Compose("lowering", [], Unit("FrequencyLoweringEnable", ("Active", "Off")), InputSource());
        const string path = @"SystemPart=HearingInstrument\Side=Left\ProgramSlot=Program1\Unit=FrequencyLowering\Name=FrequencyLoweringEnable";

        var lowering = Assert.Single(trimmers.GetTrimmers("lowering", [path]));
        Assert.Equal("Off", lowering.Value);
        Assert.Equal(["Off", "On"], lowering.PossibleValues);

        // The change goes in through the trimmer path, and Register reads it back from the stored
        // registers.
        trimmers.ModifyTrimmer("lowering", [new Trimmer { Path = path, Value = "On" }]);

        Assert.Equal("On", Register(storage, "lowering", ProgramId.P1, "FrequencyLoweringEnable", "Active"));
    }

    /// <summary>
    /// The bimodal cutoff of a fitted program 1 moved from 6 to 2 kHz: the 20 dB cut of the gain map now starts at the
    /// 2 kHz band (band index 10 of 16) instead of the 6 kHz one (14).
    /// </summary>
    [Fact]
    public void LoweringTheBimodalCutoffThresholdMovesTheGainMap()
    {
        // This test uses the transfer-settings composition with constants and HIPC properties, and
        // a fully fitted session instead of Compose, so that program 1 has a gain map.
        var provider = Composition.TransferSettingsBusinessLogic(new RecordingEventBroker(), new Dictionary<(string, string), System.Xml.Linq.XElement>(),
            FineTuningAssistantTests.Variants(), (FineTuningAssistantTests.Constants(), null, FineTuningAssistantTests.HipcProperties()));
        var storage = provider.GetRequiredService<ISessionStorage>();
        var trimmers = provider.GetRequiredService<ITrimmerManager>();
        var session = FineTuningAssistantTests.Fitted("bimodal");
        var program1 = session.HISystemConfiguration.HIProdRegs.Left.ProgramUnits[0];
        // The BiModal unit is appended to the fitted program's units with the cutoff active and
        // its threshold held as the string "6000".
        program1.ProgramUnits = [.. program1.ProgramUnits, Unit("BiModal", ("FrequencyCutoffActive", "On"), ("FrequencyCutoffThreshold", "6000"), ("OverallLoudness", 0d), ("LowFrequencyEmphasis", 0d))];
        Assert.True(storage.TryGetOrCreateSessionForWrite("bimodal", out var create));
        using (create)
        {
            create.Session.SessionId = "bimodal";
            create.Session.FittingControlState = session.FittingControlState;
            create.Session.InstrumentSelection = session.InstrumentSelection;
            // Only control state, instrument selection and the configuration with regenerated
            // locators are copied into the stored session.
            create.Session.HISystemConfiguration = session.HISystemConfiguration.GenerateLocators();
            create.Commit();
        }

        const string path = @"SystemPart=HearingInstrument\Side=Left\ProgramSlot=Program1\Unit=BiModal\Name=FrequencyCutoffThreshold";
        var threshold = Assert.Single(trimmers.GetTrimmers("bimodal", [path]));
        Assert.Equal("6000", threshold.Value);
        Assert.Equal(["500", "750", "1000", "1500", "2000", "3000", "4000", "6000"], threshold.PossibleValues);

        trimmers.ModifyTrimmer("bimodal", [new Trimmer { Path = path, Value = "2000" }]);

        // The first row of the program's gain matrix after the change.
        var map = storage.GetSessionForRead("bimodal").HISystemConfiguration.HIProdRegs.Left.ProgramUnits[0].ProgramUnits.Single(u => u.Name == "Gain").MatrixDouble.Single().Value;
        Assert.Equal("2000", Register(storage, "bimodal", ProgramId.P1, "BiModal", "FrequencyCutoffThreshold"));
        // Four cells of that row are checked: indices 9 and 14 hold 20, indices 10 and 13 hold 0.
        Assert.Equal([20, 0, 0, 20], new[] { map[0][9], map[0][10], map[0][13], map[0][14] });
    }

    /// <summary>The CROS source of program 1 set to the stream alone: the stream balance goes back to the middle.</summary>
    [Fact]
    public void LeavingTheMicrophoneAndStreamCrosSourceResetsTheStreamBalance()
    {
        // The stored balance of 2 only takes effect while the source mixes microphone and stream.
        var (storage, trimmers) = Compose("cros", [], InputSource(crosSource: "MicAndStream", crosBalance: 2));
        // The trimmer lives in unit Cros, while the registers it writes sit in the program's
        // InputSource unit.
        const string path = @"SystemPart=HearingInstrument\Side=Left\ProgramSlot=Program1\Unit=Cros\Name=CrosSourceMixing";

        var source = Assert.Single(trimmers.GetTrimmers("cros", [path]));
        Assert.Equal("MicAndStream", source.Value);
        Assert.Equal(["MicOnly", "StreamOnly", "MicAndStream"], source.PossibleValues);

        trimmers.ModifyTrimmer("cros", [new Trimmer { Path = path, Value = "StreamOnly" }]);

        Assert.Equal("StreamOnly", Register(storage, "cros", ProgramId.P1, "InputSource", "CrosSourceMixing"));
        // The balance was 2 before; the invariant formatting in Register turns the reset double
        // into "0".
        Assert.Equal("0", Register(storage, "cros", ProgramId.P1, "InputSource", "CrosStreamBalance"));
    }

    /// <summary>An audible indicator of an instrument without shared end-user settings: the Indicator unit's start-up beep.</summary>
    [Fact]
    public void TheStartupBeepIsSwitchedOff()
    {
        // Only a general Indicator unit is stored; program 1 gets no units.
        var (storage, trimmers) = Compose("indicator", [Unit("Indicator", ("IndicatorLevel", "Medium"), ("StartupBeep", "Enable"), ("ProgramChangeBeep", "Enable"))]);
        // The path has no ProgramSlot segment, and the trimmer unit IndicatorGeneral maps onto the
        // general Indicator registers.
        const string path = @"SystemPart=HearingInstrument\Side=Left\Unit=IndicatorGeneral\Name=StartupBeepOnOff";

        var beep = Assert.Single(trimmers.GetTrimmers("indicator", [path]));
        Assert.Equal("Enable", beep.Value);
        Assert.Equal(["Enable", "Disable"], beep.PossibleValues);

        trimmers.ModifyTrimmer("indicator", [new Trimmer { Path = path, Value = "Disable" }]);

        Assert.Equal("Disable", Register(storage, "indicator", null, "Indicator", "StartupBeep"));
        // ProgramChangeBeep keeps Enable, so the change reached only the StartupBeep register.
        Assert.Equal("Enable", Register(storage, "indicator", null, "Indicator", "ProgramChangeBeep"));
    }

    /// <summary>The DECS gain relax of program 1 on the left instrument.</summary>
    [Fact]
    public void TheGainRelaxOfAProgramIsRaised()
    {
        // Program 1 holds only the DECS unit and no InputSource.
        var (storage, trimmers) = Compose("decs", [], Unit("DECS", ("CompressionRelax", "Off"), ("GainRelax", "Medium")));
        const string path = @"SystemPart=HearingInstrument\Side=Left\ProgramSlot=Program1\Unit=DECS\Name=GainRelaxSideable";

        var relax = Assert.Single(trimmers.GetTrimmers("decs", [path]));
        Assert.Equal("Medium", relax.Value);
        // The value set is expected in this order, from Off to Maximum.
        Assert.Equal(["Off", "Minimum", "Medium", "Maximum"], relax.PossibleValues);

        trimmers.ModifyTrimmer("decs", [new Trimmer { Path = path, Value = "Maximum" }]);

        Assert.Equal("Maximum", Register(storage, "decs", ProgramId.P1, "DECS", "GainRelax"));
    }
}
