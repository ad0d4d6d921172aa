/*
 * Tests the noise suppression, directionality and tinnitus trimmers by reading them through their
 * binaural P1 paths and then writing them. Fitted builds a new provider for each test, extends its
 * register map with two general units and stores a simulated left session with the added
 * registers. Each check then either reads a trimmer's value, its possible values or its read-only
 * flag, or modifies a trimmer and reads the resulting register back from session storage. Several
 * checks depend on the values Fitted writes, such as NoiseReductionControl On, SignalModulation
 * Off and a tinnitus volume range of -5 to 5 steps.
 */
using Galmeria.Phoenix;
using Galmeria.Phoenix.BusinessLogic;
using Galmeria.Phoenix.BusinessLogic.SessionStorage;
using Galmeria.Phoenix.BusinessLogic.TrimmerManager;
using Microsoft.Extensions.DependencyInjection;

namespace Phoenix.FineTuning.Tests;

/// <summary>
/// The noise suppression, directionality and tinnitus trimmers of the shipped trimmer configuration (279), asked for by
/// unit and name through the trimmer manager (281) as the screens ask: a fitted left instrument whose program 1 holds the
/// registers the prescription (248) writes.
/// </summary>
public class NoiseAndTinnitusTrimmerTests
{
    private const string SessionId = "noise-tinnitus";

    /// <summary>
    /// Builds one string register for each name and value pair, in the order given.
    /// </summary>
    private static StringProdRegs[] Strings(params (string Name, string Value)[] registers) =>
        registers.Select(register => new StringProdRegs { Name = register.Name, Value = register.Value }).ToArray();

    private static DoubleProdRegs Double(string name, double value) => new() { Name = name, Value = value };

    /// <summary>
    /// Returns the session storage together with the trimmer manager from the same provider, so the
    /// registers a trimmer writes can be read straight back from that storage.
    /// </summary>
    private static (ISessionStorage Storage, ITrimmerManager Trimmers) Fitted()
    {
        // The tinnitus engine the volume range is limited by simulates the instrument's noise; the instrument model's
        // register map holds the general units the session adds.
        var provider = TinnitusLimitTests.Composed(model =>
        {
            // XElement's copy constructor makes a deep copy, so the units added below change only
            // the copy the model now holds and leave the original element as it was.
            model.ProdRegsMap = new System.Xml.Linq.XElement(model.ProdRegsMap);
            // Adds TinnitusVolumeHCP, with Int limits from -10 to 10, and BinauralCoordination,
            // with Enable or Disable, to the map. These are the general units the session below
            // fills.
            model.ProdRegsMap.Element("Units").Add(System.Xml.Linq.XElement.Parse("""
                <Unit Name="TinnitusVolumeHCP" ProdRegsScope="General"><Properties>
                  <Property Name="VolumeControlMin" Type="Int" MinValue="-10" MaxValue="10" /><Property Name="VolumeControlMax" Type="Int" MinValue="-10" MaxValue="10" />
                </Properties></Unit>
                """), System.Xml.Linq.XElement.Parse("""
                <Unit Name="BinauralCoordination" ProdRegsScope="General"><Properties>
                  <Property Name="BinauralMasterControl" Type="String"><Restrictions><Restriction Value="Enable" /><Restriction Value="Disable" /></Restrictions></Property>
                  <Property Name="BinauralTinnitusVolumeControl" Type="String"><Restrictions><Restriction Value="Enable" /><Restriction Value="Disable" /></Restrictions></Property>
                </Properties></Unit>
                """));
        });
        var storage = provider.GetRequiredService<ISessionStorage>();
        var session = ResponseTests.Simulated(SessionId);
        var left = session.HISystemConfiguration.HIProdRegs.Left;
        // Appends four units to the first program entry, which the Register helper looks up as
        // program P1. NoiseSuppression starts with AdaptiveDir, On, Medium and Low; TinnitusSound
        // starts with Shaped noise and no modulation; the tinnitus volume limits start at -5 to 5.
        left.ProgramUnits[0].ProgramUnits = left.ProgramUnits[0].ProgramUnits.Concat(new[]
        {
            new ProdRegsUnit { Name = "NoiseSuppression", StringValue = Strings(("BeamFormerPattern", "AdaptiveDir"), ("NoiseReductionControl", "On"), ("NoiseReductionAttenuationInSimple", "Medium"), ("NoiseReductionAttenuationInComplex", "Low")) },
            new ProdRegsUnit { Name = "TinnitusSound", StringValue = Strings(("SignalGeneratorOn", "On"), ("NoiseType", "Shaped"), ("SignalModulation", "Off"), ("LevelSteeringOn", "Off")) },
            new ProdRegsUnit { Name = "InputSource", StringValue = Strings(("MicrophoneInput", "Default")) },
            new ProdRegsUnit { Name = "TinnitusVolume", DoubleValue = new[] { Double("VolumeControlMinLimitLocal", -5), Double("VolumeControlMaxLimitLocal", 5), Double("VolumeControlMinLimitGlobal", -5), Double("VolumeControlMaxLimitGlobal", 5) } },
        }).ToArray();
        // The general values, -5 and 5, fall within the map's -10..10 range. Binaural coordination
        // is disabled.
        left.GeneralUnits = left.GeneralUnits.Concat(new[]
        {
            new ProdRegsUnit { Name = "TinnitusVolumeHCP", DoubleValue = new[] { Double("VolumeControlMin", -5), Double("VolumeControlMax", 5) } },
            new ProdRegsUnit { Name = "BinauralCoordination", StringValue = Strings(("BinauralMasterControl", "Disable"), ("BinauralTinnitusVolumeControl", "Disable")) },
        }).ToArray();
        // Only the listed parts are copied into the stored session. ClientData comes from
        // TinnitusLimitTests rather than from the simulated session, and HISystemConfiguration is
        // stored after GenerateLocators.
        Assert.True(storage.TryGetOrCreateSessionForWrite(SessionId, out var create));
        using (create)
        {
            create.Session.SessionId = SessionId;
            create.Session.TemporaryData = session.TemporaryData;
            create.Session.ClientData = TinnitusLimitTests.Client();
            create.Session.FittingControlState = session.FittingControlState;
            create.Session.InstrumentSelection = session.InstrumentSelection;
            create.Session.HISystemConfiguration = session.HISystemConfiguration.GenerateLocators();
            create.Commit();
        }

        return (storage, provider.GetRequiredService<ITrimmerManager>());
    }

    /// <summary>
    /// Builds a whole-system trimmer path for program slot P1 from a unit name and a trimmer name.
    /// </summary>
    private static string Binaural(string unit, string name) =>
        TrimmerPathHelper.CreateBinaural(SystemPart.WholeSystem, ProgramSlot.P1, unit, name);

    /// <summary>
    /// Reads a left P1 string register. Enumerable.Single throws when the program, the unit or the
    /// register is missing or appears more than once.
    /// </summary>
    private static string Register(ISessionStorage storage, string unit, string name) =>
        storage.GetSessionForRead(SessionId).HISystemConfiguration.HIProdRegs.Left.ProgramUnits.Single(p => p.ProgramId == ProgramId.P1)
            .ProgramUnits.Single(u => u.Name == unit).StringValue.Single(r => r.Name == name).Value;

    [Fact]
    public void TheNoiseReductionAndDirectionalityTrimmersShowTheSessionAndWriteTheirRegisters()
    {
        var (storage, trimmers) = Fitted();
        string directionality = Binaural("NoiseSuppression", "BeamFormerPattern"), simple = Binaural("NoiseSuppression", "NoiseReductionAttenuationInSimple");
        // The REM path names a register that Fitted never writes; its value and read-only flag are
        // checked below.
        string remSimple = Binaural("NoiseSuppression", "RemNoiseReductionAttenuationInSimple");

        var shown = trimmers.GetTrimmers(SessionId, new[] { directionality, simple });
        Assert.Equal(2, shown.Length);
        Assert.Equal("AdaptiveDir", shown[0].Value);
        // An instrument without directionality variants offers the legacy patterns.
        Assert.Equal(new[] { "FixedPinna", "FixedFullDir", "AdaptiveDir" }, shown[0].PossibleValues);
        Assert.Equal("Medium", shown[1].Value);
        Assert.Equal(new[] { "Low", "Medium", "High" }, shown[1].PossibleValues);

        // A single call changes both trimmers, and each change lands in its own NoiseSuppression
        // register.
        trimmers.ModifyTrimmer(SessionId, new[] { new Trimmer { Path = directionality, Value = "FixedFullDir" }, new Trimmer { Path = simple, Value = "High" } });
        Assert.Equal("FixedFullDir", Register(storage, "NoiseSuppression", "BeamFormerPattern"));
        Assert.Equal("High", Register(storage, "NoiseSuppression", "NoiseReductionAttenuationInSimple"));
        // While NoiseReductionControl is still On, the REM simple level can be edited.
        Assert.False(Assert.Single(trimmers.GetTrimmers(SessionId, new[] { remSimple })).IsReadOnly);

        // The noise management switch off: the REM screens' level stays shown, read only.
        trimmers.ModifyTrimmer(SessionId, new[] { new Trimmer { Path = Binaural("NoiseSuppression", "NoiseManagement"), Value = "Off" } });
        // The NoiseManagement trimmer has no register of that name; it writes
        // NoiseReductionControl.
        Assert.Equal("Off", Register(storage, "NoiseSuppression", "NoiseReductionControl"));
        var rem = Assert.Single(trimmers.GetTrimmers(SessionId, new[] { remSimple }));
        // The REM simple level still reports High, the value written earlier, even though noise
        // reduction is now off.
        Assert.Equal("High", rem.Value);
        Assert.True(rem.IsReadOnly);

        // The REM screens' complex level shows Off while the noise reduction is off; a level switches it on.
        string remComplex = Binaural("NoiseSuppression", "RemNoiseReductionAttenuationInComplex");
        // NoiseReductionAttenuationInComplex still holds Low from Fitted, yet the trimmer reports
        // Off because the control is Off.
        Assert.Equal("Off", Assert.Single(trimmers.GetTrimmers(SessionId, new[] { remComplex })).Value);
        trimmers.ModifyTrimmer(SessionId, new[] { new Trimmer { Path = remComplex, Value = "Medium" } });
        // Setting the REM complex level writes two registers: the control back to On and the
        // attenuation to Medium.
        Assert.Equal("On", Register(storage, "NoiseSuppression", "NoiseReductionControl"));
        Assert.Equal("Medium", Register(storage, "NoiseSuppression", "NoiseReductionAttenuationInComplex"));
    }

    [Fact]
    public void TheTinnitusNoiseTypeMuteMicrophoneAndVolumeRangeWriteTheirRegisters()
    {
        var (storage, trimmers) = Fitted();
        string noiseType = Binaural("Tinnitus", "NoiseType"), mute = Binaural("Tinnitus", "MuteMicrophone"), steering = Binaural("Tinnitus", "LevelSteeringOn");

        // The stored value is Shaped, and seven noise types are offered.
        var shown = Assert.Single(trimmers.GetTrimmers(SessionId, new[] { noiseType }));
        Assert.Equal("Shaped", shown.Value);
        Assert.Equal(new[] { "Shaped", "White", "Pink", "Red", "Ocean1", "Ocean2", "Ocean3" }, shown.PossibleValues);

        // Ocean2 is pink noise with the Ocean modulation; the modulation trimmer then offers Ocean alone.
        string modulation = Binaural("Tinnitus", "AmplitudeModulation");
        // With SignalModulation stored as Off, the modulation trimmer offers Off alone.
        Assert.Equal(new[] { "Off" }, Assert.Single(trimmers.GetTrimmers(SessionId, new[] { modulation })).PossibleValues);
        // One noise-type choice sets two registers: Ocean2 becomes NoiseType Pink plus
        // SignalModulation Ocean.
        trimmers.ModifyTrimmer(SessionId, new[] { new Trimmer { Path = noiseType, Value = "Ocean2" } });
        Assert.Equal("Pink", Register(storage, "TinnitusSound", "NoiseType"));
        Assert.Equal("Ocean", Register(storage, "TinnitusSound", "SignalModulation"));
        var ocean = Assert.Single(trimmers.GetTrimmers(SessionId, new[] { modulation }));
        Assert.Equal("Ocean", ocean.Value);
        Assert.Equal(new[] { "Ocean" }, ocean.PossibleValues);

        // A muted microphone turns the microphone input off; level steering is then read only.
        Assert.False(Assert.Single(trimmers.GetTrimmers(SessionId, new[] { steering })).IsReadOnly);
        trimmers.ModifyTrimmer(SessionId, new[] { new Trimmer { Path = mute, Value = "On" } });
        // The Tinnitus MuteMicrophone trimmer is stored in a different unit, InputSource, where On
        // becomes MicrophoneInput Off.
        Assert.Equal("Off", Register(storage, "InputSource", "MicrophoneInput"));
        Assert.Equal("On", Assert.Single(trimmers.GetTrimmers(SessionId, new[] { mute })).Value);
        Assert.True(Assert.Single(trimmers.GetTrimmers(SessionId, new[] { steering })).IsReadOnly);

        // The volume-control range, in steps of 1.5 dB: one step more at the top; the program's local limit stays at the
        // 4 steps the noise's regulatory limit allows.
        string range = TrimmerPathHelper.CreateBinaural(SystemPart.WholeSystem, "Tinnitus", "VolumeControlRange");
        var before = Assert.Single(trimmers.GetMatrixTrimmers(SessionId, new[] { range }));
        // The range is shown in dB: the stored -5 and 5 steps times 1.5 dB give -7.5 and 7.5.
        Assert.Equal(new[] { -7.5, 7.5 }, before.Value[0]);
        // The selection [false, true] picks only the upper end, and StepNumber 1 raises it by one
        // step.
        trimmers.ModifyMatrixTrimmer(SessionId, new[] { new MatrixTrimmerDelta { Path = before.Path, Grid = before.Grid, StepNumber = 1, GridSelection = new[] { new[] { false, true } } } });
        var general = storage.GetSessionForRead(SessionId).HISystemConfiguration.HIProdRegs.Left.GeneralUnits.Single(u => u.Name == "TinnitusVolumeHCP");
        // The general maximum goes from 5 to 6 steps, that is, from 7.5 dB to 9 dB.
        Assert.Equal(6, general.DoubleValue.Single(r => r.Name == "VolumeControlMax").Value);
        var volume = storage.GetSessionForRead(SessionId).HISystemConfiguration.HIProdRegs.Left.ProgramUnits[0].ProgramUnits.Single(u => u.Name == "TinnitusVolume");
        // Program 1's local maximum ends at 4, not the 5 that Fitted wrote and not the new general
        // maximum of 6.
        Assert.Equal(4, volume.DoubleValue.Single(r => r.Name == "VolumeControlMaxLimitLocal").Value);
    }
}
