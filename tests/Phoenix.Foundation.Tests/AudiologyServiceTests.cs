/*
 * Checks two audiology services on hand-built data. ProgramInfoHandler copies each program's
 * tinnitus signal generator state into the general ProgramInfo unit. RestoreSettingsService
 * refuses to copy an instrument configuration when the release package versions, styles or sides
 * do not fit.
 */
using Galmeria.Phoenix.BusinessLogic;
using Galmeria.Phoenix;
using Syrora.AudiologyService.ProgramService;
using Syrora.AudiologyService.RestoreSettingsService;

namespace Phoenix.Foundation.Tests;

public class AudiologyServiceTests
{
    private static StringProdRegs Value(string name, string value) => new() { Name = name, Value = value };

    [Fact]
    public void ProgramServiceCarriesTheTinnitusStateOfEachProgramIntoTheProgramInfo()
    {
        // Each starting value is the opposite of the expected result, so every entry has to be
        // rewritten.
        var programInfo = new[] { Value("InfoTSGOnP1", "On"), Value("InfoTSGOnP2", "Off"), Value("InfoTSGOnP3", "On") };
        var prodRegs = new HIProdRegs
        {
            GeneralUnits = new[] { new ProdRegsUnit { Name = "ProgramInfo", StringValue = programInfo } },
            ProgramUnits = new[]
            {
                new ProgramProdRegs { ProgramId = ProgramId.P2, ProgramUnits = new[] { new ProdRegsUnit { Name = "TinnitusSound", StringValue = new[] { Value("SignalGeneratorOn", "On") } } } },
                new ProgramProdRegs { ProgramId = ProgramId.P3, ProgramUnits = new[] { new ProdRegsUnit { Name = "Gain", StringValue = Array.Empty<StringProdRegs>() } } },
            }
        };

        // P1 has no program units, so it becomes Off. P2's TinnitusSound has SignalGeneratorOn set
        // to On, so it becomes On. P3 has only Gain, so it becomes Off. The values are changed in
        // place in the programInfo array.
        new ProgramInfoHandler().SynchronizeTinnitusState(prodRegs);

        Assert.Equal(new[] { "Off", "On", "Off" }, programInfo.Select(p => p.Value));
    }

    /// <summary>
    /// Left-side instrument data with a ReleasePackageVersion and an HIPC.Style property, plus
    /// empty left settings.
    /// </summary>
    private static CopyInstrumentConfigurationData Instrument(string releasePackageVersion, string style) => new()
    {
        InstrumentSelection = new Sideable<InstrumentSelectionData>
        {
            Left = new InstrumentSelectionData
            {
                InstrumentKey = new HipcConfiguration
                {
                    Properties = new PropertyBase[] { new VersionProperty("ReleasePackageVersion", new Version(releasePackageVersion)), new StringProperty("HIPC.Style", style) }
                }
            }
        },
        HISystemConfiguration = new SystemProdRegs { HIProdRegs = new Sideable<HIProdRegs> { Left = new HIProdRegs() } }
    };

    [Fact]
    public void RestoreSettingsRefusesOlderReleasePackagesAndOtherStyles()
    {
        var restoreSettings = new RestoreSettingsService(new ConfigurationReplicator(null, null, null, null, null, null), null);

        // The second instrument has an older release package (2.0 against 2.1).
        Assert.False(restoreSettings.CopyInstrumentConfiguration(Instrument("2.1", "RITE"), Instrument("2.0", "RITE"), StrictSide.Left));
        // Here the styles differ.
        Assert.False(restoreSettings.CopyInstrumentConfiguration(Instrument("2.0", "RITE"), Instrument("2.1", "BTE"), StrictSide.Left));
        // Both instruments carry left-side data only, but the right side is asked for.
        Assert.False(restoreSettings.CopyInstrumentConfiguration(Instrument("2.0", "RITE"), Instrument("2.1", "RITE"), StrictSide.Right));
    }
}
